using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The sea map, trips, missions, towns, the open world, tasks, treasure map and overview.
public class WorldTests : GameTest
{
	Map map;
	Mission_UI ui;
	GameObject mapButton, tasksWindow;

	public WorldTests()
	{
		ResetStatics(typeof(ShipControl));
		ResetStatics(typeof(TaskManager));
		ResetStatics(typeof(Map));
		ResetStatics(typeof(GameDate));
		Engine.LevelLoaded += BuildSea;
	}

	public override void Dispose()
	{
		Engine.LevelLoaded -= BuildSea;
		base.Dispose();
	}

	static GameObject Child(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	// A window as the scene holds it: a part for each GameObject or TextMesh field, empty arrays,
	// then those set here; then it opens.
	static T Open<T>(Action<T> set = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields().Where(f => !f.IsStatic))
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, Child(f.Name, go));
			else if (f.FieldType == typeof(TextMesh))
				f.SetValue(c, Child(f.Name, go, typeof(TextMesh), typeof(MUI_setup_LineBreak)).GetComponent<TextMesh>());
			else if (f.FieldType.IsArray)
				f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		set?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	static Location Loc(GameObject part, int area, eLoc type, eParty party, float x, float y, string name)
	{
		GameObject go = Child(name, part, typeof(MeshRenderer), typeof(BoxCollider));
		go.tag = "Location";
		go.transform.position = new Vector3(x, y, 0);
		Location l = go.AddComponent<Location>();
		l.area = area; l.type = type; l.party = party; l.lName = name;
		return l;
	}

	// The sea scene: the HUD and its windows, the tasks, the map with its locations (one unit of the
	// map is 50.6 miles) open as the level starts, the player's helm.
	void BuildSea(string level)
	{
		if (level != "sea")
			return;
		Make<CameraMovement>("Camera");
		Make<Party>().flag = Enumerable.Range(0, 51).Select(i => new Material()).ToArray();
		Make<IngameUI>();
		Make<HideOnMission>("ShopButton");
		Make<SideQuestsManager>().questIngameIcons = new GameObject[0];
		Open<TaskManager>(t => t.windowToOpen = new[] { tasksWindow = Child("Window", t.gameObject) });
		tasksWindow.SetActive(false);
		mapButton = new GameObject("MapButton");
		Make<ShipControl>().showMapButton = mapButton;
		map = Open<Map>(m =>
		{
			m.textLocation.AddComponent<TextMesh>();
			m.cargoIcon.AddComponent<MeshRenderer>();
			m.myShipIcon = new GameObject("MyShip").transform;
			m.scroll = Child("Scroll", m.gameObject, typeof(MUI_Scroll)).GetComponent<MUI_Scroll>();
			m.particlePrefab = new[] { Child("Marker", m.gameObject), Child("SiegeMarker", m.gameObject), Child("JobMarker", m.gameObject) };
			m.locationName.AddComponent<TextMesh>();
			m.locationDescr.AddComponent<TextMesh>().gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 1000;
			m.shipsListMain.SetActive(false);
			m.closeButton.AddComponent<MUI_click_ShowHideObjects>().hide = new[] { m.gameObject };
			mapButton.AddComponent<MUI_click_ShowHideObjects>().show = new[] { m.gameObject };
			GameObject part = Child("Caribbean", m.scroll.gameObject);
			m.mapPart = new[] { part };
			Loc(part, 0, eLoc.@base, eParty.player, 0, 0, "Home");
			Loc(part, 1, eLoc.@base, eParty.pirate2, 0, 2, "Stronghold");
			Loc(part, 101, eLoc.town, eParty.british, 1, 0, "Kingston");
			Loc(part, 102, eLoc.town, eParty.spain, 2, 0, "Havana");
			Loc(part, 103, eLoc.town, eParty.french, 0, -1, "Tortuga");
			Loc(part, 120, eLoc.town, eParty.denmark, -1, 0, "Charlotte").premium = true;
			Loc(part, 150, eLoc.town, eParty.smugglers, 3, 0, "Cove").hiddenTown = true;
			Loc(part, 139, eLoc.town, eParty.spain, 4, -2, "Cartagena");
			Loc(part, 190, eLoc.town, eParty.netherland, -2, 1, "Curacao");
			for (int i = 0; i < 4; i++)
				Loc(part, 201 + i, eLoc.mission, eParty.none, 0.5f + i * 0.5f, 1, "Mission");
			Loc(part, 0, eLoc.treasureIsland, eParty.none, 2, -1.5f, "Isle");
		});
		ui = Open<Mission_UI>(u =>
		{
			GameObject shop = Child("Shop", u.gameObject);
			shop.SetActive(false);
			u.iapShopScript = shop.AddComponent<GameIAPShop>();
			foreach (string b in "Close Yes No Close2 Yes2 No2 Yes3 No3".Split(' '))
				Child("Text", Child("Button" + b, u.MessageBoxWindow), typeof(TextMesh));
			Child("Text", u.MessageBoxWindow, typeof(TextMesh));
			Child("Text_LeftAligned", u.MessageBoxWindow, typeof(TextMesh));
			Child("Bkg", u.MessageBoxWindow, typeof(MUI_setup_Bkg));
			u.MessageBoxWindow.SetActive(false);
		});
	}

