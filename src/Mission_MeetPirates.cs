using UnityEngine;
using System.Collections;

/// <summary>
/// Pirate mission: places one pirate near the player, ends in victory when the area is clear, and
/// runs an escort job when one is active.
/// </summary>
[System.Serializable]
public class Mission_MeetPirates : MonoBehaviour
{
    /// <summary>
    /// Initialize
    /// </summary>
    public void Start()
    {
        // reset world
        Party.ResetFriends();

        // start message
        Mission_UI.MessageBox("tMeetPirates", false, null);

        // start coroutines
        StartCoroutine(MovePirates());
        StartCoroutine(Idle());
        StartCoroutine(JobEscort());
    }
    
    /// <summary>
    /// Detect victory.
    /// </summary>
    public IEnumerator Idle()
    {
        for (;;) // main mission loop
        {
            yield return new WaitForSeconds(1);

            // check the radar for ships
            if (IngameUI.IsVisible() == true)
            {
                // This checks for enemies in the area, unlike the patrol mission which checks
                // against the player party.
                if (!ShipsManager.IsEnemyShipInArea())
                {
                    // no pirate left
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
    /// Escort.
    /// </summary>
    public IEnumerator JobEscort()
    {
        // if no job
        if (!Player.job.Has()) 
            yield break;
        
        // if wrong job
        if (Player.job.GetJobType() != eJob.escort) 
            yield break;

        // wait start 
        yield return null;
        // Three frames are skipped so setup in other Start methods runs before the friend relation
        // is set and the ship spawns.
        yield return null;
        yield return null;
        
        // set friend
        Party.SetFriend(eParty.player, Player.job.party);

        // player's ship
        Ship myShip = ShipControl.GetShip();
        while (myShip == null) 
        {
            yield return null;
            myShip = ShipControl.GetShip();
        }
       
       // spawn escorted ship
        Manifest manifest = new Manifest();
        manifest.Init(eManifest.ship, Player.job.ship);
        // The escort spawns 200 units out, farther than the 150 used for the pirate, so the two
        // placements do not land at the same distance.
        Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 200f, 40f);
        manifest.SpawnShip(pos, 0f);

        // The ship reference is kept so the party check still targets the spawned ship.
        Ship escortedShip = manifest.ship;
        manifest.ship.SetParty(Player.job.party);
        manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.follow);
        
        for (;;) // main mission loop
        {
            // escorted ship changed party: sink it
            if (escortedShip.party != Player.job.party)
                escortedShip.HitHull(10000, eParty.player);
          
            // Either a zero hull value or zero hull left counts as sunk; reputation with the job
            // party drops by 5 before the job is cleared, since clearing it first would lose that
            // party.
            if (manifest.GetHull() < 1 || manifest.GetHullLeft() < 1)
            {
                // mark job as failed
                Player.AddReputation(-5, Player.job.party);
                Player.job.Clear();
                
                // report to player
                Mission_UI.MessageBox("tJobEscortFailure", false, null);
                SoundManager.Play(eSoundFX.mission_failed);
                yield break;            
            }
            
            // next time
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Move the ships over time.
    /// </summary>
    public IEnumerator MovePirates()
    {
        // find all ships
        Ship[] ships = FindObjectsOfType(typeof(Ship)) as Ship[];
            
        // player's ship
        Ship myShip = ShipControl.GetShip();
        while (myShip == null) {
            yield return null;
            myShip = ShipControl.GetShip();
        }
        
        // move first pirate
        foreach (Ship ship in ships)
            if (ship.party != eParty.player)
            {
                var pos = GetFreeRandomPointAround(myShip.transform.position, 150f, 40f);
                if (pos != myShip.transform.position)
				{
                    ship.transform.position = pos;
                    yield break; // job done!	
		        }
            }
    }

    public Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius)
    {
        // Caps the search at 100 casts so a spot surrounded by land cannot loop forever.
        int safe = 100;

        // try to do it randomly, up to 100 times
        while (safe-- > 0)
        {
            // random location around center
            RaycastHit hit = new RaycastHit();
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
