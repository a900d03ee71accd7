using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ship on the water, the scene's side of a Manifest. She makes way along her heading as fast as
/// the wind, her sails (furled, half or full) and their condition allow, and turns by her rudder
/// (stern). The player steers the selected ship through ShipControl; every other ship follows the
/// behaviour the "SetBehaviour" message gives her. Balls that strike her hull and sail colliders
/// (Ship_Collision) take hull, sails, crew and guns off her; out of hull on either side she sinks,
/// and beaten she strikes her colours (the white flag). Speeds are in units (metres) a second.
/// </summary>
[System.Serializable]
public class Ship : MonoBehaviour
{
	// Knots in a unit a second.
	[System.NonSerialized]
	public static float knot = 1.944f;
	[System.NonSerialized]
	private static bool immune;

	public Renderer hullExtra;
	public Material[] colors;
	public GameObject cannonPrefab;
	public GameObject ballPrefab;
	public GameObject chainBallPrefab;
	public float reloadTime = 8;
	public float gunRange = 400;

	[System.NonSerialized]
	public Manifest manifest;
	[System.NonSerialized]
	public eParty party = eParty.none;
	[System.NonSerialized]
	public eShipMode mode = eShipMode.guns;
	[System.NonSerialized]
	public eSailState sailState = eSailState.none;
	// The shot the guns are loaded with: ball for the hull, chain shot for the sails.
	[System.NonSerialized]
	public eCargo ammo = eCargo.ball;
	// The radar colour a mission gives her; -1 for her party's colour.
	[System.NonSerialized]
	public int radarColor = -1;
	[System.NonSerialized]
	public float deadAngle;
	[System.NonSerialized]
	public Vector3 sizeV;
	// The rudder, -30 (hard to port) to 30 (hard to starboard).
	[System.NonSerialized]
	public float stern;
	[System.NonSerialized]
	public int usedWoodCraft, usedSailCraft, usedCannonRepair, usedRepairKits;
	[System.NonSerialized]
	public bool multiplayerClient, multiplayerAI;

	private eAI behaviour = eAI.stay;
	private float speed, aiTime;
	private bool sinking, slaveShip, checkedTreasureMap;
	private eParty partyBeforeWhiteFlag = eParty.none;
	private Mortar mortar;
	private float mortarAngle;
	// The gun slots of the four places (left, right, bow, stern) and when each place has reloaded.
	private List<Cannon>[] guns;
	private float[] ready = new float[4];
	// Damage below a whole point: hull right and left, sails front and back.
	private float[] wear = new float[4];

	public virtual void Awake()
	{
		ShipsManager.Add(this);
		foreach (Ship_Collision c in GetComponentsInChildren<Ship_Collision>(true))
			if (c.type == hpType.hull && c.GetComponent<BoxCollider>())
				sizeV = Vector3.Scale(c.GetComponent<BoxCollider>().size, c.transform.lossyScale);
	}

	public virtual void OnDestroy()
	{
		ShipsManager.Remove(this);
	}

	/// <summary>
	/// The rig's ropes are meshed once the ship stands.
	/// </summary>
	public virtual void Start()
	{
		RopesBuilder ropes = GetComponentInChildren<RopesBuilder>();
		if (!ropes)
			return;
		ropes.RegisterStart();
		foreach (RigElement r in GetComponentsInChildren<RigElement>())
			for (int i = 0; i < r.ropeFrom.Length; i++)
				ropes.AddRope(r.ropeFrom[i], r.ropeTo[i], r.ropeWidth, r.dynamicRopes);
		ropes.RegisterEnd();
	}

