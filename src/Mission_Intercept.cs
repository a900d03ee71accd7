/*
 * Start clears friendships and launches two coroutines. Idle checks each second for no ships
 * hostile to the player, then grants victory and sets finished, which OtherShip reads so it can
 * skip spawning. From task 22 and level 3, OtherShip waits a random number of minutes. It then
 * spawns a military ship of a random party, made friendly to the first nation ship found.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Mission_Intercept : MonoBehaviour {
	private bool finished = false;

	public Mission_Intercept() {
	}

	public virtual void Start() {
		Party.ResetFriends();
		StartCoroutine(Idle());
		StartCoroutine(OtherShip());
	}

	public virtual IEnumerator Idle() {
		yield return new WaitForSeconds(1.0f);
		if (Player.GetLevel() <= 3) Mission_UI.MessageBox("tMeetMerchants", false, null);
		while (true) {
			yield return new WaitForSeconds(1.0f);
			// All pirates destroyed
			if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player)) {
				// Victory
				if (Player.Victory()) Mission_UI.Victory();
				GameAnalytics.LogMissionVictory("Intercept");
				Mission_UI.EnableMap();
				finished = true;
				break;
			}
		}
	}

	public virtual IEnumerator OtherShip() {
		if (Player.task <= 21 || Player.GetLevel() < 3) yield break;
		// Integer Random.Range(2, 12) gives 2 to 11, so the wait is 120 to 660 seconds.
		yield return new WaitForSeconds(60 * Random.Range(2, 12));
		while (!IngameUI.IsVisible()) yield return null;
		// This is checked after the wait, so no ship appears once victory has been reached.
		if (finished) yield break;
		Ship myShip = ShipControl.GetShip();
		if (!myShip) yield break;
		int shipType = ShipData.GetMilitaryShip(Player.maxMap);
		eParty party = Party.GetRandomParty();
		// set friend or enemy
		Ship[] ships = ShipsManager.GetAllShips();
		Ship merchantShip = null;
		foreach (Ship ship in ships) {
			if (ship && Party.IsNation(ship.party)) {
				merchantShip = ship;
				break;
			}
		}
		if (merchantShip) Party.SetFriend(party, merchantShip.party);
		// Add ship
		Manifest manifest = new Manifest();
		manifest.Init(eManifest.ship, shipType);
		Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 800, 60);
		if (pos == myShip.transform.position) yield break;
		manifest.SpawnShip(pos, 0);
		manifest.ship.SetParty(party);
		manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
		manifest.ship.SetColor(Mission.GetMilitaryColor(party));

		Mission_UI.MessageBox("tMilitaryShipApproaching", false, null);
	}

	/// <summary>
	/// Makes up to 100 tries at searchRadius and returns pos unchanged on failure, which the caller
	/// treats as a reason not to spawn.
	/// </summary>
	public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius) {
		int i = 100;
		while (i > 0) {
			i--;
			RaycastHit hit;
			Vector3 newPos = pos + new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f)).normalized * searchRadius;
			// Check free point by spherecast
			newPos.y = 300;
			if (!Physics.SphereCast(newPos, sphereRadius, -Vector3.up, out hit, 300 + 55)) {
				// Found
				newPos.y = 0;
				return newPos;
			}
		}
		return pos;
	}

	public virtual void Main() {
	}
}