	// A new game whose sea level has loaded and started.
	void StartAtSea(int task = 25)
	{
		Player.NewGame();
		Player.task = task;
		Application.LoadLevel("sea");
		Engine.RunFrame();
	}

	// The map's close button, then the map button: the map opens anew.
	void ReopenMap()
	{
		map.closeButton.SendMessage("Click");
		mapButton.SendMessage("Click");
		Engine.RunFrame();
	}

	// A location's button on the map, then the map's button: the fleet sails, the level loads and
	// the map is closed for the battle.
	void Sail(int area, string button = "SetSail")
	{
		Map.GetLocation(area).SendMessage("Click");
		map.SendMessage(button);
		Engine.Wait(1.2f);
		map.closeButton.SendMessage("Click");
	}

	// Cannon fire sinks the player's enemies (or fleet); the battle's checks then end it.
	static void Sink(bool enemies)
	{
		Engine.Wait(1.5f);
		foreach (Ship s in Object.FindObjectsOfType<Ship>())
			if (enemies ? ShipsManager.IsEnemy(eParty.player, s.party) : s.party == eParty.player)
				s.HitHull(10000, enemies ? eParty.player : eParty.pirate1);
		Engine.Wait(13);
	}

	static string Label(Location l) { return l.GetComponentInChildren<TextMesh>().text; }

	string Description() { return map.locationDescr.GetComponent<TextMesh>().text; }

	static Ship[] Enemies() { return Object.FindObjectsOfType<Ship>().Where(s => s.party != eParty.player).ToArray(); }

	[Fact]
	public void TheMapShowsTheLocationsAndAClickDescribesOne()
	{
		StartAtSea();
		Assert.Equal("19 III 1768\n8:00", map.text.text);
		Player.AddShip((int)eShipType.brig).area = 101;
		ReopenMap();

		Assert.Equal("Havana\n**", Label(Map.GetLocation(102)));
		Assert.Equal("Kingston\n***\n" + Trl.Get("tShips") + ": 1", Label(Map.GetLocation(101)));
		Assert.False(Map.GetLocation(150).IsVisible());

		Map.GetLocation(102).SendMessage("Click");
		Assert.Equal("Havana", map.locationName.GetComponent<TextMesh>().text);
		Assert.Equal("Spanish port, Town\n\nPays well for:  " + Cargo.GetName(Map.GetLocation(102).GetExpensiveCargo())
			+ "\n\nReputation: Neutral:  2 coins\n\nDistance:  101 miles\nTravel time:  10 hours\nExperience: +3", Description());
		Assert.True(map.buttonStart.activeSelf);
		Assert.False(map.buttonSwitchToTown.activeSelf);

		// In a port where ships of the player lie, the player may take over there at once.
		Map.GetLocation(101).SendMessage("Click");
		Assert.True(map.buttonSwitchToTown.activeSelf);
		map.SendMessage("SwitchToTown");
		Engine.Wait(1.2f);
		Assert.Equal(101, Player.area);
		Assert.Equal(8, Player.hour);
		Assert.Equal((int)eShipType.brig, ShipControl.GetShips().Single().manifest.typeID);

		// On the multiplayer map a town shows its nation's icon, the last nation's too.
		GameObject town = new GameObject("TownMulti", typeof(MeshRenderer), typeof(BoxCollider));
		town.SetActive(false);
		Location_MULTI multi = town.AddComponent<Location_MULTI>();
		multi.type = eLoc.town;
		multi.party = eParty.netherland;
		Location_MULTI.icon = null;
		town.SetActive(true);
		Assert.Equal("UI_mapicon_town_dutch", town.renderer.sharedMaterial.name);
	}

