/*
 * Tests of the sea scene put a new game's fleet on the water and check sailing, gunnery, boarding,
 * salvage and repairs, mostly through the game's own message handlers. PutToSea and Launch set up
 * each test: they call ResetStatics on ShipControl, start a new game, build the camera, party and
 * helm, and run one frame. After that, tests steer through the ShipControl kept in the control
 * field, advance time with Engine.Wait, and read manifests, the status text and static state.
 * Windows are built by reflection in MakeWindow and Parts, or by hand in MakeMissionUI and
 * MapOfTowns. Most tests end with NoErrors.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShipsTests : GameTest
{
	/// <summary>
	/// Set only by Launch, so every test must call PutToSea or Launch before it sends messages to
	/// it or reads its status text.
	/// </summary>
	ShipControl control;

	// The sea scene: a new game's fleet put to sea in the open world, the wind from astern.
	Ship PutToSea(eShipType type = eShipType.sloop, bool attackTown = false)
	{
		ResetStatics(typeof(ShipControl));
		Player.NewGame();
		// Only a type other than a sloop swaps the fleet: the new game's first ship in area 0 is
		// removed and one of the wanted type is added as the active ship.
		if (type != eShipType.sloop)
		{
			Player.RemoveShip(Player.GetShipsManifestsInArea(0)[0]);
			Player.AddShip((int)type).activeShip = true;
		}
		// With attackTown the player and the lead manifest go to area 100 and the town attack flag
		// is set; the open world is not started.
		if (attackTown)
		{
			Player.area = 100;
			Player.attackTown = true;
			Player.GetShipsManifestsInArea(0)[0].area = 100;
		}
		else
			Player.StartOpenWorld();
		return Launch();
	}

	// The sea scene's camera, parties and helm: the fleet takes to the water.
	Ship Launch()
	{
		// The wind is set before the first frame, so a ship heading along +z has it from astern,
		// which the speed checks in TheShipSailsAndTurnsAsSteered assume.
		Weather.SetWindDirection(Vector3.forward);
		Make<CameraMovement>("Camera");
		Make<Party>().flag = Enumerable.Range(0, 51).Select(i => new Material()).ToArray();
		control = Make<ShipControl>();
		// The status TextMesh must exist before the frame runs, because tests read its text
		// straight after PutToSea returns.
		control.status = new GameObject("Status").AddComponent<TextMesh>();
		// The fleet stands on the water after this one frame; TheFleetPutsToSeaAtTheAreasStart
		// checks positions right after Launch returns.
		Engine.RunFrame();
		return ShipControl.GetShip();
	}

	static void NoErrors(string except = null)
	{
		// A log entry fails the test only if it is an Exception or an Error. When except is given,
		// errors whose text contains it are let through.
		Assert.DoesNotContain(Debug.lines, l => (l.Key == LogType.Exception || l.Key == LogType.Error) && (except == null || !l.Value.Contains(except)));
	}

	[Fact]
	public void TheShipSailsAndTurnsAsSteered()
	{
		Ship ship = PutToSea();
		// A new game's sloop reads full hull and sail, 20 of 20 crew, 8 guns, and the loaded
		// ammo's name with its count of 12 round shot.
		Assert.Equal(Trl.Get("tFirstShipName") + "\n" + Trl.Get("tHull") + " 100%  " + Trl.Get("tSail") + " 100%\n" + Trl.Get("tCrew") + " 20/20  "
			+ Trl.Get("tGuns") + " 8\n" + Cargo.GetName(eCargo.ball) + " 12", control.status.text);
		// SetSails takes 2 for full sails, 1 for half and 0 for none.
		control.SendMessage("SetSails", 2);
		Engine.Wait(15);
		// A sloop makes 11 knots with the wind astern under full sails.
		Assert.Equal(11, ship.GetSpeedKN(), 1);
		Assert.True(ship.transform.position.z > 40);
		control.SendMessage("SetSails", 1);
		Engine.Wait(10);
		// Half sails give half the speed: 11 × 0.5 = 5.5 knots.
		Assert.Equal(5.5f, ship.GetSpeedKN(), 1);
		// Abeam she makes 7 knots, half of it under half sails.
		Weather.SetWindDirection(Vector3.right);
		Engine.Wait(10);
		Assert.Equal(3.5f, ship.GetSpeedKN(), 1);
		// Torn sails draw less.
		ship.manifest.sail = ShipData.GetSail(ship.manifest) / 2;
		Engine.Wait(5);
		// Half a sail leaves three quarters of the speed: 3.5 × 0.75 ≈ 2.6 knots.
		Assert.Equal(3.5f * 0.75f, ship.GetSpeedKN(), 1);

		control.SendMessage("SteerRight");
		control.SendMessage("SteerRight");
		Engine.Wait(5);
		// Unity gives eulerAngles.y in degrees clockwise from +z, so two right turns put the bow
		// between 10° and 60° toward +x.
		float heading = ship.transform.eulerAngles.y;
		Assert.InRange(heading, 10, 60);
		control.SendMessage("SteerLeft");
		control.SendMessage("SteerLeft");
		control.SendMessage("SteerLeft");
		Engine.Wait(5);
		Assert.True(ship.transform.eulerAngles.y < heading);

		// The cast to object is needed. A literal 0 converts to any enum, so without it the call
		// would bind to SendMessage(string, SendMessageOptions) and send no value.
		control.SendMessage("SetSails", (object)0);
		Engine.Wait(10);
		Assert.Equal(0, ship.GetSpeed());
		NoErrors();
	}

	// An enemy ship put on the water as a mission would.
	static Ship Spawn(eShipType type, eParty party, Vector3 pos, float rotY = 0)
	{
		// The manifest is not added to Player here, so the spawned ship stays out of the player's
		// fleet and is reached only through m.ship.
		Manifest m = new Manifest();
		m.Init(eManifest.ship, (int)type);
		m.SpawnShip(pos, rotY);
		m.ship.SetParty(party);
		return m.ship;
	}

	[Fact]
	public void TheFleetPutsToSeaAtTheAreasStart()
	{
		ResetStatics(typeof(ShipControl));
		Player.NewGame();
		// The fleet's area is moved to 250, and a brig is added before Launch so both ships put to
		// sea.
		Player.area = 250;
		Player.GetShipsManifestsInArea(0)[0].area = 250;
		Player.AddShip((int)eShipType.brig);
		// The area is placed at the origin, so its StartPlayer child gives the point where the
		// fleet starts.
		GameObject area = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Area/Area_Mission"), Vector3.zero, Quaternion.identity);
		Vector3 start = area.transform.Find("StartPlayer").position;
		Ship ship = Launch();
		// The precision argument rounds both distances to two decimals. The lead ship sits on the
		// start point, and the brig sits 40 units to its right along +x.
		Assert.Equal(0, Vector3.Distance(start, ship.transform.position), 2);
		Ship brig = ShipControl.GetShips().Single(s => s != ship);
		Assert.Equal(0, Vector3.Distance(start + Vector3.right * 40, brig.transform.position), 2);
		NoErrors();
	}

	[Fact]
	public void BroadsidesHitTheEnemysHullAndSailsAndSinkHer()
	{
		Ship ship = PutToSea();
		// She lies at x = 100, on the starboard side of our ship heading +z, and faces +z herself,
		// so her left side is turned toward us.
		Ship enemy = Spawn(eShipType.sloop, eParty.pirate1, new Vector3(100, 0, 0));
		Manifest e = enemy.manifest;
		Engine.RunFrame();
		control.SendMessage("FireRight");
		// A broadside uses one ball per gun on that side, 4 of the sloop's 8 guns, so 12 balls
		// become 8.
		Assert.EndsWith(Cargo.GetName(eCargo.ball) + " 8", control.status.text);
		Engine.Wait(2);
		// The balls struck her left side's hull, and killed some of her crew.
		Assert.InRange(e.GetHullLeft(), 1, 39);
		// The total hull stays at 40 while the left side drops, so round shot counts against the
		// side it strikes.
		Assert.Equal(40, e.GetHull());
		Assert.Equal(30, e.GetSail());
		Assert.True(e.GetCrew() < 20);

		// Chain shot goes into her rig; the guns reload first.
		ship.manifest.hold.Add(eCargo.chainball, 10);
		control.SendMessage("SwitchAmmo");
		// This shot comes two seconds after the first broadside, while the guns are still
		// reloading. The next one, ten seconds after the first, does fire.
		control.SendMessage("FireRight");
		Engine.Wait(2);
		Assert.Equal(30, e.GetSail());
		Engine.Wait(6);
		int hull = e.GetHullLeft();
		control.SendMessage("FireRight");
		Engine.Wait(2);
		Assert.True(e.GetSail() < 30 && e.GetSailBack() < 30);
		Assert.Equal(hull, e.GetHullLeft());

		control.SendMessage("SwitchAmmo");
		// Round shot again: up to five broadsides, eight seconds apart, until she sinks.
		for (int i = 0; i < 5 && enemy.IsAlive(); i++)
		{
			Engine.Wait(8);
			control.SendMessage("FireRight");
			Engine.Wait(2);
		}
		Assert.False(enemy.IsAlive());
		Assert.Equal(0, ShipsManager.CountEnemyShips(eParty.player));
		Engine.Wait(15);
		// Unity's bool operator is false for a destroyed object, so this checks that her wreck is
		// removed within fifteen seconds.
		Assert.False(enemy);
		Assert.Single(ShipsManager.GetAllShips());
		NoErrors();
	}

	[Fact]
	public void TheMortarFiresAfterItsReloadAndDestroysTheFort()
	{
		// A town attacked: her fort fights back.
		Ship ship = PutToSea(eShipType.frigate, true);
		ship.manifest.upgrade.Add(24);
		// The fort stands 165 units ahead. Instantiate names the copy Fort(Clone), so it is given
		// the plain name.
		GameObject fort = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Area/Fort"), new Vector3(0, 0, 165), Quaternion.identity);
		fort.SetActive(true);
		fort.name = "Fort";
		Fort f = fort.GetComponent<Fort>();
		Engine.Wait(2);
		Assert.NotNull(ship.GetMortar());
		Assert.Equal(2, fort.GetComponentsInChildren<CannonFort>().Length);

		control.SendMessage("FireMortar");
		// The second order is ignored while the mortar reloads. The third, two seconds later, is
		// fired while the first shell is still in the air.
		control.SendMessage("FireMortar");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<CannonBall_Mortar>());
		Engine.Wait(2);
		control.SendMessage("FireMortar");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<CannonBall_Mortar>().Length);
		// The shells are eight seconds in the air.
		Engine.Wait(10);
		// Ten seconds lets both shells land. The exact float compare expects exactly 0.9 of its HP
		// left.
		Assert.Equal(0.9f, f.GetHPp());
		// Up to thirty shells, two seconds apart, until the fort falls; the last wait lets any
		// shell still in the air land.
		for (int i = 0; i < 30 && f.IsAlive(); i++)
		{
			control.SendMessage("FireMortar");
			Engine.Wait(2);
		}
		Engine.Wait(8);
		Assert.False(f.IsAlive());
		Assert.Empty(fort.GetComponentsInChildren<CannonFort>());
		// The fort's two cannons fired back before it fell, so the hull or the sail is below full.
		Assert.True(ship.SailCondition() < 1 || ship.HullCondition(true) < 1);
		NoErrors();
	}

	// A window of the scene: a part for each of its objects, texts and renderers, and their own.
	static T MakeWindow<T>() where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		// Unity defers Awake and OnEnable on an inactive object, so the window's own code runs
		// only after every part is in place.
		go.SetActive(false);
		T w = go.AddComponent<T>();
		Parts(w);
		go.SetActive(true);
		return w;
	}

	static void Parts(Component w)
	{
		// Each public instance field of type GameObject or Component gets a child named after it.
		// Arrays and other types are left null.
		foreach (FieldInfo f in w.GetType().GetFields())
		{
			// A Renderer field gets a MeshRenderer.
			Type t = f.FieldType == typeof(Renderer) ? typeof(MeshRenderer) : f.FieldType;
			if (f.IsStatic || (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)))
				continue;
			GameObject part = new GameObject(f.Name);
			part.transform.parent = w.transform;
			// A Transform field takes the child's own transform, because a GameObject already has
			// one and cannot take a second.
			Component c = t == typeof(GameObject) ? null : t == typeof(Transform) ? part.transform : part.AddComponent(t);
			// Unity's bool operator on the component picks the child itself for GameObject fields.
			f.SetValue(w, c ? c : part);
			// A MonoBehaviour part gets its own parts the same way, so windows nested in the
			// window are filled too.
			if (c is MonoBehaviour)
				Parts(c);
		}
	}

	static void Click(string message, eCargo cargo)
	{
		// Single throws unless exactly one button with this message and cargo is shown.
		UnityEngine.Object.FindObjectsOfType<CargoHold.Button>().Single(b => b.message == message && b.cargo == (int)cargo).SendMessage("Click");
	}

	static Ship_UI_Abordage MakeBoardingWindow()
	{
		Ship_UI_Abordage ui = MakeWindow<Ship_UI_Abordage>();
		ui.name1.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 100;
		ui.name2.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 100;
		// weight2 is moved under a new parent outside the window.
		ui.weight2.transform.parent = new GameObject("Weight2").transform;
		// The helper and the no-space window start hidden, so a test can tell when one of them
		// opens.
		ui.helper.gameObject.SetActive(false);
		ui.noSpaceWondow.SetActive(false);
		return ui;
	}

	[Fact]
	public void BoardingMovesCargoCrewAndGunsAndTakesTheShip()
	{
		Ship ship = PutToSea();
		Mission_UI mui = MakeMissionUI();
		MapOfTowns();
		Ship prize = Spawn(eShipType.sloop, eParty.pirate1, new Vector3(25, 0, 0));
		Manifest p = prize.manifest;
		p.hold.Add(eCargo.rum, 10);
		p.crew = 2;
		// pirate1 is set as her party before she hoists the white flag, which makes her boardable.
		prize.SetPartyBeforWhiteFlag(eParty.pirate1);
		prize.SetParty(eParty.whiteFlag);
		Ship_UI_Abordage ui = MakeBoardingWindow();
		// Six seconds let the window update the static buttonVisible.
		Engine.Wait(6);
		Assert.True(Ship_UI_Abordage.buttonVisible);
		Assert.True(ui.floatingCargoButton.activeSelf);

		// The pirate captain's cabin holds a treasure map.
		Luck(30);
		ui.SendMessage("Abordage");
		Assert.Equal(Trl.Get("tFoundTreasureMapInPirateShip"), Message(mui));
		Assert.Equal(new[] { 1, 101 }, new[] { Player.currTreasureIslandId, Player.currTreasureIslandTownId });
		Assert.True(ui.abordageScreen.activeSelf);
		Assert.False(ui.mainScreen.activeSelf);
		Assert.Equal(Trl.Get("tBoarding"), ui.title.text);
		Assert.True(ui.captureShipButton.activeSelf);
		// Her crew of 2 is shown against 6.
		Assert.Equal("2/6", ui.crew2.text);

		Click("GetCargo", eCargo.rum);
		// The helper opens at all 10 rum; one Less moves 9 and leaves 1 aboard her.
		ui.helper.SendMessage("Less");
		ui.helper.SendMessage("OK");
		Assert.Equal(9, ship.manifest.hold.GetCount(eCargo.rum));
		Assert.Equal(1, p.hold.GetCount(eCargo.rum));

		ui.SendMessage("AbordageMoveCannon2");
		// The helper opens at her 8 guns; six Less move 2 into our hold as cargo and leave her 6.
		for (int i = 0; i < 6; i++)
			ui.helper.SendMessage("Less");
		ui.helper.SendMessage("OK");
		Assert.Equal(2, ship.manifest.hold.GetCount(eCargo.cannon));
		Assert.Equal("6", ui.cannon2.text);

		ui.SendMessage("AbordageCaptureShip");
		// Capture moves 4 of our hands over: her 2 plus 4 make 6, and 20 − 4 leaves us 16.
		Assert.Equal("16/20", ui.crew1.text);
		Assert.Equal("6/20", ui.crew2.text);
		Assert.Equal(eParty.player, prize.party);
		Assert.Contains(prize, ShipControl.GetShips());
		Assert.True(Player.FindManifestIndex(p) >= 0);
		Assert.False(ui.captureShipButton.activeSelf);

		ui.SendMessage("EndAbordage");
		Assert.False(ui.abordageScreen.activeSelf);
		Assert.True(ui.mainScreen.activeSelf);
		Engine.RunFrame();
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<CargoHold.Button>());
		NoErrors();

		// The prize, the goods and the map are saved.
		Player.Load();
		// The reloaded fleet is matched by crew, guns and cargo rather than by order.
		Assert.Equal(1, Player.currTreasureIslandId);
		Manifest[] fleet = Player.GetShipsManifestsInArea(0);
		Assert.Equal(2, fleet.Length);
		Assert.Contains(fleet, x => x.GetCrew() == 6 && x.GetTotalGunsCount() == 6 && x.hold.GetCount(eCargo.rum) == 1);
		Assert.Contains(fleet, x => x.GetCrew() == 16 && x.hold.GetCount(eCargo.rum) == 9 && x.hold.GetCount(eCargo.cannon) == 2);
	}

	static GameObject Afloat(string prefab, Vector3 pos)
	{
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab), pos, Quaternion.identity);
	}

	[Fact]
	public void AWreckACrateAndSurvivorsAreLootedBesideTheShip()
	{
		Ship ship = PutToSea();
		Make<IngameUI>();
		Mission_UI ui = MakeMissionUI();
		Manifest m = ship.manifest;
		// A crew of 10 leaves room for the 5 hands picked up below.
		m.crew = 10;
		GameObject wreck = Afloat("Area/OpenWorldWreck", new Vector3(100, 0, 0));
		Afloat("FloatingCrate", new Vector3(0, 0, 60));
		Afloat("FloatingBoat3", new Vector3(-50, 0, 0));
		Afloat("FloatingSailor", new Vector3(0, 0, -50));
		control.SendMessage("SetSails", 2);
		Engine.Wait(6);
		// Full sails were set, yet after six seconds she is stopped with her sails at none.
		Assert.Equal(0, ship.GetSpeed());
		Assert.Equal(eSailState.none, ship.sailState);
		// A sailor from the wreck, three from the boat and the one swimming.
		Assert.Equal(15, m.GetCrew());
		Assert.InRange(Player.GetGold() - Player.startGold, 22 + 3, 76 + 24);
		// The 12 balls of a new game are taken off, so 2 or 3 is the goods gained.
		Assert.InRange(m.hold.count.Sum() - 12, 2, 3);
		// Once looted, the wreck's circle is hidden.
		Assert.False(wreck.GetComponent<Wreck>().circle.activeSelf);
		// Each find is told in the message box; the last one stays up.
		Assert.NotNull(Message(ui));
		NoErrors();
	}

	[Fact]
	public void AnAttackerSinksOneOfTheFleetAndTheOtherTakesTheHelm()
	{
		PutToSea();
		Manifest second = Player.AddShip((int)eShipType.sloop);
		second.myName = "Second";
		// The second sloop is put on the water beside the first, making two ships for the enemy to
		// choose from.
		Player.SpawnNewShip(second, false);
		Weather.SetWindDirection(Vector3.back);
		Ship enemy = Spawn(eShipType.frigate, eParty.pirate1, new Vector3(0, 0, 300), 180);
		enemy.SendMessage("SetBehaviour", eAI.attack);
		enemy.manifest.hold.Add(eCargo.ball, 200);
		// Waits at most 120 seconds, one second at a time, until the fleet is down to one ship.
		for (int i = 0; i < 120 && Player.TotalShipsCount() == 2; i++)
			Engine.Wait(1);
		Assert.Equal(1, Player.TotalShipsCount());
		Ship left = ShipControl.GetShips().Single();
		Assert.Equal(left, ShipControl.GetShip());
		// The helm and the status header have passed to the ship that is left.
		Assert.StartsWith(left.manifest.myName + "\n", control.status.text);
		// A count below 260 means she fired from the balls she carried, the added 200 included.
		Assert.True(enemy.manifest.hold.GetCount(eCargo.ball) < 260);
		NoErrors();
	}

	[Fact]
	public void GunsFireOnlyWhenLoadedAndReloaded()
	{
		Ship ship = PutToSea();
		CargoHold hold = ship.manifest.hold;
		control.SendMessage("FireRight");
		// The second broadside is ignored while that side reloads, so only 4 balls go.
		control.SendMessage("FireRight");
		Assert.Equal(8, hold.GetCount(eCargo.ball));
		// The left guns reload on their own: 8 balls become 4.
		control.SendMessage("FireLeft");
		Assert.Equal(4, hold.GetCount(eCargo.ball));
		Engine.Wait(8);
		// Without chain shot aboard the guns stay silent.
		control.SendMessage("SwitchAmmo");
		control.SendMessage("FireRight");
		Assert.EndsWith(Cargo.GetName(eCargo.chainball) + " 0", control.status.text);
		// After one frame no CannonBall exists, so nothing was fired.
		Engine.RunFrame();
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<CannonBall>());
		// A gun lost leaves the broadside one shot short.
		control.SendMessage("SwitchAmmo");
		ship.RemoveOneCannon();
		Assert.Equal(7, ship.GetGunsTotalCount());
		control.SendMessage("FireLeft");
		// The lost gun was on the left, so the broadside fires 3 and 4 balls become 1.
		Assert.Equal(1, hold.GetCount(eCargo.ball));
		NoErrors();
	}

	[Fact]
	public void TheBoardButtonWantsAStillStruckShipAndTheCaptureEnoughCrew()
	{
		Ship ship = PutToSea();
		Ship enemy = Spawn(eShipType.sloop, eParty.pirate1, new Vector3(20, 0, 20));
		enemy.manifest.hold.Add(eCargo.rum, 10);
		Ship_UI_Abordage ui = MakeBoardingWindow();
		Engine.Wait(6);
		// A ship that fights is not boarded, nor one passed at speed.
		Assert.False(Ship_UI_Abordage.buttonVisible);
		enemy.SetPartyBeforWhiteFlag(eParty.pirate1);
		enemy.SetParty(eParty.whiteFlag);
		// At full sails for seven seconds she passes the struck ship too fast to board.
		control.SendMessage("SetSails", 2);
		Engine.Wait(7);
		Assert.False(Ship_UI_Abordage.buttonVisible);
		control.SendMessage("SetSails", (object)0);
		// With sails struck for eight seconds she has stopped, and the button shows.
		Engine.Wait(8);
		Assert.True(Ship_UI_Abordage.buttonVisible);

		// Too few hands to man her, and no room for her rum.
		ship.manifest.crew = 8;
		enemy.manifest.crew = 0;
		// The hold is filled with wood up to its free space, so no rum can be taken.
		ship.manifest.hold.Add(eCargo.wood, ship.manifest.hold.GetFreeSpaceFor(eCargo.wood));
		ui.SendMessage("Abordage");
		Assert.False(ui.captureShipButton.activeSelf);
		Assert.True(ui.noCaptureShipButton.activeSelf);
		ui.SendMessage("AbordageCaptureShip");
		// The capture order is refused: she keeps the white flag and our 8 hands stay aboard.
		Assert.Equal(eParty.whiteFlag, enemy.party);
		Assert.Equal(8, ship.manifest.GetCrew());
		Click("GetCargo", eCargo.rum);
		Assert.True(ui.noSpaceWondow.activeSelf);
		Assert.False(ui.helper.gameObject.activeSelf);
		Assert.Equal(10, enemy.manifest.hold.GetCount(eCargo.rum));
		NoErrors();
	}

	[Fact]
	public void AShipStruckWithHerCrewIsTakenAndOurCrewStaysWithinOurShip()
	{
		PutToSea();
		Ship prize = Spawn(eShipType.sloop, eParty.spain, new Vector3(20, 0, 20));
		// Her hull all but gone, she strikes with 12 of her 20 hands.
		prize.HitHull(31, eParty.player);
		Assert.Equal(eParty.whiteFlag, prize.party);
		Ship_UI_Abordage ui = MakeBoardingWindow();
		Engine.Wait(6);
		ui.SendMessage("Abordage");
		ui.SendMessage("AbordageCaptureShip");
		Assert.Equal(eParty.player, prize.party);
		// She is manned by her own hands, so none of ours leave.
		Assert.Equal("20/20", ui.crew1.text);
		NoErrors();
	}

	[Fact]
	public void FloatingCargoIsTakenWholeAndLeavesTheSea()
	{
		Ship ship = PutToSea();
		// As a mission puts it on the water.
		Manifest m = new Manifest();
		m.Init(eManifest.ship, (int)eShipType.cargo);
		m.SpawnShip(new Vector3(0, 0, 20), 0);
		m.ship.SetParty(eParty.whiteFlag);
		// A struck cargo ship told to stay is used as floating cargo.
		m.ship.SendMessage("SetBehaviour", eAI.stay);
		m.hold.ExpandBy(2000);
		m.hold.Add(eCargo.sugar, 30);
		Ship_UI_Abordage ui = MakeBoardingWindow();
		Engine.Wait(6);
		ui.SendMessage("Abordage");
		Assert.Equal(Trl.Get("tPickupCargo"), ui.title.text);
		Assert.Equal(Trl.Get("tCargoFloating"), ui.name2.text);
		Assert.True(ui.takeAllButton.activeSelf);
		Assert.False(ui.captureShipButton.activeSelf || ui.noCaptureShipButton.activeSelf);
		ui.SendMessage("AbordageTakeAll");
		Assert.Equal(30, ship.manifest.hold.GetCount(eCargo.sugar));
		// Taking all adds her 20 balls to our 12.
		Assert.Equal(12 + 20, ship.manifest.hold.GetCount(eCargo.ball));
		Assert.False(ui.takeAllButton.activeSelf);
		ui.SendMessage("EndAbordage");
		Engine.RunFrame();
		// After EndAbordage and a frame the floating cargo is destroyed, so Unity's bool operator
		// gives false.
		Assert.False(m.ship);
		NoErrors();
	}

	public override void Dispose()
	{
		// MapOfTowns sets static Map fields, which would otherwise carry into later tests.
		ResetStatics(typeof(Map));
		base.Dispose();
	}

	// The sea scene's Mission_UI, its windows and its message box's parts; the shop stays closed.
	static Mission_UI MakeMissionUI()
	{
		GameObject go = new GameObject("Mission_UI");
		// The object stays inactive until every part is in place, as in MakeWindow.
		go.SetActive(false);
		Mission_UI ui = go.AddComponent<Mission_UI>();
		foreach (FieldInfo f in typeof(Mission_UI).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(ui, Child(go, f.Name));
		// Empty arrays rather than null for the chat lines and the windows to hide.
		ui.chatLines = new TextMesh[0];
		ui.windowsToHide = new GameObject[0];
		GameObject shop = Child(go, "Shop");
		shop.SetActive(false);
		ui.iapShopScript = shop.AddComponent<GameIAPShop>();
		foreach (string b in "Close Yes No Close2 Yes2 No2 Yes3 No3".Split(' '))
			Child(Child(ui.MessageBoxWindow, "Button" + b), "Text").AddComponent<TextMesh>();
		foreach (string t in new[] { "Text", "Text_LeftAligned" })
			Child(ui.MessageBoxWindow, t).AddComponent<TextMesh>().gameObject.AddComponent<MeshRenderer>();
		Child(ui.MessageBoxWindow, "Bkg").AddComponent<MUI_setup_Bkg>();
		// The box starts closed, so Message returns null until the game opens it.
		ui.MessageBoxWindow.SetActive(false);
		go.SetActive(true);
		return ui;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The message box's text, null while it is closed.
	static string Message(Mission_UI ui)
	{
		// Reads the Text child made in MakeMissionUI.
		return ui.MessageBoxWindow.activeSelf ? ui.MessageBoxWindow.transform.Find("Text").GetComponent<TextMesh>().text : null;
	}

	static Window_RepairKit OpenRepairKit()
	{
		GameObject go = new GameObject("Window_RepairKit");
		go.SetActive(false);
		Window_RepairKit w = go.AddComponent<Window_RepairKit>();
		// Eight texts, Text0 to Text7, fill w.text before the window is shown. The tests read
		// indices 0–2, 6 and 7.
		w.text = Enumerable.Range(0, 8).Select(i => Child(go, "Text" + i).AddComponent<TextMesh>()).ToArray();
		go.SetActive(true);
		return w;
	}

	static int[] State(Manifest m)
	{
		// The order is: hull, left side, sail, back sail, guns.
		return new[] { m.GetHull(), m.GetHullLeft(), m.GetSail(), m.GetSailBack(), m.GetTotalGunsCount() };
	}

	[Fact]
	public void TheRepairKitWindowRepairsWithTheSkillsCargoAndKitsItNeeds()
	{
		Ship ship = PutToSea();
		Manifest m = ship.manifest;
		m.hull = 30;
		m.hullLeft = 36;
		m.sail = 20;
		// She now has 7 guns and 2 spare cannons in the hold.
		ship.RemoveOneCannon();
		m.hold.Add(eCargo.wood, 2);
		m.hold.Add(eCargo.sailCloth, 1);
		m.hold.Add(eCargo.cannon, 2);
		Window_RepairKit w = OpenRepairKit();
		Assert.Equal(Trl.Get("tRepairsWoodNo"), w.text[1].text);
		// Without the skills the cargo stays in the hold.
		foreach (string b in new[] { "RepairHull", "RepairSail", "MountCannon" })
			w.SendMessage(b);
		// Nothing changed: the back sail stays at its full 30 and the cargo stays in the hold.
		Assert.Equal(new[] { 30, 36, 20, 30, 7 }, State(m));
		// Upgrades 19, 20 and 21 are added to the player.
		foreach (int skill in new[] { 19, 20, 21 })
			Player.upgrade.Add(skill);
		// A wood or sailcloth gives five points to the worse side or sail, a cannon fills a gap.
		foreach (string b in new[] { "RepairHull", "RepairSail", "RepairSail", "MountCannon", "MountCannon" })
			w.SendMessage(b);
		// The right side, at 30, was the worse one and gets 35. The first sail gets 25. The second
		// RepairSail finds no cloth left. The second cannon finds no gap.
		Assert.Equal(new[] { 35, 36, 25, 30, 8 }, State(m));
		Assert.Equal(new[] { "1", Trl.Get("tRepairsWood"), "0" }, w.text.Take(3).Select(t => t.text));
		m.hull = m.hullLeft = 40;
		w.SendMessage("RepairHull");
		// With both sides at 40 the wood stays in the hold.
		Assert.Equal(1, m.hold.GetCount(eCargo.wood));

		// A kit restores her whole, and is kept while she is sound.
		Player.special.AddRepairKit(2);
		m.hull = 20;
		m.sailBack = 10;
		ship.RemoveOneCannon();
		w.SendMessage("RepairNow");
		// Full state of the sloop is 40, 40, 30, 30 and 8.
		Assert.Equal(new[] { 40, 40, 30, 30, 8 }, State(m));
		w.SendMessage("RepairNow");
		// The second order finds her whole and keeps the kit, so 2 kits become 1.
		Assert.Equal("1", w.text[6].text);
		Assert.Equal(Trl.Get("tRepairsRapairKit"), w.text[7].text);
		NoErrors();
	}

	[Fact]
	public void WithoutAKitTheFreeRepairIsGivenForAVideo()
	{
		Ship ship = PutToSea();
		Mission_UI ui = MakeMissionUI();
		ship.manifest.hull = 20;
		Window_RepairKit w = OpenRepairKit();
		Assert.Equal(Trl.Get("tRepairsFreeRepairKidForVideoAd"), w.text[7].text);
		// Declined: no repair.
		w.SendMessage("RepairNow");
		Assert.Equal(Trl.Get("tFreeRepairForVideoQuestion"), Message(ui));
		ui.SendMessage("OnClickMessageBoxNo");
		Assert.Equal(20, ship.manifest.GetHull());
		w.SendMessage("RepairNow");
		ui.SendMessage("OnClickMessageBoxYes");
		Assert.Equal(40, ship.manifest.GetHull());
		// The next free repair waits for the config's time.
		Assert.Equal(Trl.Get("tRepairsRapairKitNo"), w.text[7].text);
		ship.manifest.hull = 20;
		// The box is closed by hand, so the null below shows that no new question was asked.
		ui.MessageBoxWindow.SetActive(false);
		w.SendMessage("RepairNow");
		Assert.Null(Message(ui));
		NoErrors();
	}

	// The sea scene's map, hidden: a town and, 50 miles off, a treasure island.
	static void MapOfTowns()
	{
		GameObject go = new GameObject("Map");
		go.SetActive(false);
		Map.instance = go.AddComponent<Map>();
		Map.instance.scroll = Child(go, "Scroll").AddComponent<MUI_Scroll>();
		Location town = Child(Child(go, "MapPart"), "Town").AddComponent<Location>();
		town.type = eLoc.town;
		// Area 101 and area 1 are the town and island ids the tests expect on Player.
		town.area = 101;
		town.transform.position = new Vector3(3, 0, 0);
		Location island = Child(go, "Island").AddComponent<Location>();
		island.type = eLoc.treasureIsland;
		island.area = 1;
		island.transform.position = new Vector3(2, 0, 0);
		Map.locations = new[] { town };
		Map.treasureIslands = new[] { island };
	}

	// The roll of a hundred after the given other rolls falls under the chance.
	static void Luck(int chance, int after = 0)
	{
		int seed = 0;
		// Tries seeds 1, 2, 3 and so on. For each it draws after + 1 rolls from 0 to 99 and stops
		// when the last roll is under chance. Example: Luck(25, 1) wants the second roll under 25.
		do UnityEngine.Random.seed = ++seed; while (Enumerable.Range(0, after + 1).Select(i => UnityEngine.Random.Range(0, 100)).Last() >= chance);
		// The seed is set again so the game's next rolls replay from the start of the found
		// sequence.
		UnityEngine.Random.seed = seed;
	}

	[Fact]
	public void ARescuedSailorBringsATreasureMapAndIsRescuedOnce()
	{
		Ship ship = PutToSea();
		Make<IngameUI>();
		Mission_UI ui = MakeMissionUI();
		MapOfTowns();
		ship.manifest.crew = 10;
		Afloat("FloatingSailor", new Vector3(0, 0, 50));
		// After one second the sailor is not yet picked up; the rolls seeded next decide the find.
		Engine.Wait(1);
		Luck(25, 1);
		Engine.Wait(5);
		int gold = Player.GetGold() - Player.startGold;
		Assert.Equal(Trl.GetFormat("tSurvivorFound_WidthTreasureMap", gold), Message(ui));
		Assert.Equal(new[] { 1, 101 }, new[] { Player.currTreasureIslandId, Player.currTreasureIslandTownId });
		Engine.Wait(6);
		// Six more seconds add one hand, 10 + 1, and no more gold, so the sailor is rescued once.
		Assert.Equal(11, ship.manifest.GetCrew());
		Assert.Equal(Player.startGold + gold, Player.GetGold());

		// A crate found with a full hold is told, and lost.
		CargoHold hold = ship.manifest.hold;
		hold.Add(eCargo.wood, hold.GetFreeSpaceFor(eCargo.wood));
		int[] count = hold.count.ToArray();
		Afloat("FloatingCrate", new Vector3(0, 0, 50));
		Engine.Wait(6);
		Assert.EndsWith("\n\n" + Trl.Get("tButWeHaveNoSpace"), Message(ui));
		// The hold counts are unchanged, yet the crate is gone from the sea.
		Assert.Equal(count, hold.count);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<FloatingCrate>());
		NoErrors();
	}

	[Fact]
	public void BoardingTheSlaveShipFreesHerCaptivesAndTakesHer()
	{
		Ship ship = PutToSea();
		Mission_UI mui = MakeMissionUI();
		// With 8 hands she could not man a prize without the freed captives.
		ship.manifest.crew = 8;
		Manifest m = new Manifest();
		m.Init(eManifest.ship, ShipData.GetSlaveShip());
		m.SpawnShip(new Vector3(25, 0, 0), 0);
		m.ship.SetParty(eParty.spain);
		m.ship.SetSlaveShip(true);
		m.crew = 1;
		Ship_UI_Abordage ui = MakeBoardingWindow();
		Engine.Wait(6);
		Assert.True(Ship_UI_Abordage.buttonVisible);
		ui.SendMessage("Abordage");
		Assert.Equal(Trl.Get("tAbordageSlaveShip"), Message(mui));
		Assert.False(ui.abordageScreen.activeSelf);
		// We are back to 20 hands, and the slave ship carries her full ShipData crew.
		Assert.Equal(new[] { 20, ShipData.GetCrew(m) }, new[] { ship.manifest.GetCrew(), m.GetCrew() });
		Assert.False(m.ship.IsSlaveShip());
		Assert.Contains(m.ship, ShipControl.GetShips());
		NoErrors();
		Player.Load();
		// After reload the freed ship is still in the fleet.
		Assert.Equal(2, Player.GetShipsManifestsInArea(0).Length);
	}
}
