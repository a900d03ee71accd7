using System.Linq;
using UnityEngine;

/// <summary>
/// The player's side at sea and in port: the player has the helm of the selected ship (the active
/// one, else the first) and the rest of the fleet follows her. The HUD's buttons send
/// SetSails(state), SteerLeft, SteerRight, FireLeft, FireRight, FireMortar and SwitchAmmo here (the
/// helm keys steer too); the status text shows the selected ship's condition and the sails marker
/// her sails.
/// </summary>
[System.Serializable]
public class ShipControl : MonoBehaviour
{
	public GameObject showMapButton;
	public TextMesh status;
	public Transform sailsMarker;
	// Where the sails marker stands for each sail state (furled, half, full).
	public Transform[] sailsPos;

	[System.NonSerialized]
	private static ShipControl instance;
	[System.NonSerialized]
	private static Ship ship;
	private float time;

	public static ShipControl Instance()
	{
		return instance;
	}

	public virtual void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The player's fleet in this area takes to the water (in a multiplayer match the match puts
	/// the player's ship there).
	/// </summary>
	public virtual void Start()
	{
		Party.SetPlayer(eParty.player);
		// The sea level (its map is there) starts first: the area where the fleet puts to sea.
		if (Map.instance)
			Player.StartLevel();
		if (!MultiplayerGame.instance)
			foreach (Manifest m in Player.manifest)
				if (m != null && m.IsShip() && m.In(Player.area) && !m.ship)
					Player.SpawnNewShip(m, m.activeShip);
		UpdateShips();
	}

	public virtual void Update()
	{
		if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SteerLeft))
			SteerLeft();
		if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SteerRight))
			SteerRight();
		if (time > Time.time)
			return;
		time = Time.time + 0.5f;
		UpdateUI();
	}

	/// <summary>
	/// The player's ships afloat here.
	/// </summary>
	public static Ship[] GetShips()
	{
		return ShipsManager.GetShips().Where(s => s.party == eParty.player && Player.FindManifestIndex(s.manifest) >= 0).ToArray();
	}

	/// <summary>
	/// The ship the player commands; when she is lost (or left the fleet) the active ship, else the
	/// first, takes her place.
	/// </summary>
	public static Ship GetShip()
	{
		if (!ship || !ship.IsAlive() || ship.party != eParty.player || Player.FindManifestIndex(ship.manifest) < 0)
		{
			Ship[] ships = GetShips();
			ship = ships.FirstOrDefault(s => s.manifest.activeShip) ?? ships.FirstOrDefault();
		}
		return ship;
	}

	public static bool HasShips()
	{
		return GetShips().Length > 0;
	}

	public static void SelectShip(Ship s)
	{
		if (s && s.party == eParty.player)
			ship = s;
		UpdateShips();
	}

	/// <summary>
	/// After the fleet changed (a ship taken, lost or selected) the HUD follows it.
	/// </summary>
	public static void UpdateShips()
	{
		GetShip();
		UpdateUI();
		if (instance)
			instance.UpdateSailsUIPos();
	}

	public static void UpdateUI()
	{
		Ship s = GetShip();
		if (!instance || !instance.status)
			return;
		if (!s)
		{
			instance.status.text = string.Empty;
			return;
		}
		Manifest m = s.manifest;
		instance.status.text = m.myName + "\n" + Trl.Get("tHull") + " " + Mathf.RoundToInt((s.HullCondition(true) + s.HullCondition(false)) * 50) + "%  "
			+ Trl.Get("tSail") + " " + Mathf.RoundToInt(s.SailCondition() * 100) + "%\n" + Trl.Get("tCrew") + " " + m.GetCrew() + "/" + ShipData.GetCrew(m)
			+ "  " + Trl.Get("tGuns") + " " + m.GetTotalGunsCount() + "\n" + Cargo.GetName(s.ammo) + " " + m.hold.GetCount(s.ammo);
	}

	/// <summary>
	/// Puts the sails marker at the selected ship's sail state.
	/// </summary>
	public virtual void UpdateSailsUIPos()
	{
		Ship s = GetShip();
		if (s && sailsMarker && (int)s.sailState < sailsPos.Length)
			sailsMarker.position = sailsPos[(int)s.sailState].position;
	}

	/// <summary>
	/// A window opens over the sea: the spyglass view (the camera's) ends.
	/// </summary>
	public virtual void ZoomOff()
	{
		CameraMovement.t.SendMessage("ZoomOff", SendMessageOptions.DontRequireReceiver);
	}

	// The HUD's buttons -------------------------------------------------------------------------

	/// <summary>
	/// 0 furls the sails, 1 sets half sails, 2 full sails.
	/// </summary>
	public virtual void SetSails(int state)
	{
		Ship s = GetShip();
		if (!s)
			return;
		if (state > (int)s.sailState)
			ShipAudioAmbient.OpenSails();
		s.sailState = (eSailState)state;
		UpdateSailsUIPos();
	}

	public virtual void SteerLeft()
	{
		Steer(-10);
	}

	public virtual void SteerRight()
	{
		Steer(10);
	}

	private void Steer(float turn)
	{
		Ship s = GetShip();
		if (s)
			s.stern = Mathf.Clamp(s.stern + turn, -30, 30);
	}

	public virtual void FireLeft()
	{
		Fire(0);
	}

	public virtual void FireRight()
	{
		Fire(1);
	}

	private void Fire(int place)
	{
		Ship s = GetShip();
		if (s && s.FireBroadside(place))
			UpdateUI();
	}

	/// <summary>
	/// The mortar is laid on the nearest enemy ship, or else on the fort.
	/// </summary>
	public virtual void FireMortar()
	{
		Ship s = GetShip();
		if (!s)
			return;
		Ship enemy = ShipsManager.FindNearestEnemy(s);
		GameObject fort = GameObject.Find("Fort");
		if (enemy)
			s.FireMortar(enemy.transform.position);
		else if (fort)
			s.FireMortar(fort.transform.position);
	}

	/// <summary>
	/// Loads chain shot instead of balls, or balls again.
	/// </summary>
	public virtual void SwitchAmmo()
	{
		Ship s = GetShip();
		if (!s)
			return;
		s.ammo = s.ammo == eCargo.ball ? eCargo.chainball : eCargo.ball;
		UpdateUI();
	}
}