	[Fact]
	public void NeighbouringMapPartsLineUpTheirTextures()
	{
		// A part spans twice its scale: the second begins where the first ends, each texture's
		// offset moving on by the first's tiling.
		Material[] m = new Material[2];
		for (int i = 0; i < 2; i++)
		{
			MapMaterialPos part = Make<MapMaterialPos>();
			part.gameObject.AddComponent<MeshRenderer>().sharedMaterial = m[i] = new Material();
			part.transform.position = new Vector3(i * 2, 0, 0);
			part.UpdateMaterial();
		}
		foreach (string tex in new[] { "_MainTex", "_MainTex2" })
			Assert.Equal(m[0].GetTextureScale(tex).x, m[1].GetTextureOffset(tex).x - m[0].GetTextureOffset(tex).x, 4);
	}

	int Number(string after)
	{
		return int.Parse(Regex.Match(Description(), Regex.Escape(after) + @"\D*(\d+)").Groups[1].Value);
	}

	// Each mission on the map: sailed to as the map tells, its fleet comes with the level; sinking
	// the enemies wins it (a bounty for pirates), losing the fleet loses it.
	[Theory]
	[InlineData(eMission.fight, true)]
	[InlineData(eMission.intercept, true)]
	[InlineData(eMission.slaveShip, true)]
	[InlineData(eMission.meetPatrol, true)]
	[InlineData(eMission.meetPirates, true)]
	[InlineData(eMission.convoy, true)]
	[InlineData(eMission.taxShip, true)]
	[InlineData(eMission.helpMerchant, true)]
	[InlineData(eMission.killPirates, true)]
	[InlineData(eMission.captureShip, true)]
	[InlineData(eMission.fight, false)]
	[InlineData(eMission.cargo, false)]
	[InlineData(eMission.smuggler, false)]
	[InlineData(eMission.captureShip, false)]
	public void AMissionIsSailedToAndWonOrLost(eMission type, bool win)
	{
		StartAtSea();
		Player.GenerateMission(type);
		Mission mission = Player.missions.Single();
		ReopenMap();
		Map.GetLocation(mission.area).SendMessage("Click");
		int hours = Number("Travel time:"), exp = Number("Experience:");
		Sail(mission.area);
		Assert.Equal(mission.area, Player.area);
		Assert.Equal(8 + hours, Player.hour);
		Assert.Equal(exp, Player.GetExperience());
		// The fleet puts to sea at the area's start, whichever of the helm and the map starts first.
		Assert.Equal(0, Vector3.Distance(GameObject.FindWithTag("Start_Player").transform.position, ShipControl.GetShip().transform.position), 0);
		if (mission.ships != null)
			Assert.Equal(mission.ships, Enemies().Select(s => s.manifest.typeID).ToArray());
		Assert.All(Enemies(), s => Assert.NotEmpty(s.manifest.myName));

		Sink(win);
		Assert.Equal(win, ui.VictoryWindow.activeSelf);
		Assert.Equal(!win, ui.DefeatWindow.activeSelf);
		if (!win || type == eMission.captureShip)
			return;
		Assert.False(Player.HasMissionInArea(mission.area));
		int bounty = type == eMission.killPirates || type == eMission.helpMerchant ? mission.PiratesReward() : 0;
		Assert.Equal("Experience +" + (Player.GetExperience() - exp) + (bounty > 0 ? "\n" + bounty + " coins" : ""), ui.victoryText.text);
		Assert.Equal((Player.startGold + bounty).ToString(), PlayerPrefs.GetString(Player.saveKey).Split(';')[1]);
	}

	[Fact]
	public void AnAttackedTownIsFoughtForAndTaken()
	{
		StartAtSea();
		Map.GetLocation(102).SendMessage("Click");
		Assert.True(map.buttonNoAttackTown.activeSelf);
		Assert.False(map.buttonAttackTown.activeSelf);
		// A mortar takes the fort; a town of the player's own nation is never attacked.
		Player.GetShipsManifestsInArea(0)[0].upgrade.Add(24);
		Map.GetLocation(101).SendMessage("Click");
		Assert.False(map.buttonAttackTown.activeSelf || map.buttonNoAttackTown.activeSelf);
		Map.GetLocation(102).SendMessage("Click");
		Assert.True(map.buttonAttackTown.activeSelf);

		Sail(102, "AttackTown");
		Assert.True(Player.attackTown);
		// A battle, not a port call: the port's buttons go.
		Assert.False(GameObject.Find("ShopButton"));
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.NotNull(Object.FindObjectOfType<Mission_KillAll>());
		// Two to five ships by the town's area, of the town's nation.
		Assert.Equal(new[] { eParty.spain, eParty.spain, eParty.spain, eParty.spain }, Enemies().Select(s => s.party).ToArray());

		Sink(true);
		Assert.True(ui.VictoryWindow.activeSelf);
		Assert.True(Player.IsTownConquered(102));
		Assert.True(Player.IsInTown());
		mapButton.SendMessage("Click");
		Assert.Equal(eParty.player, Map.GetLocation(102).party);
		Map.GetLocation(102).SendMessage("Click");
		Assert.StartsWith("Your port, Town\n", Description());
		Assert.DoesNotContain("Reputation", Description());
		Assert.False(map.buttonAttackTown.activeSelf || map.buttonNoAttackTown.activeSelf);
	}

