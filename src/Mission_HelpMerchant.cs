/*
 * Runs an escort mission. After 50 frames, Idle takes the first ship whose party is a nation as
 * the merchant and makes it the player's only friend. It then waits ten seconds and polls about
 * every 1.23 seconds. Once the player is within 120 units, the merchant is ordered to sail away.
 * The mission ends in victory when no ships in the pirate party range remain, or in failure when
 * the merchant is gone or no longer a nation.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Mission_HelpMerchant : MonoBehaviour {
	private Ship merchantShip;		// Merchant

	public Mission_HelpMerchant() {
	}

	public virtual void Start() {
		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle() {
		int i = 0;
		while (i < 50) {
			yield return null;
			i++;
		}
		bool sailAway = false;
		Ship[] ships = ShipsManager.GetAllShips();
		Ship merchantShip = null;
		foreach (Ship ship in ships) {
			if (ship && Party.IsNation(ship.party)) {
				merchantShip = ship;
				break;
			}
		}
		Party.ResetFriends();
		if (merchantShip) Party.SetFriend(eParty.player, merchantShip.party);
		if (!merchantShip) Debug.LogError("Missing merchant ship");
		yield return new WaitForSeconds(10.0f);
		while (true) {
			yield return new WaitForSeconds(1.23f);
			// Comparing the squared distance with 120 * 120 avoids a square root, and sailAway
			// makes the order go out only once.
			if (!sailAway && merchantShip && Vector3.SqrMagnitude(merchantShip.transform.position - ShipControl.GetShip().transform.position) < 120 * 120) {
				sailAway = true;
				merchantShip.gameObject.SendMessage("SetBehaviour", eAI.sailAway);
			}
			// All pirates destroyed
			if (IngameUI.IsVisible() && ShipsManager.GetNumberShipsOfPartyRange(eParty.pirate1, eParty.lastPirate) < 1) {
				// Victory
				if (merchantShip && merchantShip.party > eParty.salamander && merchantShip.party < eParty.whaler) { // If not captured
					Player.VictoryMerchant();
					GameObject.Destroy(merchantShip.gameObject);
					Mission_UI.Victory();
				} else if (Player.Victory()) Mission_UI.Victory();
				Mission_UI.EnableMap();
				break;
			}
			if (IngameUI.IsVisible()) if (!merchantShip || !Party.IsNation(merchantShip.party)) {
				Mission_UI.MessageBox("tMerchantDestroyed", false, null);
				SoundManager.Play(eSoundFX.mission_failed);
				break;
			}
		}
	}

	public virtual void Main() {
	}
}
