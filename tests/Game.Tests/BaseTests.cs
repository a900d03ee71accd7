/*
 * Game-level tests that drive the base windows the way the scene would. Each test builds a new
 * game with Port, adds a two-place sea map with Sea where it needs one, and opens a window with
 * Open. It then sends the window the messages its buttons send and checks the texts shown, the
 * gold, the cargo counts, the saved prefs and the tutorial task. Trips go through Sail, which sets
 * the next location and starts the journey, so day counts and weekly income come out of real
 * voyages.
 */
using System;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// Building in a base, the warehouse, map parts, independent missions, the daily reward.
public class BaseTests : GameTest
{
	public BaseTests()
	{
		// Sea writes Map's static instance and locations, and Port makes a ShipControl and a
		// TaskManager. These types go through ResetStatics before each test, and Map again in
		// Dispose after it.
		ResetStatics(typeof(TaskManager));
		ResetStatics(typeof(ShipControl));
		ResetStatics(typeof(Map));
	}

	public override void Dispose()
	{
		base.Dispose();
		ResetStatics(typeof(Map));
	}

	// A window as the scene holds it, with a text for each TextMesh field, opened.
	static T Open<T>(Action<T> set = null) where T : Component
	{
		// The object stays inactive until every TextMesh field and the caller's set have been
		// filled, so anything the component does on activation already finds them. Each field gets
		// its own new object named after the field.
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType == typeof(TextMesh)))
			f.SetValue(c, new GameObject(f.Name).AddComponent<TextMesh>());
		set?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	// A new game in the home base, these ships joining the fleet: the fleet afloat, the HUD up,
	// the tutorial's tasks watching.
	static void Port(params eShipType[] ships)
	{
		Player.NewGame();
		foreach (eShipType t in ships)
			Player.AddShip((int)t);
		// Party gets an array of fresh, empty materials for its flag, and the task manager gets
		// one shared empty array for windowToOpen and objectToHide. One frame is run once all of
		// them exist.
		Make<Party>().flag = Enumerable.Range(0, 51).Select(i => new Material()).ToArray();
		Make<ShipControl>();
		Make<IngameUI>();
		TaskManager tasks = Make<TaskManager>();
		tasks.windowToOpen = tasks.objectToHide = new GameObject[0];
		Engine.RunFrame();
	}

	// The sea map (a unit is 50.6 miles) with the home base and a port of the player's 40 units
	// away, more than a week's sail.
	static Location Sea()
	{
		GameObject go = new GameObject("Map");
		go.SetActive(false);
		Map.instance = go.AddComponent<Map>();
		Map.instance.scroll = go.AddComponent<MUI_Scroll>();
		Map.instance.descriptionWindow = new GameObject("Description");
		Map.instance.hideDescriptionItems = new GameObject[0];
		// Index 0 is the home base, area 0 at x 0, and index 1 is a town in area 101 at x 40.
		Map.locations = new[] { Place(0, eLoc.@base, 0), Place(101, eLoc.town, 40) };
		return Map.locations[1];
	}

	static Location Place(int area, eLoc type, float x)
	{
		GameObject go = new GameObject("Place" + area);
		go.SetActive(false);
		go.transform.position = new Vector3(x, 0, 0);
		Location l = go.AddComponent<Location>();
		l.area = area;
		l.type = type;
		l.party = eParty.player;
		return l;
	}

	static void Sail(Location to)
	{
		Player.SetNextLocation(to);
		Player.StartTrip();
	}

	[Fact]
	public void AFarmIsBuiltForItsPriceAndUpgradedAndItsGoodsComeInAfterATrip()
	{
		Port();
		Location town = Sea();
		Window_Buildings w = Open<Window_Buildings>();
		// The player starts with 100 gold, as the info text shows, so the 150-gold farm is refused
		// and nothing is built.
		Assert.Contains("Farm  -  150 gold\n", w.listText.text);
		w.SendMessage("OnBuild", (int)eBuilding.Farm);
		Assert.Equal("Gold: 100  Rubies: 0\nYou have not enough gold.", w.infoText.text);
		Assert.Null(w.GetBuilding(eBuilding.Farm));

		Player.AddGold(900);
		w.SendMessage("OnBuild", (int)eBuilding.Farm);
		w.SendMessage("OnUpgrade", (int)eBuilding.Farm);
		// 100 + 900 = 1000; less 150 for the farm and 100 for the upgrade to level 2, that leaves
		// 750.
		Assert.Equal(1000 - 150 - 100, Player.GetGold());
		Assert.Contains("Farm  Level 2  180 gold\n", w.listText.text);
		// Loads the save first, so the level checked is the one read back from it.
		Player.Load();
		Assert.Equal(2, Player.GetBuildingsInThisBase().Single(b => b.typeID == (int)eBuilding.Farm).b_level);

		// Two weeks there and back: a level 2 farm grows 3 cotton a week.
		Sail(town);
		Sail(Map.GetLocation(0));
		Assert.Equal(16, Player.day);
		Assert.Equal(6, Player.GetWarehouseManifestInThisBase().hold.GetCount(eCargo.cotton));
	}

	[Fact]
	public void WoodGoesFromTheSloopToTheWarehouseAndBackAndTheTaskMovesOn()
	{
		Port();
		Player.task = 14;
		CargoHold sloop = ShipControl.GetShip().manifest.hold;
		CargoHold warehouse = Player.GetWarehouseManifestInThisBase().hold;
		sloop.Add(eCargo.wood, 10);
		// The helper needs a MeshRenderer as its icon, and it must be set before the helper is
		// activated.
		CargoHelper helper = Open<CargoHelper>(h => h.icon = h.gameObject.AddComponent<MeshRenderer>());
		Window_Warehouse w = Open<Window_Warehouse>(x => x.helper = helper);
		w.SendMessage("ToWarehouse", (object)(int)eCargo.wood);
		// Nothing moves until the helper's OK; after it the sloop holds 0 wood and the warehouse
		// holds 10.
		Assert.Equal("Wood: 10 (10)", helper.text.text);
		helper.SendMessage("OK");
		Assert.Equal(new[] { 0, 10 }, new[] { sloop.GetCount(eCargo.wood), warehouse.GetCount(eCargo.wood) });
		Assert.StartsWith("10\n", w.warehouseText.text);

		w.SendMessage("ToShip", (object)(int)eCargo.wood);
		helper.SendMessage("OK");
		Assert.Equal(new[] { 10, 0 }, new[] { sloop.GetCount(eCargo.wood), warehouse.GetCount(eCargo.wood) });
		// After the wood comes back, the test waits 2.5 seconds of game time and expects the
		// tutorial task at 16, two steps on from 14.
		Engine.Wait(2.5f);
		Assert.Equal(16, Player.task);
	}

	[Fact]
	public void TheNextMapPartIsBoughtForItsPriceAndTheTaskMovesOn()
	{
		Port();
		Sea();
		Player.task = 18;
		Window_MapParts w = Open<Window_MapParts>();
		w.SendMessage("OnBuyMapPart");
		// 100 gold is short of the 300 price, so maxMap stays at 0.
		Assert.Equal("The next part of the sea map: 300 gold.\nGold: 100\nYou have not enough gold.", w.infoText.text);
		Assert.Equal(0, Player.maxMap);

		Player.AddGold(200);
		// Adding 200 makes exactly 300, so the part is bought, gold drops to 0 and the next part
		// is priced at 1000.
		w.SendMessage("OnBuyMapPart");
		Assert.Equal("The next part of the sea map: 1000 gold.\nGold: 0", w.infoText.text);
		// Expects the third ';'-separated field of the saved game to read 1, so the purchase is
		// checked in what was written to PlayerPrefs.
		Assert.Equal("1", PlayerPrefs.GetString(Player.saveKey).Split(';')[2]);
		Engine.Wait(2.5f);
		Assert.Equal(19, Player.task);
	}

	[Fact]
	public void ABrigSentOnASafeTradeEarnsEachWeekAndIsCalledBack()
	{
		Port(eShipType.brig);
		Location town = Sea();
		Manifest brig = Player.GetShipsManifestsInArea(0)[1];
		ShipControl.SelectShip(brig.ship);
		Window_IndependentMission w = Open<Window_IndependentMission>();
		Assert.Contains("\nSafe trade voyage: 28 to 56 gold a week.\n", w.infoText.text);
		w.SendMessage("OnSendShip", (object)(int)eIndependentMissionType.safeTrade);
		Engine.RunFrame();
		// Once sent, the brig's area becomes the independent-mission area, and only the sloop is
		// left under ShipControl.
		Assert.Equal(Player.areaShipOnIndependentMission, brig.area);
		Assert.Equal((int)eShipType.sloop, ShipControl.GetShips().Single().manifest.typeID);

		Sail(town);
		// One trip to the town must earn between 28 and 56 gold over the starting gold, the weekly
		// range the window quoted.
		Assert.InRange(Player.GetGold() - Player.startGold, 28, 56);
		// Called back from the map in this port, she comes in at the end of her second week.
		Map.instance.ShowShipOnIndependentMissionDescription(brig);
		Map.instance.ReturnShipFromIndependentMission();
		Sail(Map.GetLocation(0));
		Assert.Equal(101, brig.area);
		Assert.Empty(Player.independentMissionShips);
	}

	[Fact]
	public void ADailyRewardClaimedTheNextDayReachesThePlayerOnce()
	{
		Player.NewGame();
		ResetStatics(typeof(DailyReward));
		// Both stored dates lie two days in the past.
		ObscuredPrefs.SetString("DailyReward_FirstTime", DateTime.Now.AddDays(-2).ToString("s"));
		ObscuredPrefs.SetString("DailyReward_Prev", DateTime.Now.AddDays(-2).ToString("s"));
		// The config gives 500 gold, 1 skill point and 3 repair kits, which the reward text then
		// lists; 100 starting gold + 500 makes the 600 checked below.
		SetConfig("DailyReward", "500 1 3");
		MainMenuButton().SendMessage("OnClickDailyReward");
		Assert.Equal("DailyReward", Application.loadedLevelName);
		Window_DailyReward w = Open<Window_DailyReward>();
		Engine.RunFrame();
		Assert.Equal("Your daily reward:\n500 gold\n1 skill points\n3 repair kits", w.rewardText.text);
		w.SendMessage("OnTakeReward");
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.Equal(new[] { 600, 1, 3 }, new[] { Player.GetGold(), Player.GetSkillPoints(), Player.special.GetRepairKitCount() });
		Assert.False(PlayerPrefs.HasKey("DR1"));

		// A second click right after the claim leaves the scene on mainmenu and the gold at 600,
		// so the reward is paid once.
		MainMenuButton().SendMessage("OnClickDailyReward");
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.Equal(600, Player.GetGold());
	}

	static DailyReward MainMenuButton()
	{
		// Opens a fresh DailyReward button and runs one frame before it is clicked.
		DailyReward button = Open<DailyReward>();
		Engine.RunFrame();
		return button;
	}
}