	// With a treasure map to Havana's island, the fleet sails into the open world; its locations window.
	Window_OpenWorldLocations OpenWorld()
	{
		StartAtSea();
		Player.FoundNextTreasureMap_FromQuestReward(102);
		map.SendMessage("StartOpenWorld");
		Engine.Wait(1.2f);
		map.closeButton.SendMessage("Click");
		return Open<Window_OpenWorldLocations>();
	}

	[Fact]
	public void TheOpenWorldIsBuiltAroundTheFleetAndItsPortsDockedAt()
	{
		Window_OpenWorldLocations dock = OpenWorld();
		// The home port's island, and the treasure island 2 east and 1.5 south of it on the map.
		Vector3 isle = GameObject.Find("OpenWorldTreasureIsland(Clone)").transform.position;
		Assert.Equal(-0.75f, isle.z / isle.x, 3);
		Assert.Equal(Vector3.zero, GameObject.Find("OpenWorldIsland(Clone)").transform.position);
		Ship ship = ShipControl.GetShip();
		Engine.Wait(150);
		Assert.NotEmpty(Enemies());

		// Sailed a map unit south, short of the world following, the fleet is off Tortuga.
		ship.transform.position = new Vector3(0, 0, -0.98f / OpenWorldGenerator.mapMulUI);
		Engine.Wait(6);
		Assert.True(dock.button.activeSelf);
		Assert.Equal("Tortuga", dock.text.text);

		// Sailed two map units east, the fleet is off Havana: the world follows and the port docks.
		ship.transform.position = new Vector3(2 / OpenWorldGenerator.mapMulUI, 0, 0);
		Engine.Wait(6);
		Assert.True(GameObject.Find("OpenWorldTown(Clone)").transform.position.magnitude < 10);
		Assert.Equal("Havana", dock.text.text);
		dock.SendMessage("SetSail");
		Engine.Wait(1.2f);
		Assert.False(Player.openWorld);
		Assert.Equal(102, Player.area);
	}

	[Fact]
	public void TheTreasureMapsIslandIsReachedInTheOpenWorldAndGivesItsTreasure()
	{
		Window_OpenWorldLocations dock = OpenWorld();
		// The world follows the fleet 500 units short of the island; then she sails there.
		Transform isle = GameObject.Find("OpenWorldTreasureIsland(Clone)").transform;
		Ship ship = ShipControl.GetShip();
		ship.transform.position = isle.position - new Vector3(500, 0, 0);
		Engine.RunFrame();
		ship.transform.position = isle.position;
		Engine.Wait(6);
		Assert.Equal(Trl.Get("tDockOnTreasureIsland"), dock.text.text);
		dock.SendMessage("SetSail");
		Engine.Wait(1.2f);
		Assert.Equal("TreasureIsland", Application.loadedLevelName);
		Make<TreasureIsland>();
		Engine.RunFrame();
		Assert.Equal(Player.startGold + 250, Player.GetGold());
		Assert.False(Player.HaveTreasureMap());
	}

