/*
 * Runs a side-quest battle. Start waits two frames, records the enemy count and reads the active
 * quest type. For escort or rescue quests it then spawns the listed ships near the player's ship,
 * makes their party a friend of the player and sets them to follow. Idle, started at the end of
 * Start, checks once a second and reports defeat or victory to SideQuestsManager, then enables the
 * map and stops. The fields set in Start are the state Idle reads, and a null ship array or a
 * captureMinCount of zero or below turns that check off.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Mission_SideQuest : MonoBehaviour
{
	/// <summary>
	/// Enemy count taken once at start. A captureShip quest is won at the end only if the alive
	/// white-flag count equals this number.
	/// </summary>
	private int enemiesCount = 0;
	private eQuestMissionType questType = eQuestMissionType.none;
	private Ship[] escortedShips = null;
	private eParty escortedParty = eParty.none;
	/// <summary>
	/// -1 keeps the early capture check in Idle off. Only captureShip quests set it.
	/// </summary>
	private int captureMinCount = -1;
	private Ship[] rescueShips = null;
	private eParty rescueParty = eParty.none;

	public virtual IEnumerator Start()
	{
		Party.ResetFriends();
		yield return null;
		yield return null;
		enemiesCount = ShipsManager.CountEnemyShips(eParty.player);
		questType = SideQuestsManager.ActiveQuestJob_QuestType();
		if (questType == eQuestMissionType.escortShip)
		{
			Ship myShip = ShipControl.GetShip();
			// Waits frame by frame until the player's ship exists, because spawn points are placed
			// around it.
			while (!myShip)
			{
				yield return null;
				myShip = ShipControl.GetShip();
			}
			int[] escortIds = SideQuestsManager.ActiveQuestJob_GetEscortedShips();
			string[] escortNames = SideQuestsManager.ActiveQuestJob_GetEscortedShipsNames();
			escortedParty = SideQuestsManager.ActiveQuestJob_GetEscortedParty();
			Party.SetFriend(eParty.player, escortedParty);
			escortedShips = new Ship[escortIds.Length];
			for (int i = 0; i < escortIds.Length; i++)
			{
				Manifest manifest = new Manifest();
				manifest.Init(eManifest.ship, escortIds[i]);
				Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 200, 40);
				manifest.SpawnShip(pos, 0);
				// The names array may be shorter than the ids, so ships past its end get no
				// translated name here.
				if (i < escortNames.Length)
				{
					manifest.myName = Trl.Get(escortNames[i]);
				}
				escortedShips[i] = manifest.ship;
				manifest.ship.SetParty(escortedParty);
				manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.follow);
			}
			Mission_UI.MessageBox("tMeetPirates", false, null);
		}
		else
		{
			if (questType == eQuestMissionType.rescueShip)
			{
				Ship myShip = ShipControl.GetShip();
				while (!myShip)
				{
					yield return null;
					myShip = ShipControl.GetShip();
				}
				int[] rescueIds = SideQuestsManager.ActiveQuestJob_GetRescueShips();
				string[] rescueNames = SideQuestsManager.ActiveQuestJob_GetRescueShipsNames();
				rescueParty = SideQuestsManager.ActiveQuestJob_GetRescueParty();
				Party.SetFriend(eParty.player, rescueParty);
				rescueShips = new Ship[rescueIds.Length];
				for (int i = 0; i < rescueIds.Length; i++)
				{
					Manifest manifest = new Manifest();
					manifest.Init(eManifest.ship, rescueIds[i]);
					Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 200, 40);
					manifest.SpawnShip(pos, 0);
					if (i < rescueNames.Length)
					{
						manifest.myName = Trl.Get(rescueNames[i]);
					}
					rescueShips[i] = manifest.ship;
					manifest.ship.SetParty(rescueParty);
					manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.follow);
				}
			}
			else
			{
				if (questType == eQuestMissionType.captureShip)
				{
					captureMinCount = SideQuestsManager.ActiveQuestJob_GetMinimumCaptureShipCount();
				}
			}
		}
		StartCoroutine_Auto(Idle());
	}

	public virtual IEnumerator Idle()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			if (escortedShips != null)
			{
				for (int i = 0; i < escortedShips.Length; i++)
				{
					// Losing any one escorted ship, or that ship changing party, fails the quest.
					// This only happens while the in-game UI is visible; otherwise the check
					// repeats a second later.
					if (!escortedShips[i].IsAlive() || escortedShips[i].party != escortedParty)
					{
						if (IngameUI.IsVisible())
						{
							SideQuestsManager.ActiveQuestJob_OnDefeat();
							Mission_UI.EnableMap();
							yield break;
						}
					}
				}
			}
			if (rescueShips != null)
			{
				for (int i = 0; i < rescueShips.Length; i++)
				{
					if (!rescueShips[i].IsAlive() || rescueShips[i].party != rescueParty)
					{
						if (IngameUI.IsVisible())
						{
							SideQuestsManager.ActiveQuestJob_OnDefeat();
							Mission_UI.EnableMap();
							yield break;
						}
					}
				}
			}
			// Early win: the quest ends as soon as the alive white-flag enemy count reaches the
			// minimum, for example 3 of 5 ships with a minimum of 3.
			if (captureMinCount > 0)
			{
				if (IngameUI.IsVisible())
				{
					if (ShipsManager.CountAliveEnemyWhiteFlagShips(eParty.player) >= captureMinCount)
					{
						SideQuestsManager.ActiveQuestJob_OnVictory();
						Mission_UI.EnableMap();
						yield break;
					}
				}
			}
			if (IngameUI.IsVisible())
			{
				if (!ShipsManager.IsEnemyShip(eParty.player, rescueShips))
				{
					// When the enemy check is false, sink and rescue quests win. A captureShip
					// quest wins only if every enemy counted at start is alive under a white flag,
					// so 4 of 4 wins and 3 of 4 loses. Other quest types just enable the map with
					// no result.
					if (questType == eQuestMissionType.sinkShip || questType == eQuestMissionType.rescueShip)
					{
						SideQuestsManager.ActiveQuestJob_OnVictory();
					}
					else
					{
						if (questType == eQuestMissionType.captureShip)
						{
							if (ShipsManager.CountAliveEnemyWhiteFlagShips(eParty.player) == enemiesCount)
							{
								SideQuestsManager.ActiveQuestJob_OnVictory();
							}
							else
							{
								SideQuestsManager.ActiveQuestJob_OnDefeat();
							}
						}
					}
					Mission_UI.EnableMap();
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Picks a random horizontal direction and places a point exactly searchRadius away, then a
	/// sphere cast down from height 300 over 355 units tests it for colliders. For example, pos
	/// (10,0,0), direction (0.6,0,0.8) and radius 200 give (130,300,160), which is returned as
	/// (130,0,160) if clear. After 100 blocked tries the input pos is returned unchanged.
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
