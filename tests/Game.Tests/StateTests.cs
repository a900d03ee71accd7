/*
 * Tests the player's save and load, levels, the gold display, building costs and weekly
 * production. It also covers the daily reward timer, premium flags, and the anti-cheat prefs and
 * detectors, each test starting from a new game or cleared prefs.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class StateTests : GameTest
{
	[Fact]
	public void NewGameIsSavedAndLoadedBack()
	{
		Player.NewGame();
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.Single(Player.GetShipsManifestsInArea(0));
		Assert.NotNull(Player.GetWarehouseManifestInThisBase());

		Player.AddGold(25);
		Player.day = 12;
		Player.AddShip((int)eShipType.brig).myName = "Swift";
		Player.AddBuilding(BData.Construct(eBuilding.Tavern));
		Player.AddExtraBaseReward(120);
		// The save is read from the prefs with no Save call, so the changes above must already be
		// written there; after the clear, that string is the only thing left to load from.
		string[] save = PlayerPrefs.GetString(Player.saveKey).Split(';');
		Player.ClearSavegame(false);
		PlayerPrefs.SetString(Player.saveKey, string.Join(";", save));
		Player.Load();

		Assert.Equal(Player.startGold + 25, Player.GetGold());
		Assert.Equal(12, Player.day);
		Assert.Contains(Player.GetShipsManifestsInArea(0), m => m.myName == "Swift" && m.typeID == (int)eShipType.brig);
		// Two buildings: the warehouse a new game has and the tavern.
		Assert.Equal(2, Player.GetBuildingsInThisBase().Length);
		Assert.True(Player.IsExtraBaseReward(120));
		Assert.All(Player.GetBuildingsInThisBase(), b => Assert.Equal(0, b.GetCrew()));
		// Day 12 is 1 IV 1768 (day 0 is 19 III).
		Assert.Equal(new[] { 1, 4, 1768 }, new[] { GameDate.day, GameDate.month, GameDate.year });
		// The fields the cloud save's preview reads.
		Assert.Equal("125", save[1]);
		// Gold is 25 over a start of 100; field 3 holds the day, field 6 the bases, and the
		// extra-bases tag is followed by its count.
		Assert.Equal("12", save[3]);
		Assert.Equal("0", save[6]);
		Assert.Equal("1", save[Array.IndexOf(save, Player.extraBasesTag) + 1]);
	}

	[Fact]
	public void AnUnreadableSaveStartsANewGame()
	{
		// Three fields with the last not a number: the load falls back to a new game.
		PlayerPrefs.SetString(Player.saveKey, "1;2;x");
		Player.Load();
		Assert.Equal(Player.startGold, Player.GetGold());
	}

	[Fact]
	public void LevelsGiveSkillPoints()
	{
		Player.NewGame();
		// 75 past level 3's threshold gives level 3, 2 skill points and a quarter of the way to
		// the next level.
		Player.AddExperience(Player.ExpPerLevel(3) + 75);
		Assert.Equal(3, Player.GetLevel());
		Assert.Equal(2, Player.GetSkillPoints());
		Assert.Equal(0.25f, Player.ExpProgress(), 3);
	}

	[Fact]
	public void GoldShowsThePlayersGold()
	{
		Player.NewGame();
		GameObject label = new GameObject("Gold");
		label.SetActive(false);
		TextMesh text = label.AddComponent<TextMesh>();
		// Added while inactive, so the label sets up on activation; after a frame it shows the
		// gold, and it follows a change by the next frame.
		label.AddComponent<Gold>();
		label.SetActive(true);
		Engine.RunFrame();
		Assert.Equal(Player.startGold.ToString(), text.text);

		Player.AddGold(40);
		Engine.RunFrame();
		Assert.Equal((Player.startGold + 40).ToString(), text.text);
	}

	[Fact]
	public void BuildingsAreBuiltUpgradedAndDemolished()
	{
		Player.NewGame();
		Assert.Equal(150, BData.BCost(eBuilding.Farm));
		Player.area = 2;
		// Area 2 raises the farm from 150 to 225.
		Assert.Equal(225, BData.BCost(eBuilding.Farm));
		Assert.Equal(390, BData.UCost(eBuilding.Shipyard, 3));
		Player.upgrade.Add(14);
		// With area 2 still set, upgrade 14 brings the farm from 225 to 112 and the lighthouse to
		// 1.
		Assert.Equal(112, BData.BCost(eBuilding.Farm));
		Assert.Equal(1, BData.BCost(eBuilding.Lighthouse));
		Player.area = 0;

		Manifest mill = BData.Construct(eBuilding.Lumbermill);
		Player.AddBuilding(mill);
		// Two upgrades take the lumber mill to its top level.
		Assert.True(BData.CanUpgrade(eBuilding.Lumbermill, mill.b_level));
		BData.Upgrade(mill);
		BData.Upgrade(mill);
		Assert.False(BData.CanUpgrade(eBuilding.Lumbermill, mill.b_level));
		BData.Upgrade(Player.GetWarehouseManifestInThisBase());
		// The upgraded warehouse holds 6000.
		Assert.Equal(6000, Player.GetWarehouseManifestInThisBase().hold.GetSize());

		BData.Demolish(mill);
		Assert.DoesNotContain(mill, Player.GetBuildingsInThisBase());
	}

	[Fact]
	public void AWeeksProductionGoesToTheWarehouseOrGold()
	{
		Player.NewGame();
		Manifest mill = BData.Construct(eBuilding.Lumbermill);
		Manifest tavern = BData.Construct(eBuilding.Tavern);
		Player.AddBuilding(mill);
		Player.AddBuilding(tavern);
		CargoHold warehouse = Player.GetWarehouseManifestInThisBase().hold;

		Player.day = 6;
		// Day 6 is before the first week ends, so nothing is produced.
		Assert.Equal(0, BData.Process(mill));
		Assert.Equal(0, warehouse.GetCount(eCargo.wood));

		// By day 17 two weeks have passed: 4 wood at 2 a week, b_day moved to 14 as the last week
		// boundary, and 20 gold from the tavern.
		Player.day = 17;
		BData.Process(mill);
		BData.Process(tavern);
		Assert.Equal(4, warehouse.GetCount(eCargo.wood));
		Assert.Equal(14, mill.b_day);
		Assert.Equal(Player.startGold + 20, Player.GetGold());

		// With a guild, a shop and the ware marked, the guild sells the week at once.
		Player.AddBuilding(BData.Construct(eBuilding.MerchantGuild));
		Player.AddBuilding(BData.Construct(eBuilding.Shop));
		warehouse.merchantAuto[(int)eCargo.wood] = true;
		Player.day = 21;
		// Day 21 ends one more week; with auto-sell marked for wood, its 2 units are sold at once
		// for twice the sell price, and the warehouse stays at 4.
		Assert.Equal(Cargo.SellPrice((int)eCargo.wood) * 2, BData.Process(mill));
		Assert.Equal(4, warehouse.GetCount(eCargo.wood));
	}

	[Fact]
	public void ProductionWithoutAWarehouseIsKept()
	{
		Player.NewGame();
		Player.area = 3;
		Manifest farm = BData.Construct(eBuilding.Farm);
		Player.AddBuilding(farm);
		Player.day = 7;
		// Area 3 has no warehouse, so processing returns nothing and logs it.
		Assert.Equal(0, BData.Process(farm));
		Assert.Contains(Debug.lines, l => l.Value.Contains("Warehouse not found"));
	}

	static void SetDates(DateTime firstTime, DateTime previous)
	{
		// The class's statics are cleared so the dates below are read afresh; "s" is the sortable
		// date-time pattern.
		ResetStatics(typeof(DailyReward));
		ObscuredPrefs.SetString("DailyReward_FirstTime", firstTime.ToString("s"));
		ObscuredPrefs.SetString("DailyReward_Prev", previous.ToString("s"));
	}

	static DailyReward MakeDailyRewardButton()
	{
		GameObject button = new GameObject("DailyReward");
		button.SetActive(false);
		DailyReward reward = button.AddComponent<DailyReward>();
		reward.rewardInfoText = new GameObject("Text").AddComponent<TextMesh>();
		button.SetActive(true);
		Engine.RunFrame();
		return reward;
	}

	[Fact]
	public void DailyRewardIsClaimedOnceADay()
	{
		// First seen three days ago and last claimed two days ago, so a reward is waiting.
		SetDates(DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-2));
		DailyReward reward = MakeDailyRewardButton();
		Assert.Equal(Trl.Get("tMMDailyReward"), reward.rewardInfoText.text);

		reward.SendMessage("OnClickDailyReward");
		// Claiming loads the daily reward level and leaves no reward waiting.
		Assert.Equal("DailyReward", Application.loadedLevelName);
		Assert.False(DailyReward.HaveDailyReward());

		// Back in the main menu the button shows the time left.
		reward = MakeDailyRewardButton();
		Assert.NotEqual(Trl.Get("tMMDailyReward"), reward.rewardInfoText.text);
		Assert.True(reward.gameObject.activeSelf);
		Assert.False(DailyReward.HaveDailyReward());
	}

	[Fact]
	public void TheFirstDayGivesNoDailyReward()
	{
		ResetStatics(typeof(DailyReward));
		// With no dates stored, the first start hides the button and records its first time.
		DailyReward reward = MakeDailyRewardButton();
		Assert.False(reward.gameObject.activeSelf);
		Assert.True(ObscuredPrefs.HasKey("DailyReward_FirstTime"));
	}

	[Fact]
	public void PremiumFlagsAreSavedAndLoadedBack()
	{
		Player.NewGame();
		Assert.False(Player.special.HasPremiumTowns());
		Assert.False(Player.special.HasRemovedAds());
		Player.special.SetPremiumTowns();
		Player.special.AddRepairKit(3);
		// Adding 3, then 5 off, then 2 gives 2, so the count stops at zero instead of reaching -2.
		Player.special.AddRepairKit(-5);
		Player.special.AddRepairKit(2);
		Player.SetMyFlag(25);
		string save = PlayerPrefs.GetString(Player.saveKey);
		Player.ClearSavegame(false);
		Assert.False(Player.special.HasPremiumTowns());

		PlayerPrefs.SetString(Player.saveKey, save);
		Player.Load();
		Assert.True(Player.special.HasPremiumTowns());
		Assert.False(Player.special.HasPremiumClanLeader());
		Assert.Equal(2, Player.special.GetRepairKitCount());
		Assert.Equal(25, Player.GetMyFlag());
		// A loaded save keeps the flag and reports no base under siege as -1.
		Assert.Equal(-1, Player.special.GetBaseUnderSiege());
	}

	[Fact]
	public void AntiCheatHidesPrefsAndRunsTheDetectorsInAMatch()
	{
		PlayerPrefs.SetString("DailyReward_Prev", "2020-01-01T10:00:00");
		// Initialize moves the plain daily-reward pref into the obscured prefs and removes the
		// plain key; an obscured value isn't stored under its plain key.
		AntiCheat.Initialize();
		ObscuredPrefs.SetString("Secret", "treasure");
		Assert.Equal("treasure", ObscuredPrefs.GetString("Secret"));
		Assert.False(PlayerPrefs.HasKey("Secret"));
		// A plain pref moves into the obscured ones and is not kept.
		Assert.Equal("2020-01-01T10:00:00", ObscuredPrefs.GetString("DailyReward_Prev"));
		Assert.False(PlayerPrefs.HasKey("DailyReward_Prev"));

		Make<MultiplayerGame>();
		// A match start adds the speed-hack detector; the match end removes it once a frame has
		// run and leaves the multiplayer cheating check on.
		AntiCheat.OnStartMultiplayer();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CodeStage.AntiCheat.Detectors.SpeedHackDetector>());
		AntiCheat.OnEndMultiplayer();
		Engine.RunFrame();
		Assert.Null(UnityEngine.Object.FindObjectOfType<CodeStage.AntiCheat.Detectors.SpeedHackDetector>());
		Assert.True(AntiCheat.IsCheckMultiplayerCheating());
	}
}