	[Fact]
	public void ForeignPortsTakeTheirFeeAndTurnAwaySmugglers()
	{
		StartAtSea();
		Location havana = Map.GetLocation(102);
		Player.AddReputation(Reputation.hero, eParty.spain);
		havana.SendMessage("Click");
		Assert.DoesNotContain("coin", Description());
		Player.AddReputation(-Reputation.hero + Reputation.smuggler, eParty.spain);
		havana.SendMessage("Click");
		Assert.False(map.buttonStart.activeSelf);
		Assert.DoesNotContain("coin", Description());
		// Between smuggler and friend each ship sailing pays twice its tier.
		Player.AddReputation(1, eParty.spain);
		havana.SendMessage("Click");
		Assert.True(map.buttonStart.activeSelf);
		Assert.Contains("Reputation: Neutral:  2 coins", Description());
		// Each ship sailing pays; the slowest sets the pace.
		Player.AddShip((int)eShipType.ketch).activeShip = true;
		havana.SendMessage("Click");
		Assert.Contains("Reputation: Neutral:  4 coins", Description());
		Assert.Contains("Travel time:  12 hours", Description());

		map.SendMessage("SetSail");
		Engine.Wait(1.2f);
		Assert.True(Player.IsInTown() && GameObject.Find("ShopButton"));
		Assert.Equal(Player.startGold - 4, Player.GetGold());
		// A port offers the captain up to three missions on the map.
		Assert.Equal(3, Player.missions.Count);
	}

	[Fact]
	public void MissionsAreSavedAndLoadedBack()
	{
		StartAtSea();
		Player.GenerateMission(eMission.convoy);
		Player.GenerateMission(eMission.smuggler);
		Player.GenerateMission(eMission.killPirates);
		string[] missions = Player.missions.Select(m => m.GetSaveString() + "\n" + m.GetDescription()).ToArray();
		string save = PlayerPrefs.GetString(Player.saveKey);
		Player.ClearSavegame(false);

		PlayerPrefs.SetString(Player.saveKey, save);
		Player.Load();
		Assert.Null(Player.tmpMission);
		Assert.Equal(missions, Player.missions.Select(m => m.GetSaveString() + "\n" + m.GetDescription()).ToArray());
		Mission smuggler = Player.missions.Single(m => m.type == eMission.smuggler);
		Assert.Empty(smuggler.ships);
		ReopenMap();
		Assert.All(Player.missions, m => Assert.True(Map.GetLocation(m.area).IsVisible()));
		Assert.Equal("UI_mapicon_mission_smuggler", Map.GetLocation(smuggler.area).renderer.sharedMaterial.name);
	}

	[Fact]
	public void TheNextStrongholdAndABesiegedBaseAreFoughtFor()
	{
		StartAtSea();
		Map.GetLocation(1).SendMessage("Click");
		Assert.Contains(Trl.Get("tMissionBase_1"), Description());
		Sail(1);
		Assert.True(Player.attackingEnemyBase);
		Assert.False(GameObject.Find("ShopButton"));
		Assert.Equal(new[] { 451, 252, 253 }, Enemies().Select(s => s.manifest.typeID).ToArray());
		// The tenth stronghold's fleet is whole too.
		Mission tenth = new Mission();
		tenth.Generate(10, eMission.fightForBase);
		Assert.Equal(new[] { 1151, 1151, 1051, 1051 }, tenth.ships);
		// Taken, it is the player's base, with a warehouse.
		Sink(true);
		Assert.True(ui.VictoryWindow.activeSelf);
		Assert.Equal(1, Player.maxBaseArea);
		Assert.True(Player.IsInBase());
		Assert.NotNull(Player.GetWarehouseManifestInThisBase());

		// An enemy fleet lies before the home base: two to five ships by the day.
		Player.special.SetBaseUnderSiege(0);
		mapButton.SendMessage("Click");
		Engine.RunFrame();
		Assert.Equal("Home\n" + Trl.Get("tSiege"), Label(Map.GetLocation(0)));
		Map.GetLocation(0).SendMessage("Click");
		Assert.Contains(Trl.Get("tYourBaseUnderSiege"), Description());
		map.SendMessage("SetSail");
		Engine.Wait(1.2f);
		Assert.Equal(eMission.siege, Player.GetMissionMission(0).type);
		Assert.Equal(2 + Player.day % 4, Enemies().Length);
	}

