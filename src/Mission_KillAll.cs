/*
 * Clears friendships and waits ten seconds, then checks about every 1.11 seconds. Once the player
 * has no enemy ship left, it ends with victory and enables the map.
 */
using System.Collections;
using UnityEngine;

// Kill all enemies and traders
[System.Serializable]
public class Mission_KillAll : MonoBehaviour {
	public Mission_KillAll() {
	}

	public virtual void Start() {
		Party.ResetFriends();
		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle() {
		yield return new WaitForSeconds(10.0f);
		while (true) {
			yield return new WaitForSeconds(1.11f);
			if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player)) {
				// Victory
				if (Player.Victory()) Mission_UI.Victory();
				Mission_UI.EnableMap();
				break;
			}
		}
	}

	public virtual void Main() {
	}
}
