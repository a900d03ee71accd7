/*
 * Clears friendships, then checks each second while the in-game UI is visible. Once no ship is an
 * enemy of the player, it records the pirate victory and stops.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Mission_KillPirates : MonoBehaviour {
	public Mission_KillPirates() {
	}

	public virtual void Start() {
		Party.ResetFriends();
		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle() {
		while (true) {
			yield return new WaitForSeconds(1.0f);
			// All pirates destroyed
			if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player)) {	// no enemy ships
				// Victory
				Player.VictoryKillPirates();
				Mission_UI.Victory();
				Mission_UI.EnableMap();
				break;
			}
		}
	}

	public virtual void Main() {
	}
}