	/// <summary>
	/// Links the ship with her manifest and mounts her guns: a slot for each gun her class carries
	/// in each place, spread along the side (or across bow and stern), manned up to the manifest's
	/// count.
	/// </summary>
	public virtual void SetManifest(Manifest m)
	{
		manifest = m;
		m.ship = this;
		ShipDataElement d = ShipData.Get(m.typeID);
		deadAngle = d.deadAngle;
		int[] slots = { d.gunsSide, d.gunsSide, d.gunsFront, d.gunsBack };
		guns = new List<Cannon>[4];
		for (int p = 0; p < 4; p++)
		{
			guns[p] = new List<Cannon>();
			Transform group = transform.Find("Guns" + p);
			int n = Mathf.Max(slots[p], m.GetGunsCount(p));
			for (int i = 0; i < n && group; i++)
			{
				float along = (i - (n - 1) / 2f) * (p < 2 ? sizeV.z * 0.7f / n : 1.5f);
				Vector3 local = p < 2 ? new Vector3((p == 0 ? -0.5f : 0.5f) * sizeV.x, 2, along) : new Vector3(along, 2, (p == 2 ? 0.5f : -0.5f) * sizeV.z);
				Cannon c = ((GameObject)Instantiate(cannonPrefab, transform.TransformPoint(local), group.rotation)).GetComponent<Cannon>();
				c.transform.parent = group;
				c.SetShip(this);
				if (i >= m.GetGunsCount(p))
					c.DestroyNow();
				guns[p].Add(c);
			}
		}
	}

	public static void SetImmune(bool i)
	{
		immune = i;
	}

	// Sailing -----------------------------------------------------------------------------------

	public virtual void Update()
	{
		if (manifest == null)
			return;
		if (sinking)
		{
			// She settles and is gone once under water.
			transform.position += Vector3.down * 2 * Time.deltaTime;
			if (transform.position.y < -25)
				Remove();
			return;
		}
		// A ship that left the player's fleet (sold, scrapped or given up) leaves the scene.
		if (party == eParty.player && Player.FindManifestIndex(manifest) < 0)
		{
			Remove();
			return;
		}
		// Another player's ship (or on a client the host's AI ship) goes where her owner says.
		if (multiplayerClient || multiplayerAI)
		{
			sinking = !IsAlive();
			return;
		}
		if (party != eParty.player || ShipControl.GetShip() != this)
			UpdateAI();
		Sail();
	}

