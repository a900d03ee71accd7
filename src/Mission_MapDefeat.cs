/*
 * Disables the map at start, then waits 50 frames and three seconds. After that it shows defeat
 * each second once the player has no ships; otherwise it enables or disables the map according to
 * ShipsManager.CanOpenMap.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Mission_MapDefeat : MonoBehaviour {
	public Mission_MapDefeat() {
	}

	public virtual void Start() {
		Mission_UI.DisableMap();
		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle() {
		int i = 0;
		while (i < 50) {	// Force preloadint to load "tMapFullDefeat"
			yield return null;
			i++;
		}
		yield return new WaitForSeconds(3.0f);
		while (true) {
			yield return new WaitForSeconds(1.0f);
			if (IngameUI.IsVisible() && !ShipControl.HasShips()) {
				Player.attackTown = false;
				Message.Hide();
				Mission_UI.Defeat();
				break;
			}
			if (ShipsManager.CanOpenMap()) Mission_UI.EnableMap();
			else  Mission_UI.DisableMap();
		}
	}

	public virtual void Main() {
	}
}
