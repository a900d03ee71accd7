/*
 * Runs a cargo-recovery mission as coroutines launched from Start. Idle waits a second and then
 * either hands control to Tutorial when Player.task is 0 or polls once a second for defeat and
 * victory. Victory needs a white-flag ship to have come within 100 units and then none to be
 * within 10000. Defeat fires when no manifests remain in the area. Above task 16, OtherShip may
 * also spawn a hostile pirate at a point found by GetFreeRandomPointAround.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Mission_Cargo : MonoBehaviour {
	public Mission_Cargo() {
	}

	public virtual void Awake() {
	}

	public virtual void Start() {
		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle() {
		yield return new WaitForSeconds(1);
		Message.Show(Trl.Get("tMsgFindCargo"));
		//Tutorial
		if (Player.task == 0) {
			// Tutorial keeps the map hidden and runs its own loop, so the polling below never
			// starts in this case.
			StartCoroutine(Tutorial());
			yield break;
		}
		if (Player.task > 16) StartCoroutine(OtherShip());
		Mission_UI.EnableMap();
		// state 0 means no white-flag ship has come close yet, 1 means the traps warning was
		// shown, and 2 means victory was granted; each check requires the previous value, so each
		// step happens once.
		int state = 0;
		while (true) {
			yield return new WaitForSeconds(1);
			if (state == 0 && ShipsManager.GetWhiteFlagShipInDist(ShipControl.GetShip(), 100)) {
				state = 1;
				Message.Show(Trl.Get("tMsgBewareOfTraps"));
				SoundManager.Play(eSoundFX.barrels_warning);
			}
			if (IngameUI.IsVisible()) {
				// This is still checked after victory, so losing every manifest in the area can
				// still end in defeat later.
				if (Player.GetNumberOfManifestsInThisArea() < 1) {
					Mission_UI.Defeat();
					GameAnalytics.LogMissionDefeat("Cargo");
					break;
				}
				// After the warning, victory comes once no white-flag ship is within 10000 units;
				// raising state to 2 stops it from repeating.
				if (state > 0 && state < 2 && !ShipsManager.GetWhiteFlagShipInDist(ShipControl.GetShip(), 10000)) {
					Message.Show(Trl.Get("tMsgSailHome") + "\n" + Trl.Get("tExperience") + " +5", 5);
					Player.AddExperience(5);
					state++;
					GameAnalytics.LogMissionVictory("Cargo");
					// Mission done
					if (Player.task == 6) {
						// The task chain only advances when the player is on task 6.
						TaskManager.NextTask();
						// Open task tasks
						TaskManager.OpenWindow();
					}
				}
			}
		}
	}

	/// <summary>
	/// Goes through phases, each polling every half second and re-showing its message: full sail,
	/// then coming within 80 units of a white-flag ship, then boarding starting, then boarding
	/// ending with cargo aboard.
	/// </summary>
	public virtual IEnumerator Tutorial() {
		Mission_UI.HideMap();
		TaskManager.OpenWindow();

		bool loop = true;
		string text = Trl.Get("tTutorialCargo3");

		while (loop) {
			// This is set on every pass and reset to 0 once the sails are full.
			Player.subTask = 1; // hide furl/unfurl sails
			Message.Show(text);
			// Sailed out
			if (ShipControl.GetShip() && ShipControl.GetShip().sailState == eSailState.full) {
				loop = false;
			}
			yield return new WaitForSeconds(0.5f);
		}
		Player.subTask = 0;

		loop = true;
		// The text depends on the control scheme, and subTask 2 is only set for wheel steering.
		if (MUI_data.Get(eCheck.calm_sea_leadership_controls)) text = Trl.Get("tTutorialCargo4acc");
		else {
			text = Trl.Get("tTutorialCargo4wheel");
			if (Platform.keyboardAvailable) {
				text = text + "\n\n" + Trl.GetFormat("tTutorialCargowheelKbdInfo",
					KeyboardShortcuts.GetKeyName(KbdShortcut.SteerLeft),
					KeyboardShortcuts.GetKeyName(KbdShortcut.SteerRight),
					KeyboardShortcuts.GetKeyName(KbdShortcut.KeyboardHelp)
					);
			}
			Player.subTask = 2;
		}
		while (loop) {
			Message.Show(text);
			// Get close to military ship
			if (ShipsManager.GetWhiteFlagShipInDist(ShipControl.GetShip(), 80)) loop = false;
			yield return new WaitForSeconds(0.5f);
		}
		Player.subTask = 0;

		text = Trl.Get("tTutorialCargo5");
		string text2 = Trl.Get("tTutorialCargo6");
		// text2 replaces the instruction while the boarding button is shown.
		while (!Ship_UI_Abordage.abordage) {
			if (Ship_UI_Abordage.buttonVisible) Message.Show(text2);
			else Message.Show(text);

			yield return new WaitForSeconds(0.5f);
		}
		// The loop exits only when boarding has ended and the hold weight is above zero.
		while (Ship_UI_Abordage.abordage || ShipControl.GetShip().manifest.hold.GetTotalWeight() == 0) {
			yield return new WaitForSeconds(0.5f);
		}
		// Task 1 - Recover the lost cargo
		TaskManager.SetTask(2);
		// Open task tasks
		TaskManager.OpenWindow();
		Message.Hide();
		Mission_UI.ShowMap();
		Mission_UI.EnableMap();
		// Const text
		text = Trl.Get("tTutorialCargo7");
		// The final phase never ends on its own.
		while (true) {
			Message.Show(text);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Spawns at most one pirate, and only from level 2 up. The delay shrinks with level; at level
	/// 2 it is 150 to 299 seconds, because integer Random.Range excludes its maximum.
	/// </summary>
	public virtual IEnumerator OtherShip() {
		// Min one hour play
		if (Player.GetLevel() < 2) yield break;
		if (Player.GetLevel() == 2) yield return new WaitForSeconds(Random.Range(150, 300));
		else if (Player.GetLevel() == 3) yield return new WaitForSeconds(Random.Range(75, 240));
		else yield return new WaitForSeconds(Random.Range(15, 150));
		while (!IngameUI.IsVisible()) yield return null;
		Ship myShip = ShipControl.GetShip();
		if (!myShip) yield break;
		int shipType = ShipData.GetMilitaryShip(Player.maxMap);
		eParty party = Party.GetRandomPirateParty();
		Manifest manifest = new Manifest();
		manifest.Init(eManifest.ship, shipType);
		Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 800, 60);
		// An unchanged position means no free point was found, so the coroutine gives up without
		// spawning.
		if (pos == myShip.transform.position) yield break;
		manifest.SpawnShip(pos, 0);
		manifest.ship.SetParty(party);
		manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
		manifest.ship.SetColor(Mission.GetMilitaryColor(party));

		Mission_UI.MessageBox("tPirateShipApproaching", false, null);
	}

	/// <summary>
	/// Makes up to 100 tries. Each picks a random horizontal direction scaled to searchRadius and
	/// casts a sphere down from height 300 for 355 units. The first point with no hit is returned
	/// at height 0; if every try hits, pos comes back.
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
