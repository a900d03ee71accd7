using UnityEngine;
using System.Collections;

/// <summary>
/// Patrol mission: moves one non-player ship near the player and grants victory once no enemy
/// remains.
/// </summary>
[System.Serializable]
public class Mission_MeetPatrol : MonoBehaviour
{
    /// <summary>
    /// Initialize
    /// </summary>
    public void Start()
    {
        // reset world
        Party.ResetFriends();

        // start message
        if (Player.job.Has() && (Player.job.GetJobType() == eJob.smuggle))
            Mission_UI.MessageBox("tJobMeetPatrol", false, null);
        else
            Mission_UI.MessageBox("tMeetPatrol", false, null);
        
        // start coroutines
        StartCoroutine(MoveShips());
        StartCoroutine(Idle());
    }
    
    /// <summary>
    /// Detect victory.
    /// </summary>
    public IEnumerator Idle()
    {
        for (;;)
        {
            yield return new WaitForSeconds(1);

            // check the radar for ships
            if (IngameUI.IsVisible() == true)
            {
                // Only this check ends the loop; while enemies remain or the UI is hidden it polls
                // once per second for the life of the object.
                if (!ShipsManager.IsEnemyShip(eParty.player))
                {
                    // no enemy left
                    if (Player.Victory() == true)
                        Mission_UI.Victory();
                    
                     // enable map
                    Mission_UI.EnableMap();
                    yield break;
                }
            }
        }
    }
    
    /// <summary>
    /// Move the ships over time.
    /// </summary>
    public IEnumerator MoveShips()
    {
        // find all ships
        Ship[] ships = FindObjectsOfType(typeof(Ship)) as Ship[];
            
        // player's ship
        Ship myShip = ShipControl.GetShip();
        // The ship list is gathered before this wait, so ships created while waiting are not
        // considered.
        while (myShip == null) {
            yield return null;
            myShip = ShipControl.GetShip();
        }
        
        // move first non-player ship
        foreach (Ship ship in ships)
            if (ship.party != eParty.player)
            {
                var pos = GetFreeRandomPointAround(myShip.transform.position, 150f, 40f);
                // GetFreeRandomPointAround returns the player's own position when all 100 tries
                // hit something, so that result means no spot was found and the next ship is
                // tried.
                if (pos != myShip.transform.position)
				{
                    ship.transform.position = pos;
                    yield break; // job done!	
		        }
            }
    }

    public Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius)
    {
        int safe = 100;
        
        // try to do it randomly, up to 100 times
        while (safe-- > 0)
        {
            // random location around center
            RaycastHit hit = new RaycastHit();
            // The offset is normalized before scaling, so every candidate lies exactly
            // searchRadius from the center on the flat plane, never inside that circle.
            Vector3 p = pos + (new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized * searchRadius);
            
            // sea zone from above 
            p.y = 300;
            
            // sphere cast
            if (!Physics.SphereCast(p, sphereRadius, -Vector3.up, out hit, 355))
            {
                p.y = 0;
                return p;
            }
        }
        
        // can't find point away from ground
        return pos;
    }
}