	/// <summary>
	/// With the wind astern she makes her class's speed.x knots, abeam speed.y, and none within
	/// deadAngle of the wind's eye; a steamer's engine makes its own speed whatever the wind. Half
	/// sails (or half steam) give half of it, and torn sails less. The rudder bites with way on
	/// her: hard over, she turns 9 degrees a second.
	/// </summary>
	private void Sail()
	{
		ShipDataElement d = ShipData.Get(manifest.typeID);
		float a = Vector3.Angle(transform.forward, Weather.windDir);
		float kn = a <= 90 ? Mathf.Lerp(d.speed.x, d.speed.y, a / 90) : Mathf.Lerp(d.speed.y, 0, (a - 90) / (90 - deadAngle));
		if (d.steamSpeed > 0)
			kn = Mathf.Max(kn, d.steamSpeed);
		float sails = sailState == eSailState.full ? 1 : (sailState == eSailState.half ? 0.5f : 0);
		speed = Mathf.MoveTowards(speed, kn * sails * SailCondition() / knot, Time.deltaTime * 0.5f);
		transform.Rotate(0, stern * 0.3f * Mathf.Clamp01(0.2f + speed / 3) * Time.deltaTime, 0);
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	public virtual float GetSpeed()
	{
		return speed;
	}

	public virtual float GetSpeedKN()
	{
		return speed * knot;
	}

	public virtual void Stop()
	{
		speed = 0;
		sailState = eSailState.none;
	}

	public virtual bool IsAlive()
	{
		return !sinking && manifest != null && manifest.GetHull() >= 1 && manifest.GetHullLeft() >= 1;
	}

	// The compass heading of a direction.
	private static float Heading(Vector3 dir)
	{
		return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
	}

	// Where another ship bears, relative to the bow (-180 to 180, starboard positive).
	private float Bearing(Ship s)
	{
		return Mathf.DeltaAngle(transform.eulerAngles.y, Heading(s.transform.position - transform.position));
	}

	/// <summary>
	/// Puts the rudder over toward a heading; one within deadAngle of the wind's eye she cannot
	/// sail, so she beats close-hauled on the nearer tack.
	/// </summary>
	private void SteerTo(Vector3 dir)
	{
		float h = Heading(dir);
		float eye = Heading(-Weather.windDir);
		float off = Mathf.DeltaAngle(eye, h);
		if (Mathf.Abs(off) < deadAngle + 10)
			h = eye + (off >= 0 ? 1 : -1) * (deadAngle + 10);
		stern = Mathf.Clamp(Mathf.DeltaAngle(transform.eulerAngles.y, h), -30, 30);
	}

	// Behaviour ---------------------------------------------------------------------------------

	/// <summary>
	/// The "SetBehaviour" message. A merchant (cargo) shuts her gun ports; a fighter opens them.
	/// </summary>
	public virtual void SetBehaviour(eAI ai)
	{
		behaviour = ai;
		if (ai == eAI.cargo)
			mode = eShipMode.cargo;
		else if (ai == eAI.attack || ai == eAI.attackWeaker || ai == eAI.SpaceSharkChase)
			mode = eShipMode.guns;
	}

	/// <summary>
	/// Twice a second: stay furls the sails; follow keeps close to the player's ship; escape runs
	/// from the nearest enemy and sailAway from the player; a merchant (cargo) cruises under half
	/// sails and runs from an enemy within 400; attack closes with the nearest enemy, then turns a
	/// broadside to her and fires the guns that bear (and the mortar within its reach); attackWeaker
	/// attacks only a ship no stronger than herself and runs from others; SpaceSharkChase hunts the
	/// player's ship whatever else is near.
	/// </summary>
	private void UpdateAI()
	{
		if (aiTime > Time.time)
			return;
		aiTime = Time.time + 0.5f;
		Ship player = ShipControl.GetShip();
		Ship other = behaviour == eAI.SpaceSharkChase ? player : ShipsManager.FindNearestEnemy(this);
		eAI ai = behaviour;
		if (other && ((ai == eAI.cargo && Distance(other) < 400) || (ai == eAI.attackWeaker && Strength(other) > Strength(this))))
			ai = eAI.escape;
		if (ai == eAI.follow || ai == eAI.sailAway || (ai == eAI.escape && !other))
			other = player;
		if (other == this)
			other = null;
		bool fight = ai == eAI.attack || ai == eAI.attackWeaker || ai == eAI.SpaceSharkChase;
		if (other && ai == eAI.follow)
		{
			SteerTo(other.transform.position - transform.position);
			sailState = Distance(other) > 150 ? eSailState.full : (Distance(other) > 80 ? eSailState.half : eSailState.none);
		}
		else if (other && (ai == eAI.escape || ai == eAI.sailAway))
		{
			SteerTo(transform.position - other.transform.position);
			sailState = eSailState.full;
		}
		else if (other && fight)
			Attack(other);
		else
		{
			sailState = ai == eAI.cargo || fight ? eSailState.half : eSailState.none;
			stern = 0;
		}
	}

	// Closes with the enemy, then turns a broadside to her and fires when she bears.
	private void Attack(Ship enemy)
	{
		float dist = Distance(enemy);
		float bearing = Bearing(enemy);
		if (dist > gunRange * 0.6f)
		{
			SteerTo(enemy.transform.position - transform.position);
			sailState = eSailState.full;
		}
		else
		{
			stern = Mathf.Clamp(bearing - (bearing > 0 ? 90 : -90), -30, 30);
			sailState = eSailState.half;
		}
		if (dist < gunRange && Mathf.Abs(Mathf.Abs(bearing) - 90) < 30)
			FireBroadside(bearing > 0 ? 1 : 0);
		if (dist < 200)
			FireMortar(enemy.transform.position);
	}

	private float Distance(Ship s)
	{
		return Vector3.Distance(s.transform.position, transform.position);
	}

	private static int Strength(Ship s)
	{
		return s.manifest.GetHull() + s.manifest.GetHullLeft() + 10 * s.GetGunsTotalCount();
	}

	// Party, colours and flags ------------------------------------------------------------------

	public virtual void SetParty(eParty p)
	{
		party = p;
	}

	/// <summary>
	/// Paints the hull (her own renderer, and its mirrored part) in one of the colours.
	/// </summary>
	public virtual void SetColor(int c)
	{
		renderer.sharedMaterial = colors[c % colors.Length];
		if (hullExtra)
			hullExtra.sharedMaterial = renderer.sharedMaterial;
	}

	public virtual void SetSlaveShip(bool s)
	{
		slaveShip = s;
	}

	public virtual bool IsSlaveShip()
	{
		return slaveShip;
	}

	public virtual eParty GetPartyBeforWhiteFlag()
	{
		return partyBeforeWhiteFlag;
	}

	public virtual void SetPartyBeforWhiteFlag(eParty p)
	{
		partyBeforeWhiteFlag = p;
	}

	public virtual bool DidCheckedFindTreasureMapInCapturedShip()
	{
		return checkedTreasureMap;
	}

	public virtual void SetCheckedFindTreasureMapInCapturedShip()
	{
		checkedTreasureMap = true;
	}

	public virtual bool IsMultiplayerClient()
	{
		return multiplayerClient;
	}

	public virtual bool IsMultiplayerAI()
	{
		return multiplayerAI;
	}

	// Guns --------------------------------------------------------------------------------------

	/// <summary>
	/// The elevation, in degrees, that carries a shot of that speed to that distance on a flat sea.
	/// </summary>
	public static float AimAngle(float dist, float shotSpeed)
	{
		return 0.5f * Mathf.Asin(Mathf.Clamp01(dist * -Physics.gravity.y / (shotSpeed * shotSpeed))) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Fires the guns of a place (0 left, 1 right, 2 bow, 3 stern), laid for the nearest enemy that
	/// bears from it within range, else for half the range. Each gun takes a shot of the loaded
	/// ammo from the hold; the place then reloads. False while it reloads, with the ports shut or
	/// without a shot.
	/// </summary>
	public virtual bool FireBroadside(int place)
	{
		if (!IsAlive() || mode != eShipMode.guns || guns == null || ready[place] > Time.time)
			return false;
		float[] bears = { -90, 90, 0, 180 };
		float dist = gunRange;
		foreach (Ship s in ShipsManager.GetShips())
			if (ShipsManager.IsEnemy(party, s.party) && Mathf.Abs(Mathf.DeltaAngle(Bearing(s), bears[place])) < 30 && Distance(s) < dist)
				dist = Distance(s);
		if (dist >= gunRange)
			dist = gunRange / 2;
		// Chain shot flies at 80 a second, balls at 100; chain shot is laid 12 higher at the
		// target, into her rig. Cannon.Fire lowers each gun by its height.
		float angle = ammo == eCargo.chainball ? AimAngle(dist, 80) + Mathf.Atan2(12, dist) * Mathf.Rad2Deg : AimAngle(dist, 100);
		int n = 0;
		foreach (Cannon c in guns[place])
		{
			if (!c.Exist() || manifest.hold.GetCount(ammo) < 1)
				continue;
			manifest.hold.Add(ammo, -1);
			c.LoadAmmo(ammo == eCargo.chainball ? chainBallPrefab : ballPrefab);
			c.SetDelay(n++ * 0.15f);
			StartCoroutine(c.Fire(angle + c.transform.position.y, false, party, 0));
		}
		if (n > 0)
			ready[place] = Time.time + reloadTime;
		return n > 0;
	}

	public virtual void RegisterMortar(Mortar m)
	{
		mortar = m;
	}

	public virtual Mortar GetMortar()
	{
		return mortar;
	}

	public virtual float GetMortarAngle()
	{
		return mortarAngle;
	}

	/// <summary>
	/// Turns the mortar (if she has one) toward a point and fires it; false while it reloads.
	/// </summary>
	public virtual bool FireMortar(Vector3 target)
	{
		if (!mortar || !IsAlive())
			return false;
		mortarAngle = Mathf.DeltaAngle(transform.eulerAngles.y, Heading(target - transform.position));
		return mortar.Fire();
	}

	public virtual int GetGunsTotalCount()
	{
		return manifest.GetTotalGunsCount();
	}

	/// <summary>
	/// Mounts guns where they are missing, the place short of the most first; bow and stern take
	/// guns only with the upgrades that make room for them (26, 27).
	/// </summary>
	public virtual void RepairCannons(int n)
	{
		ShipDataElement d = ShipData.Get(manifest.typeID);
		int[] max = { d.gunsSide, d.gunsSide, manifest.upgrade.Has(UpgradeType.Ship_CameraObscuraShip) ? d.gunsFront : 0, manifest.upgrade.Has(UpgradeType.Ship_CrowsNestShip) ? d.gunsBack : 0 };
		for (; n > 0; n--)
		{
			int p = 0;
			for (int i = 1; i < 4; i++)
				if (max[i] - manifest.GetGunsCount(i) > max[p] - manifest.GetGunsCount(p))
					p = i;
			if (manifest.GetGunsCount(p) >= max[p])
				return;
			manifest.SetGuns(p, manifest.GetGunsCount(p) + 1);
			Cannon c = guns[p].Find(x => !x.Exist());
			if (c)
				c.MountCannon();
		}
	}

	/// <summary>
	/// Unmounts a gun (to the hold) from the place that has the most.
	/// </summary>
	public virtual void RemoveOneCannon()
	{
		int p = 0;
		for (int i = 1; i < 4; i++)
			if (manifest.GetGunsCount(i) > manifest.GetGunsCount(p))
				p = i;
		if (manifest.GetGunsCount(p) < 1)
			return;
		manifest.SetGuns(p, manifest.GetGunsCount(p) - 1);
		Cannon c = guns[p].FindLast(x => x.Exist());
		if (c)
			c.DestroyNow();
	}

	// Damage ------------------------------------------------------------------------------------

	// Adds damage to a part and gives the whole points it takes off.
	private int Wear(int part, float damage)
	{
		wear[part] += damage;
		int lost = (int)wear[part];
		wear[part] -= lost;
		return lost;
	}

	/// <summary>
	/// A hit on the side where CannonBall.hitPos lies. Four points of damage kill a sailor, and one
	/// hit in ten knocks out a gun on that side.
	/// </summary>
	public virtual void HitHull(float damage, eParty from)
	{
		if (immune || !IsAlive())
			return;
		if (MultiplayerGame.instance && MultiplayerGame.instance.OnShipHit(this, true, damage, from))
			return;
		bool right = transform.InverseTransformPoint(CannonBall.hitPos).x >= 0;
		if (right)
			manifest.hull = Mathf.Max(0, manifest.hull - Wear(0, damage));
		else
			manifest.hullLeft = Mathf.Max(0, manifest.hullLeft - Wear(1, damage));
		manifest.crew = Mathf.Max(0, manifest.GetCrew() - Mathf.RoundToInt(damage / 4));
		if (Random.Range(0, 10) == 0 && guns != null)
		{
			int p = right ? 1 : 0;
			Cannon c = guns[p].FindLast(x => x.Exist());
			if (c)
			{
				manifest.SetGuns(p, manifest.GetGunsCount(p) - 1);
				c.DestroyFly();
			}
		}
		CheckCondition();
	}

	/// <summary>
	/// A hit on the front or back sails, by where CannonBall.hitPos lies.
	/// </summary>
	public virtual void HitSail(float damage, eParty from)
	{
		if (immune || !IsAlive())
			return;
		if (MultiplayerGame.instance && MultiplayerGame.instance.OnShipHit(this, false, damage, from))
			return;
		if (transform.InverseTransformPoint(CannonBall.hitPos).z >= 0)
			manifest.sail = Mathf.Max(0, manifest.sail - Wear(2, damage));
		else
			manifest.sailBack = Mathf.Max(0, manifest.sailBack - Wear(3, damage));
	}

	/// <summary>
	/// Out of hull on either side she sinks (the player loses her at once, but not in a multiplayer
	/// match, which leaves the fleet as it was). A ship not the player's strikes her colours when she
	/// is short of the crew to sail her or her hull is nearly gone.
	/// </summary>
	private void CheckCondition()
	{
		if (manifest.GetHull() < 1 || manifest.GetHullLeft() < 1)
		{
			sinking = true;
			sailState = eSailState.none;
			if (party == eParty.player && !MultiplayerGame.instance)
			{
				Player.RemoveShip(manifest);
				ShipControl.UpdateShips();
			}
			return;
		}
		if (party != eParty.player && party != eParty.whiteFlag && !ShipData.IsCargo(manifest.typeID)
			&& (manifest.GetCrew() < ShipData.GetMinCrew(manifest.typeID) || Mathf.Min(HullCondition(true), HullCondition(false)) < 0.25f))
		{
			SetPartyBeforWhiteFlag(party);
			SetParty(eParty.whiteFlag);
			SetBehaviour(eAI.stay);
		}
	}

	/// <summary>
	/// The right (true) or left side's hull, 0 to 1.
	/// </summary>
	public virtual float HullCondition(bool right)
	{
		return (right ? manifest.GetHull() : manifest.GetHullLeft()) / (float)Mathf.Max(1, ShipData.GetHull(manifest));
	}

	public virtual float SailConditionFront()
	{
		return manifest.GetSail() / (float)Mathf.Max(1, ShipData.GetSail(manifest));
	}

	public virtual float SailConditionBack()
	{
		return manifest.GetSailBack() / (float)Mathf.Max(1, ShipData.GetSail(manifest));
	}

	public virtual float SailCondition()
	{
		return (SailConditionFront() + SailConditionBack()) / 2;
	}

	// Repair ------------------------------------------------------------------------------------

	public virtual void RepairHull(bool left, int n)
	{
		if (left)
			manifest.hullLeft = Mathf.Min(manifest.hullLeft + n, ShipData.GetHull(manifest));
		else
			manifest.hull = Mathf.Min(manifest.hull + n, ShipData.GetHull(manifest));
	}

	public virtual void RepairSail(bool back, int n)
	{
		if (back)
			manifest.sailBack = Mathf.Min(manifest.sailBack + n, ShipData.GetSail(manifest));
		else
			manifest.sail = Mathf.Min(manifest.sail + n, ShipData.GetSail(manifest));
	}

	public virtual void RepairCrew(float n)
	{
		manifest.crew = Mathf.Min(manifest.GetCrew() + (int)n, ShipData.GetCrew(manifest));
	}

	// Scrapped in a shipyard, her hull gives a wood for four points, her sails a sailcloth for four
	// and her guns themselves.
	public virtual int GetWoodsCountForRecycle()
	{
		return (manifest.GetHull() + manifest.GetHullLeft()) / 4;
	}

	public virtual int GetSailClothCountForRecycle()
	{
		return (manifest.GetSail() + manifest.GetSailBack()) / 4;
	}

	public virtual int GetGunsCountForRecycle()
	{
		return manifest.GetTotalGunsCount();
	}

	// Cargo and leaving -------------------------------------------------------------------------

	/// <summary>
	/// Floating cargo picked up: as much as the hold takes; the player sees what came aboard.
	/// </summary>
	public virtual void AddCargoPickup(eCargo c, int n)
	{
		n = Mathf.Min(n, manifest.hold.GetFreeSpaceFor(c));
		manifest.hold.Add(c, n);
		if (party == eParty.player)
		{
			Window_PickupCargo.Show(c, n);
			ShipControl.UpdateUI();
		}
	}

	/// <summary>
	/// She leaves the player's fleet (too few crew to sail her) and drifts as a prize to be taken.
	/// </summary>
	public virtual void RemovePlayerShip()
	{
		Player.RemoveShip(manifest);
		SetParty(eParty.whiteFlag);
		ShipControl.UpdateShips();
	}

	public virtual void Remove()
	{
		Destroy(gameObject);
	}
}
