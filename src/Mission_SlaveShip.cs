/*
 * Runs an interception battle with two coroutines started together. Idle shows the opening
 * message, ends the mission once the player has no enemies and sets finished. OtherShip may spawn
 * an attacking military ship of a random party some minutes in, when Player.task is above 21 and
 * the level is at least 3. finished is their only shared state, and it lets OtherShip skip
 * spawning once the battle is over.
 */
using UnityEngine;
using System.Collections;
 
[System.Serializable]
public class Mission_SlaveShip : MonoBehaviour
{
	private bool finished = false;

	public virtual void Start()
	{
		Party.ResetFriends();
		StartCoroutine_Auto(Idle());
		StartCoroutine_Auto(OtherShip());
	}

	public virtual IEnumerator Idle()
	{
		yield return new WaitForSeconds(1);
		Mission_UI.MessageBox("tMeetSlaveShip", false, null);
		while (true)
		{
			yield return new WaitForSeconds(1);
			if (IngameUI.IsVisible())
			{
				if (!ShipsManager.IsEnemyShip(eParty.player))
				{
					// Mission_UI.Victory runs only when Player.Victory returns true; analytics
					// logging and enabling the map happen either way.
					if (Player.Victory())
					{
						Mission_UI.Victory();
					}
					GameAnalytics.LogMissionVictory("Intercept");
					Mission_UI.EnableMap();
					finished = true;
					yield break;
				}
			}
		}
	}

	public virtual IEnumerator OtherShip()
	{
		if (Player.task > 21 && Player.GetLevel() >= 3)
		{
			// Integer Random.Range excludes its upper bound, so the delay is 2 to 11 minutes (120
			// to 660 seconds).
			yield return new WaitForSeconds((60 * Random.Range(2,12)));
			while (!IngameUI.IsVisible())
			{
				yield return null;
			}
			if(finished){
				yield break;
			}
			Ship myShip = ShipControl.GetShip();
			if (!myShip)
			{
				yield break;
			}
			int shipType = ShipData.GetMilitaryShip(Player.maxMap);
			eParty party = Party.GetRandomParty();
			Ship[] ships = ShipsManager.GetAllShips();
			Ship merchantShip = null;
			// Makes the random party a friend of the first non-null ship whose party is a nation.
			// If there is none, no friendship is set.
			for (int i = 0; i < ships.Length; i++)
			{
				if (ships[i])
				{
					if (Party.IsNation(ships[i].party))
					{
						merchantShip = ships[i];
						break;
					}
				}
			}
			if (merchantShip)
			{
				Party.SetFriend(party, merchantShip.party);
			}
			Manifest manifest = new Manifest();
			manifest.Init(eManifest.ship, shipType);
			Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 800, 60);
			// GetFreeRandomPointAround returns its input when all 100 tries fail, so equality here
			// means there was no clear spot 800 away and nothing spawns.
			if (pos == myShip.transform.position)
			{
				yield break;
			}
			manifest.SpawnShip(pos, 0);
			manifest.ship.SetParty(party);
			manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attack);
			manifest.ship.SetColor(Mission.GetMilitaryColor(party));
			Mission_UI.MessageBox("tMilitaryShipApproaching", false, null);
		}
	}

	/// <summary>
	/// Same search as in the side-quest mission: a point searchRadius away that a downward sphere
	/// cast finds clear, or pos itself after 100 failures.
	/// </summary>
	public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius)
	{
		int attempts = 100;
		while (attempts > 0)
		{
			attempts--;
			RaycastHit hit = new RaycastHit();
			Vector3 targetPos = (pos + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized * searchRadius);
			targetPos.y = 300;
			if (!Physics.SphereCast(targetPos, sphereRadius, -Vector3.up, out hit, 355))
			{
				targetPos.y = 0;
				return targetPos;
			}
		}
		return pos;
	}

	public virtual void  Main (){}
}