	[Fact]
	public void ATownChosenAsAQuestRewardBecomesABase()
	{
		StartAtSea();
		map.closeButton.SendMessage("Click");
		HNGquest.Project project = new HNGquest.Project();
		project.Load("Quests/Quests");
		Object.FindObjectOfType<SideQuestsManager>().AddQuestRewards(project.FindItemByUID(62));
		// The map opens by itself to choose among the premium towns.
		Engine.RunFrame();
		Assert.True(map.gameObject.activeSelf);
		Location charlotte = Map.GetLocation(120);
		Assert.True(charlotte.IsVisible());
		Assert.False(Map.GetLocation(102).IsVisible() || Map.GetLocation(0).IsVisible());
		charlotte.SendMessage("Click");
		Assert.Equal("Danish port, Town\n", Description());
		Assert.True(map.buttonSelectTownAsNewBase.activeSelf);
		Assert.False(map.buttonStart.activeSelf);

		map.SendMessage("SelectTownAsNewBase");
		Assert.False(map.gameObject.activeSelf);
		Assert.True(Player.IsExtraBaseReward(120));
		Engine.RunFrame();
		Assert.False(map.gameObject.activeSelf);

		mapButton.SendMessage("Click");
		Assert.Equal(eLoc.@base, charlotte.type);
		charlotte.SendMessage("Click");
		Assert.Contains(Trl.Get("tMissionBase_ExtraReward") + "\nA safe harbour", Description());
	}

	[Fact]
	public void TutorialTasksMoveOnAsTheirConditionsAreMet()
	{
		StartAtSea(1);
		MeshRenderer marker = Make<MeshRenderer>("NewTask");
		marker.gameObject.AddComponent<New_Task>();
		Assert.True(marker.enabled);
		Engine.Wait(2.6f);
		Assert.Equal(2, Player.task);
		Assert.True(tasksWindow.activeSelf);
		// The task is seen and saved.
		Assert.False(marker.enabled);
		Assert.Equal("2", PlayerPrefs.GetString(Player.saveKey).Split(';')[5]);
		tasksWindow.SetActive(false);
		// Home from the enemy base, the task jumps to moving cargo.
		Player.task = 11;
		Engine.Wait(1);
		Assert.Equal("14", PlayerPrefs.GetString(Player.saveKey).Split(';')[5]);

		// The task to look at the towns on the map: a click on a town solves it.
		Player.task = 16;
		Map.GetLocation(103).SendMessage("Click");
		Engine.Wait(1);
		Assert.Equal(17, Player.task);
		Assert.True(tasksWindow.activeSelf);
		Assert.Equal(eMission.intercept, Player.missions.Single().type);
		// Then to gather 300 gold.
		Player.AddGold(200);
		Engine.Wait(6);
		Assert.Equal(18, Player.task);
	}

	[Fact]
	public void TheTreasureMapTellsTheWayFromItsTown()
	{
		StartAtSea();
		Window_TreasureMap window = Open<Window_TreasureMap>();
		GameObject go = window.gameObject;
		Assert.Equal("You have no treasure map.", window.mapText.text);
		Assert.False(window.buttonShowOnMap.activeSelf);

		Player.FoundNextTreasureMap_FromQuestReward(102);
		go.SetActive(false);
		go.SetActive(true);
		Assert.Equal("The treasure lies 76 miles south of Havana.", window.mapText.text);
		Assert.True(window.buttonShowOnMap.activeSelf);
		ReopenMap();
		Assert.Equal(Trl.Get("tLocNameTreasureIsland"), Label(Map.treasureIslands[0]));
		// Only a sure find replaces the map the player has.
		for (int i = 0; i < 20; i++)
			Assert.False(Player.FoundNextTreasureMap_FromWreck());
	}

	[Fact]
	public void TheOverviewListsTheBasesTheirFleetAndIncome()
	{
		StartAtSea();
		Player.AddBuilding(BData.Construct(eBuilding.Farm));
		Player.AddBuilding(BData.Construct(eBuilding.Tavern));
		Player.AddExtraBaseReward(120);
		Player.AddShip((int)eShipType.brig).area = 120;
		Player.AddShip((int)eShipType.brig).area = 101;
		Window_Overview overview = Open<Window_Overview>(w => w.prod = Enumerable.Range(0, 6).Select(i => Child("Prod", w.gameObject, typeof(TextMesh)).GetComponent<TextMesh>()).ToArray());
		Assert.StartsWith("Base\n\n\n* Home\nCharlotte\nShips in towns\n", overview.text.text);
		Assert.EndsWith("Crew wages per week: " + Player.GetCrewPayment() + "\nHidden ports found: 0 / 1", overview.text.text);
		Assert.Equal("Ships\n\n\n1\n1\n1\n\n3\n", overview.text3.text);
		Assert.Equal("Buildings\n\n\n3\n0\n\n\n3\n", overview.text4.text);
		int cotton = BData.ProdAmountOfType(Player.GetBuildingsInThisBase().First(b => b.typeID == (int)eBuilding.Farm), (int)eCargo.cotton);
		Assert.Equal(cotton + "\n0\n\n\n" + cotton + "\n", overview.prod[2].text);
	}
}
