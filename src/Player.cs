using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The saved game: the player's gold, experience, skills and rubies, the calendar, where the player
/// is, the fleet and the bases' buildings (all in manifest), reputation, towns and premium flags.
/// Areas below 100 are bases, 100 to 199 towns (or a town's extra base), 200 and up sea locations.
/// The game is kept in PlayerPrefs as one ';'-separated string (see GetSaveString for its fields);
/// each change raises the changes counter, its first field, which tells a newer save from an older.
/// </summary>
public static class Player
{
	[NonSerialized]
	public const string saveKey = "SaveGame";
	[NonSerialized]
	public const string extraBasesTag = "EB";
	[NonSerialized]
	public const int startGold = 100;
	[NonSerialized]
	public const int fleetSlots = 200;

	[NonSerialized]
	public static int day;
	[NonSerialized]
	public static int hour;
	[NonSerialized]
	public static int area;
	[NonSerialized]
	public static int maxMap;
	[NonSerialized]
	public static int maxBaseArea;
	[NonSerialized]
	public static int task;
	[NonSerialized]
	public static int subTask;
	[NonSerialized]
	public static eParty homeParty;
	[NonSerialized]
	public static eParty party = eParty.player;
	[NonSerialized]
	public static Manifest[] manifest = new Manifest[fleetSlots];
	[NonSerialized]
	public static Special special = new Special();
	[NonSerialized]
	public static Upgrades upgrade = new Upgrades();
	[NonSerialized]
	public static Job job = new Job();
	[NonSerialized]
	public static PirateFlags pirateFlags = new PirateFlags();
	[NonSerialized]
	public static List<int> extraBasesRewards = new List<int>();
	[NonSerialized]
	public static string netName = string.Empty;
	[NonSerialized]
	public static bool openWorld;
	// What the merchant guild sold for the player, by cargo, for the guild's report.
	[NonSerialized]
	public static int[] merchantsAutoCargo = new int[(int)eCargo.num];

	[NonSerialized]
	private static int changesCounter;
	[NonSerialized]
	private static int gold;
	[NonSerialized]
	private static int experience;
	[NonSerialized]
	private static int skillPoints;
	[NonSerialized]
	private static int rubies;
	[NonSerialized]
	private static int totalReceivedRubies;
	[NonSerialized]
	private static uint cloudUserId;
	[NonSerialized]
	private static int[] reputation = new int[(int)eParty.num];
	[NonSerialized]
	private static List<int> conqueredTowns = new List<int>();
	[NonSerialized]
	private static List<int> uncoveredTowns = new List<int>();
	[NonSerialized]
	private static int lastUid;

	// Gold, experience, skills, rubies -------------------------------------------------------

	public static int GetGold()
	{
		return gold;
	}

	public static void SetGold(int g)
	{
		gold = g;
		RaiseChangesCounter();
	}

	public static void AddGold(int g)
	{
		SetGold(gold + g);
	}

	public static int GetExperience()
	{
		return experience;
	}

	/// <summary>
	/// The experience that reaches a level: 0 for level 1, then 100, 300, 600… (50 * level * (level-1)).
	/// </summary>
	public static int ExpPerLevel(int level)
	{
		return 50 * level * (level - 1);
	}

	public static int GetLevel()
	{
		int level = 1;
		while (experience >= ExpPerLevel(level + 1))
			level++;
		return level;
	}

	/// <summary>
	/// The part of the way from this level to the next, 0 to 1.
	/// </summary>
	public static float ExpProgress()
	{
		int level = GetLevel();
		return (float)(experience - ExpPerLevel(level)) / (ExpPerLevel(level + 1) - ExpPerLevel(level));
	}

	/// <summary>
	/// Each level reached gives a skill point.
	/// </summary>
	public static void AddExperience(int e)
	{
		int level = GetLevel();
		experience += e;
		skillPoints += GetLevel() - level;
		RaiseChangesCounter();
	}

	public static int GetSkillPoints()
	{
		return skillPoints;
	}

	public static void AddSkillPoints(int p)
	{
		skillPoints += p;
		RaiseChangesCounter();
	}

	public static int GetRubyCount()
	{
		return rubies;
	}

	public static int GetTotalReceivedRubyCount()
	{
		return totalReceivedRubies;
	}

	public static void AddRubiesFromOtherSource(int r)
	{
		rubies += r;
		if (r > 0)
			totalReceivedRubies += r;
		RaiseChangesCounter();
	}

	// Fleet and buildings -------------------------------------------------------------------

	/// <summary>
	/// Puts a ship or a building into the first free slot, with a new uid when it has none.
	/// </summary>
	public static void AddManifest(Manifest m)
	{
		if (m.uid == 0)
			m.uid = ++lastUid;
		int i = Array.IndexOf(manifest, null);
		if (i < 0)
		{
			Debug.LogError("No free manifest slot");
			return;
		}
		manifest[i] = m;
		RaiseChangesCounter();
	}

	public static int FindManifestIndex(Manifest m)
	{
		return Array.IndexOf(manifest, m);
	}

	public static Manifest FindManifestByUID(int uid)
	{
		return manifest.FirstOrDefault(m => m != null && m.uid == uid);
	}

	/// <summary>
	/// A new ship of this type in the current area.
	/// </summary>
	public static Manifest AddShip(int typeID)
	{
		Manifest m = new Manifest();
		m.Init(eManifest.ship, typeID);
		AddManifest(m);
		return m;
	}

	public static void RemoveShip(Manifest m)
	{
		int i = FindManifestIndex(m);
		if (i >= 0)
			manifest[i] = null;
		RaiseChangesCounter();
	}

	private static IEnumerable<Manifest> Ships()
	{
		return manifest.Where(m => m != null && m.IsShip());
	}

	public static int TotalShipsCount()
	{
		return Ships().Count();
	}

	public static int CountShipOfType(eShipType t)
	{
		return Ships().Count(m => ShipData.Get(m.typeID).type == t);
	}

	public static Manifest[] GetShipsManifestsInArea(int a)
	{
		return Ships().Where(m => m.In(a)).ToArray();
	}

	public static int GetNumberOfShipsInArea(int a)
	{
		return GetShipsManifestsInArea(a).Length;
	}

	/// <summary>
	/// The standing buildings of a base (a demolished one has level 0).
	/// </summary>
	public static Manifest[] GetBuildingsInArea(int a)
	{
		return manifest.Where(m => m != null && !m.IsShip() && m.In(a) && m.b_level > 0).ToArray();
	}

	public static Manifest[] GetBuildingsInThisBase()
	{
		return GetBuildingsInArea(area);
	}

	public static void AddBuilding(Manifest m)
	{
		m.area = area;
		AddManifest(m);
	}

	private static Manifest GetBuildingInArea(eBuilding b, int a)
	{
		return GetBuildingsInArea(a).FirstOrDefault(m => m.typeID == (int)b);
	}

	public static Manifest GetWarehouseManifestInThisBase()
	{
		return GetBuildingInArea(eBuilding.Warehouse, area);
	}

	public static Manifest GetShipyardManifestInThisBase()
	{
		return GetBuildingInArea(eBuilding.Shipyard, area);
	}

	public static Manifest GetShopManifestInThisBase()
	{
		return GetBuildingInArea(eBuilding.Shop, area);
	}

	public static Manifest GetMerchantGuildManifestInThisBase()
	{
		return GetBuildingInArea(eBuilding.MerchantGuild, area);
	}

	public static Manifest GetConstructionOfficeManifestInThisBase()
	{
		return GetBuildingInArea(eBuilding.ConstructionOffice, area);
	}

	public static int GetFortLevel(int a)
	{
		Manifest m = GetBuildingInArea(eBuilding.Fort, a);
		return m != null ? m.b_level : 0;
	}

	public static int GetFortLevel()
	{
		return GetFortLevel(area);
	}

	public static int GetLighthouseLevel()
	{
		Manifest m = GetBuildingInArea(eBuilding.Lighthouse, area);
		return m != null ? m.b_level : 0;
	}

	public static void AddInfoMerchantsAutoCargo(eCargo c, int count)
	{
		merchantsAutoCargo[(int)c] += count;
	}

	public static bool IsExtraBaseReward(int a)
	{
		return extraBasesRewards.Contains(a);
	}

	public static void AddExtraBaseReward(int a)
	{
		if (!IsExtraBaseReward(a))
			extraBasesRewards.Add(a);
		RaiseChangesCounter();
	}

	public static bool IsInBase()
	{
		return !openWorld && !attackingEnemyBase && area >= 0 && (area < 100 || IsExtraBaseReward(area));
	}

	public static bool IsInTown()
	{
		return !openWorld && !attackTown && area >= 100 && area < 200 && !IsExtraBaseReward(area);
	}

	public static bool IsInBaseOrTown()
	{
		return IsInBase() || IsInTown();
	}

	// Reputation and towns ------------------------------------------------------------------

	public static int GetReputation(eParty p)
	{
		return reputation[(int)p];
	}

	public static void AddReputation(int r, eParty p)
	{
		reputation[(int)p] = Mathf.Clamp(reputation[(int)p] + r, Reputation.min, Reputation.max);
		RaiseChangesCounter();
	}

	public static void AddReputationSmuggler(int r)
	{
		AddReputation(r, eParty.smugglers);
	}

	public static bool IsTownConquered(int a)
	{
		return conqueredTowns.Contains(a);
	}

	public static bool IsConqueredTown(int a)
	{
		return IsTownConquered(a);
	}

	public static void ConquerTown(int a)
	{
		if (!conqueredTowns.Contains(a))
			conqueredTowns.Add(a);
		RaiseChangesCounter();
	}

	public static void RemoveTown(int a)
	{
		conqueredTowns.Remove(a);
		RaiseChangesCounter();
	}

	public static bool IsTownUncovered(int a)
	{
		return uncoveredTowns.Contains(a);
	}

	public static void UncoverTown(int a)
	{
		if (!uncoveredTowns.Contains(a))
			uncoveredTowns.Add(a);
		RaiseChangesCounter();
	}

	public static int TownsFound()
	{
		return uncoveredTowns.Count;
	}

	public static void SetHomeParty(eParty p)
	{
		homeParty = p;
		RaiseChangesCounter();
	}

	public static void SetMyFlag(int f)
	{
		special.SetFlag(f);
		RaiseChangesCounter();
	}

	public static int GetMyFlag()
	{
		return special.GetFlag();
	}

	public static bool HasRemovedAds()
	{
		return special.HasRemovedAds();
	}

	// New game, save and load ---------------------------------------------------------------

	/// <summary>
	/// A new game: the starting gold, a sloop in the home base (area 0) and its warehouse, and skill
	/// 0, the root of the skill tree.
	/// </summary>
	public static void NewGame()
	{
		Clear();
		gold = startGold;
		hour = 8;
		upgrade.Add(0);
		Manifest ship = AddShip((int)eShipType.sloop);
		ship.activeShip = true;
		ship.myName = Trl.Get("tFirstShipName");
		AddBuilding(BData.Construct(eBuilding.Warehouse));
		// New games play by the rules of version 1: a fleet size limit (GetMaxFleetSize).
		special.SetGameRulesVersion(1);
		GameDate.Init();
		Save();
	}

	private static void Clear()
	{
		changesCounter = gold = experience = skillPoints = rubies = totalReceivedRubies = 0;
		day = hour = area = maxMap = maxBaseArea = task = subTask = lastUid = 0;
		cloudUserId = 0;
		homeParty = eParty.british;
		openWorld = false;
		netName = string.Empty;
		manifest = new Manifest[fleetSlots];
		special = new Special();
		upgrade = new Upgrades();
		job = new Job();
		pirateFlags = new PirateFlags();
		extraBasesRewards = new List<int>();
		reputation = new int[(int)eParty.num];
		conqueredTowns = new List<int>();
		uncoveredTowns = new List<int>();
		merchantsAutoCargo = new int[(int)eCargo.num];
		purchasedInApps = new List<string>();
		usedFreeBonusItems = new List<int>();
		shipPlans = new List<int>();
		shipPlansDevelopment = new List<int>();
		crewPaidDay = 0;
		SideQuestsManager.ClearAllMembers();
		SideQuestsManager.ActiveQuestJob_Clear();
		ClearMapState();
		LoadMultiplayerLobby(null);
	}

	/// <summary>
	/// Deletes the saved game; with startNew a new game begins at once.
	/// </summary>
	public static void ClearSavegame(bool startNew)
	{
		PlayerPrefs.DeleteKey(saveKey);
		PlayerPrefs.Save();
		Clear();
		if (startNew)
			NewGame();
	}

	/// <summary>
	/// Counts a change of the game and saves it.
	/// </summary>
	public static void RaiseChangesCounter()
	{
		changesCounter++;
		Save();
	}

	/// <summary>
	/// Counts the change and writes the prefs to disk at once, so that it survives a crash.
	/// </summary>
	public static void SaveImmediatelyAfterImportantChange()
	{
		RaiseChangesCounter();
		PlayerPrefs.Save();
	}

	public static void Save()
	{
		PlayerPrefs.SetString(saveKey, GetSaveString());
	}

	/// <summary>
	/// Loads the saved game; without one a new game begins.
	/// </summary>
	public static void Load()
	{
		if (!PlayerPrefs.HasKey(saveKey) || !LoadFromString(PlayerPrefs.GetString(saveKey)))
			NewGame();
	}

	private static string List(IEnumerable<int> l)
	{
		return string.Join(",", l);
	}

	private static List<int> ParseList(string s)
	{
		return s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
	}

	/// <summary>
	/// Fields: 0 changes counter, 1 gold, 2 maxMap, 3 day, 4 hour, 5 task, 6 maxBaseArea (bases
	/// minus one), 7 area, 8 home party, 9 experience, 10 skill points, 11 rubies, 12 subTask, 13 net
	/// name, 14 cloud user id, 15 rubies received, 16 special, 17 skills, 18 pirate flags, 19
	/// reputation, 20 conquered towns, 21 uncovered towns, 22 job, 23 manifest count, then the
	/// manifests, then the extra bases tag, their count and areas, then tagged sections: a tag and
	/// one field each (see Section).
	/// </summary>
	public static string GetSaveString()
	{
		List<string> f = new List<string>
		{
			changesCounter.ToString(), gold.ToString(), maxMap.ToString(), day.ToString(), hour.ToString(), task.ToString(),
			maxBaseArea.ToString(), area.ToString(), ((int)homeParty).ToString(), experience.ToString(), skillPoints.ToString(),
			rubies.ToString(), subTask.ToString(), netName.Replace(";", " "), cloudUserId.ToString(), totalReceivedRubies.ToString(),
			special.GetSaveString(), upgrade.GetSaveString(), pirateFlags.GetSaveString(), List(reputation),
			List(conqueredTowns), List(uncoveredTowns), job.GetSaveString()
		};
		Manifest[] all = manifest.Where(m => m != null).ToArray();
		f.Add(all.Length.ToString());
		f.AddRange(all.Select(m => m.GetSaveString()));
		f.Add(extraBasesTag);
		f.Add(extraBasesRewards.Count.ToString());
		f.AddRange(extraBasesRewards.Select(a => a.ToString()));
		f.Add("IAP");
		f.Add(string.Join(",", purchasedInApps));
		f.Add("IAPB");
		f.Add(List(usedFreeBonusItems));
		f.Add("SP");
		f.Add(List(shipPlans) + "/" + List(shipPlansDevelopment) + "/" + crewPaidDay);
		f.Add("QUESTS");
		f.Add(SideQuestsManager.GetSaveString());
		f.Add("MultiplayerLobby");
		f.Add(GetMultiplayerLobbySaveString());
		f.Add("MS"); f.Add(GetMissionsSaveString());
		f.Add("TR"); f.Add(GetTripSaveString());
		f.Add("IM"); f.Add(GetIndependentMissionsSaveString());
		return string.Join(";", f);
	}

	/// <summary>
	/// The field that follows a tag in a save (one field a tagged section), or null.
	/// </summary>
	private static string Section(string[] f, string tag)
	{
		int i = Array.IndexOf(f, tag);
		return i >= 0 && i + 1 < f.Length ? f[i + 1] : null;
	}

	/// <summary>
	/// False when the save can't be read.
	/// </summary>
	public static bool LoadFromString(string save)
	{
		string[] f = save.Split(';');
		try
		{
			int[] n = f.Take(13).Select(int.Parse).ToArray();
			Clear();
			changesCounter = n[0]; gold = n[1]; maxMap = n[2]; day = n[3]; hour = n[4]; task = n[5];
			maxBaseArea = n[6]; area = n[7]; homeParty = (eParty)n[8]; experience = n[9]; skillPoints = n[10];
			rubies = n[11]; subTask = n[12];
			netName = f[13];
			cloudUserId = uint.Parse(f[14]);
			totalReceivedRubies = int.Parse(f[15]);
			special.LoadFromString(f[16]);
			upgrade.LoadFromString(f[17]);
			pirateFlags.LoadFromString(f[18]);
			List<int> r = ParseList(f[19]);
			for (int i = 0; i < r.Count && i < reputation.Length; i++)
				reputation[i] = r[i];
			conqueredTowns = ParseList(f[20]);
			uncoveredTowns = ParseList(f[21]);
			job.LoadFromString(f[22]);
			int count = int.Parse(f[23]);
			for (int i = 0; i < count; i++)
			{
				Manifest m = new Manifest();
				m.LoadFromString(f[24 + i]);
				manifest[i] = m;
				lastUid = Mathf.Max(lastUid, m.uid);
			}
			int eb = 24 + count;
			if (f[eb] == extraBasesTag)
				for (int i = 0; i < int.Parse(f[eb + 1]); i++)
					extraBasesRewards.Add(int.Parse(f[eb + 2 + i]));
			string iap = Section(f, "IAP");
			if (iap != null)
				purchasedInApps = iap.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			string iapBonus = Section(f, "IAPB");
			if (iapBonus != null)
				usedFreeBonusItems = ParseList(iapBonus);
			string sp = Section(f, "SP");
			if (sp != null)
			{
				string[] p = sp.Split('/');
				shipPlans = ParseList(p[0]);
				shipPlansDevelopment = ParseList(p[1]);
				crewPaidDay = int.Parse(p[2]);
			}
			SideQuestsManager.LoadFromString(Section(f, "QUESTS"));
			LoadMultiplayerLobby(Section(f, "MultiplayerLobby"));
			LoadMapState(Section(f, "MS"), Section(f, "TR"), Section(f, "IM"));
			GameDate.Init();
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Save can't be read: " + e.Message);
			return false;
		}
	}

	// --- shop and cloud save ---

	// The skus the player bought with money (or got as a bonus), once a purchase.
	[NonSerialized]
	private static List<string> purchasedInApps = new List<string>();
	// The free bonus items already given (GameIAPShop's bonus ids).
	[NonSerialized]
	private static List<int> usedFreeBonusItems = new List<int>();

	public static int CountPurchasedInApps(string sku)
	{
		return purchasedInApps.Count(s => string.Equals(s, sku, StringComparison.OrdinalIgnoreCase));
	}

	public static void AddPurchasedInApp(string sku)
	{
		purchasedInApps.Add(sku);
		RaiseChangesCounter();
	}

	public static bool HaveUsedFreeBonusItem(int id)
	{
		return usedFreeBonusItems.Contains(id);
	}

	public static void SetUsedFreeBonusItem(int id)
	{
		if (!usedFreeBonusItems.Contains(id))
			usedFreeBonusItems.Add(id);
		RaiseChangesCounter();
	}

	/// <summary>
	/// Writes the prefs to disk at once after a reward was added.
	/// </summary>
	public static void SaveAfterReward()
	{
		Save();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The cloud account the save was last sent to, 0 when none.
	/// </summary>
	public static uint GetSaveCloudUserId()
	{
		return cloudUserId;
	}

	/// <summary>
	/// The cloud account of a save string (its field 14), 0 when none.
	/// </summary>
	public static uint GetSaveCloudUserId(string save)
	{
		string[] f = save.Split(';');
		uint id;
		return f.Length > 14 && uint.TryParse(f[14], out id) ? id : 0;
	}

	/// <summary>
	/// The save as it goes to the cloud: it becomes the logged-in account's, and its net name
	/// carries the account's UID.
	/// </summary>
	public static string ExportCloudSave()
	{
		if (CloudSave_UserSession.IsLoggedIn())
		{
			cloudUserId = CloudSave_UserSession.logged_account_id;
			netName = CloudSave_UserSession.logged_account_id.ToString();
			Save();
		}
		return GetSaveString();
	}

	/// <summary>
	/// A save from the cloud replaces the local one; OnImportedCloudSave loads it.
	/// </summary>
	public static void StoreGameSave(string save)
	{
		PlayerPrefs.SetString(saveKey, save);
		PlayerPrefs.Save();
	}

	public static void OnImportedCloudSave()
	{
		Load();
	}

	public static bool HaveSaveUIDInNetName(string name)
	{
		uint id = 0;
		return CloudSave_UserSession.GetAccountIDFromStringUID(name, ref id);
	}

	/// <summary>
	/// A new cloud account starts a new game when the save belongs to another account; a save that
	/// never went to the cloud goes with the new account.
	/// </summary>
	public static void DeleteSaveOnRegisterNewCloudAccount()
	{
		if (cloudUserId != 0)
			ClearSavegame(true);
	}

	// --- port: buying and selling ships, ship plans, crew wages ---
	// Ship plans in pairs: ship type id, percent known (100: complete).
	[NonSerialized]
	private static List<int> shipPlans = new List<int>();
	// Plans being completed by a construction office, in fours: ship type id, area, percent a
	// day, the day they were last stepped to.
	[NonSerialized]
	private static List<int> shipPlansDevelopment = new List<int>();
	[NonSerialized]
	private static int crewPaidDay;

	/// <summary>
	/// A new ship of the player's in the current area, with this name or a new one; in port it is
	/// put to the water at once.
	/// </summary>
	public static Manifest CreateBoughtShip(int typeID, string name)
	{
		Manifest m = AddShip(typeID);
		m.myName = string.IsNullOrEmpty(name) ? NameGenerator.Get() : name;
		if (IsInBaseOrTown())
			SpawnNewShip(m, false);
		RaiseChangesCounter();
		return m;
	}

	/// <summary>
	/// Trade in a town raises the town's regard: a point for each 1000 gold.
	/// </summary>
	public static void AddReputationFromShopTransaction(int value)
	{
		Location l = IsInTown() ? Map.GetLocation(area) : null;
		if (l)
			AddReputation(value / 1000, l.party);
	}

	public static int[] GetShipPlans()
	{
		StepShipPlansDevelopment();
		return shipPlans.ToArray();
	}

	/// <summary>
	/// The index in GetShipPlans of this ship type's plans, or -1.
	/// </summary>
	public static int SearchShipPlan(int id)
	{
		for (int i = 0; i < shipPlans.Count; i += 2)
			if (shipPlans[i] == id)
				return i;
		return -1;
	}

	public static void AddShipPlans(int id, int percent)
	{
		int i = SearchShipPlan(id);
		if (i < 0)
		{
			shipPlans.Add(id);
			shipPlans.Add(0);
			i = shipPlans.Count - 2;
		}
		shipPlans[i + 1] = Mathf.Min(shipPlans[i + 1] + percent, 100);
		RaiseChangesCounter();
	}

	/// <summary>
	/// A wreck holds, one time in three, part of the plans of a ship of the player's waters: the
	/// text tells what was found, or is empty.
	/// </summary>
	public static string FoundShipPlans()
	{
		if (UnityEngine.Random.Range(0, 3) != 0)
			return string.Empty;
		int id = ShipData.GetMilitaryShip(maxMap);
		int percent = UnityEngine.Random.Range(1, 5) * 5;
		AddShipPlans(id, percent);
		return Trl.GetFormat("tShipBlueprintsFor", percent + "%", ShipData.GetTypeName(id), ShipData.Get(id).GetTotalGunsCount(true, true).ToString());
	}

	private static int FindShipPlanDevelopment(int id)
	{
		for (int i = 0; i < shipPlansDevelopment.Count; i += 4)
			if (shipPlansDevelopment[i] == id)
				return i;
		return -1;
	}

	/// <summary>
	/// Adds to the plans in development the days passed since the last step; complete plans leave
	/// development.
	/// </summary>
	private static void StepShipPlansDevelopment()
	{
		for (int i = shipPlansDevelopment.Count - 4; i >= 0; i -= 4)
		{
			int days = day - shipPlansDevelopment[i + 3];
			if (days <= 0)
				continue;
			shipPlansDevelopment[i + 3] = day;
			AddShipPlans(shipPlansDevelopment[i], days * shipPlansDevelopment[i + 2]);
			if (shipPlans[SearchShipPlan(shipPlansDevelopment[i]) + 1] >= 100)
				shipPlansDevelopment.RemoveRange(i, 4);
		}
	}

	public static bool HaveShipPlanInDevelopment(int id)
	{
		StepShipPlansDevelopment();
		return FindShipPlanDevelopment(id) >= 0;
	}

	/// <summary>
	/// A construction office completes one plan at a time.
	/// </summary>
	public static bool HaveShipPlanInDevelopmentInCurrentArea()
	{
		StepShipPlansDevelopment();
		for (int i = 0; i < shipPlansDevelopment.Count; i += 4)
			if (shipPlansDevelopment[i + 1] == area)
				return true;
		return false;
	}

	public static int GetShipPlanInDevelopmentPercentPerDay(int id)
	{
		int i = FindShipPlanDevelopment(id);
		return i >= 0 ? shipPlansDevelopment[i + 2] : 0;
	}

	public static int GetShipPlanInDevelopmentArea(int id)
	{
		int i = FindShipPlanDevelopment(id);
		return i >= 0 ? shipPlansDevelopment[i + 1] : -1;
	}

	/// <summary>
	/// This base's construction office starts completing the plans, from today.
	/// </summary>
	public static void AddShipPlanDevelopment(int id, int percentPerDay)
	{
		shipPlansDevelopment.AddRange(new int[] { id, area, percentPerDay, day });
		RaiseChangesCounter();
	}

	/// <summary>
	/// A week's wages: a gold piece for each sailor of the fleet.
	/// </summary>
	public static int GetCrewPayment()
	{
		return Ships().Sum(m => m.GetCrew());
	}

	/// <summary>
	/// The wages of the whole weeks passed since the crews were last paid.
	/// </summary>
	public static int GetCrewPaymentDue()
	{
		return (day - crewPaidDay) / 7 * GetCrewPayment();
	}

	public static void PayCrew()
	{
		AddGold(-GetCrewPaymentDue());
		crewPaidDay += (day - crewPaidDay) / 7 * 7;
		RaiseChangesCounter();
	}

	// --- side quests ---

	/// <summary>
	/// A solved quest is written to disk at once.
	/// </summary>
	public static void SaveAfterSolvedQuest()
	{
		SaveImmediatelyAfterImportantChange();
	}

	public static int CountCargoInAllShips(eCargo c)
	{
		return Ships().Sum(m => m.hold.GetCount(c));
	}

	/// <summary>
	/// Takes this much cargo of a kind from the ships, one ship after another.
	/// </summary>
	public static void ClearCargoInAllShips(eCargo c, int amount)
	{
		foreach (Manifest m in Ships())
		{
			int take = Mathf.Min(amount, m.hold.GetCount(c));
			m.hold.Add(c, -take);
			amount -= take;
		}
		RaiseChangesCounter();
	}

	// --- multiplayer lobby ---

	// The account ids of the players this player has banned from its games.
	[NonSerialized]
	public static uint[] netBannedPlayersIDs = new uint[0];
	// The fairness rating, kept between the config's MultiplayerFairnessRatingMinVal and MaxVal (a
	// new player has the max), and when a low rating last rose.
	[NonSerialized]
	private static int netFairnessRating = int.MaxValue;
	[NonSerialized]
	private static DateTime netFairnessRatingTime = DateTime.Now;
	[NonSerialized]
	private static bool inMultiplayerMode;

	/// <summary>
	/// The fairness rating, the time and the bans, ','-separated.
	/// </summary>
	private static string GetMultiplayerLobbySaveString()
	{
		return string.Join(",", new string[] { netFairnessRating.ToString(), netFairnessRatingTime.Ticks.ToString() }.Concat(netBannedPlayersIDs.Select(id => id.ToString())));
	}

	private static void LoadMultiplayerLobby(string s)
	{
		string[] v = s != null ? s.Split(',') : new string[0];
		netFairnessRating = v.Length > 1 ? int.Parse(v[0]) : int.MaxValue;
		netFairnessRatingTime = v.Length > 1 ? new DateTime(long.Parse(v[1])) : DateTime.Now;
		netBannedPlayersIDs = v.Skip(2).Select(uint.Parse).ToArray();
	}

	/// <summary>
	/// The multiplayer lobby opens from the map: the game is saved as it is.
	/// </summary>
	public static void StartMulti()
	{
		inMultiplayerMode = true;
		SaveImmediatelyAfterImportantChange();
	}

	/// <summary>
	/// Back from a match to the lobby, or from the lobby to the game: what the match brought is
	/// saved, and the map keeps its locations for the lobby's shop or drops them.
	/// </summary>
	public static void BackFromMulti(eBackFromMulti result, eMultiGameType gameType)
	{
		inMultiplayerMode = result != eBackFromMulti.BackFromSessionMenu;
		Map.BackFromMulti(result);
		SaveImmediatelyAfterImportantChange();
	}

	public static bool IsInMultiplayerMode()
	{
		return inMultiplayerMode;
	}

	private static int GetMultiplayerFairnessRating()
	{
		return Mathf.Clamp(netFairnessRating, GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingMinVal"), GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingMaxVal"));
	}

	/// <summary>
	/// A rating below the config's low limit: such players meet only each other (MultiplayerConfig
	/// gives them a protocol version of their own).
	/// </summary>
	public static bool IsLowLevelMultiplayerFairnessRating()
	{
		return GetMultiplayerFairnessRating() < GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingLowLimit");
	}

	/// <summary>
	/// A low rating rises by one for every MultiplayerFairnessRatingRaiseLowLimitTimeMin minutes,
	/// up to the low limit.
	/// </summary>
	public static void StepMultiplayerFairnessRating()
	{
		int minutes = GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingRaiseLowLimitTimeMin");
		int steps = minutes > 0 ? (int)((DateTime.Now - netFairnessRatingTime).TotalMinutes / minutes) : 0;
		if (!IsLowLevelMultiplayerFairnessRating())
			netFairnessRatingTime = DateTime.Now;
		else if (steps > 0)
		{
			netFairnessRating = Mathf.Min(GetMultiplayerFairnessRating() + steps, GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingLowLimit"));
			netFairnessRatingTime = netFairnessRatingTime.AddMinutes(steps * minutes);
			Save();
		}
	}

	/// <summary>
	/// Leaving a started match lowers the rating by one.
	/// </summary>
	public static void LowerMultiplayerFairnessRating()
	{
		StepMultiplayerFairnessRating();
		netFairnessRating = GetMultiplayerFairnessRating() - 1;
		Save();
	}

	public static void AddNetBannedPlayerID(uint id, string name)
	{
		if (!IsNetBannedPlayerID(id))
			netBannedPlayersIDs = netBannedPlayersIDs.Concat(new uint[] { id }).ToArray();
		DevConsole.Log("Net: banned player " + name + " (" + id + ")");
		Save();
	}

	public static bool IsNetBannedPlayerID(uint id)
	{
		return Array.IndexOf(netBannedPlayersIDs, id) >= 0;
	}

	/// <summary>
	/// writeToPrefs: the save in the prefs loses them too.
	/// </summary>
	public static void ClearNetBannedPlayersIDs(bool writeToPrefs)
	{
		netBannedPlayersIDs = new uint[0];
		if (writeToPrefs)
			Save();
	}

	/// <summary>
	/// The ships the player may take to a match: those in the port where the player is, or all of
	/// them with the setting "ships from all ports".
	/// </summary>
	public static Manifest[] GetShipsManifestsAvailableForMultiplayer()
	{
		return MUI_data.Get(eCheck.netAllShips) ? Ships().ToArray() : GetShipsManifestsInArea(area);
	}

	/// <summary>
	/// A bit for each session tier (MultiplayerSession.GetSessionTier) of those ships.
	/// </summary>
	public static int GetShipsTiersMasksAvailableForMultiplayer()
	{
		return GetShipsManifestsAvailableForMultiplayer().Aggregate(0, (mask, m) => mask | 1 << MultiplayerSession.GetSessionTier(m.typeID));
	}

	// --- map, trips, missions, towns, independent missions, treasure maps ---

	// Ships away on independent missions lie in this area, apart from bases, towns and the sea.
	[NonSerialized]
	public const int areaShipOnIndependentMission = 1000;
	// From StartTrip until the sea level of the trip's end has started.
	[NonSerialized]
	public static bool isSailing;
	[NonSerialized]
	public static bool attackTown;
	[NonSerialized]
	public static bool attackingEnemyBase;
	[NonSerialized]
	public static bool canShowAdsInCurrentTrip;
	[NonSerialized]
	public static eParty nextLocationParty;
	// The wares the current area pays well for and sells cheap (fixed when the trip there began).
	[NonSerialized]
	public static eCargo expensiveCargo = eCargo.num;
	[NonSerialized]
	public static eCargo cheapCargo = eCargo.num;
	// The mission of a side quest's job (see GenerateSideQuestMission).
	[NonSerialized]
	public static Mission tmpMission;
	// The missions on the map, and those of a trip's end (an attacked town, an enemy or besieged base).
	[NonSerialized]
	public static List<Mission> missions = new List<Mission>();
	[NonSerialized]
	public static int hiddenTownGoldReward = 500;
	[NonSerialized]
	public static int currTreasureIslandId;
	[NonSerialized]
	public static int currTreasureIslandTownId;
	[NonSerialized]
	public static List<IndependentMissionShip> independentMissionShips = new List<IndependentMissionShip>();
	[NonSerialized]
	private static Location nextLocation;
	// Offered in ports after the tutorial; killPirates is a town governor's.
	[NonSerialized]
	private static readonly eMission[] offeredMissions = { eMission.cargo, eMission.intercept, eMission.slaveShip, eMission.fight,
		eMission.meetPatrol, eMission.meetPirates, eMission.convoy, eMission.taxShip, eMission.helpMerchant, eMission.smuggler,
		eMission.captureShip, eMission.killPirates };

	public static void SetNextLocation(Location l)
	{
		nextLocation = l;
		nextLocationParty = l.party;
	}

	/// <summary>
	/// A port that takes the player's ships in: an own base, or a town whose nation does not count
	/// the player a smuggler or worse.
	/// </summary>
	public static bool CanAutoSailTo(int a, eParty p)
	{
		if (a < 100)
			return a <= maxBaseArea || IsExtraBaseReward(a);
		return !Party.IsNation(p) || GetReputation(p) > Reputation.smuggler;
	}

	/// <summary>
	/// Any mission location, the next enemy base, or a port that takes the ships in.
	/// </summary>
	public static bool CanSailTo(int a, eParty p)
	{
		return (a != area || openWorld) && (a >= 200 || a == maxBaseArea + 1 || CanAutoSailTo(a, p));
	}

	/// <summary>
	/// Only the own bases and the next enemy base are on the map.
	/// </summary>
	public static bool IsAreaBanned(int a)
	{
		return a < 100 && a > maxBaseArea + 1;
	}

	// The ships that sail with the player: those of the fleet (active) here, crewed and afloat.
	private static Manifest[] GetFleet()
	{
		return Ships().Where(m => m.In(area) && m.activeShip && m.GetCrew() >= ShipData.GetMinCrew(m.typeID) && m.GetHull() > 0 && m.GetHullLeft() > 0).ToArray();
	}

	public static int GetNumberOfShipsReadyToSail()
	{
		return GetFleet().Length;
	}

	/// <summary>
	/// Two ships, one more each fourth level, two more with Fleet Command (skill 24); no limit
	/// under the first rules (version 0).
	/// </summary>
	public static int GetMaxFleetSize()
	{
		if (special.GetGameRulesVersion() < 1)
			return fleetSlots;
		return 2 + GetLevel() / 4 + (upgrade.Has(24) ? 2 : 0);
	}

	public static int GetNumberOfManifestsInThisArea()
	{
		return manifest.Count(m => m != null && m.In(area));
	}

	public static int ShipsInTownsCount()
	{
		return Ships().Count(m => m.area >= 100 && m.area < 200 && !IsExtraBaseReward(m.area));
	}

	/// <summary>
	/// Each ship sailing pays its tier, twice over below a friend's reputation; heroes pay nothing.
	/// </summary>
	public static int GetTownFeeForCurrentFleet(eParty p)
	{
		int r = GetReputation(p);
		int rate = r >= Reputation.hero ? 0 : r >= Reputation.friend ? 1 : 2;
		return rate * GetFleet().Sum(m => ShipData.GetTierFromTypeID(m.typeID));
	}

	/// <summary>
	/// A town's fort falls only to mortar shells, so a ship needs a mortar (ship upgrade 24).
	/// </summary>
	public static bool HaveFleetToAttackTown(bool readyToSail)
	{
		return (readyToSail ? GetFleet() : GetShipsManifestsInArea(area)).Any(m => m.upgrade.Has(24));
	}

	/// <summary>
	/// Hours at sea at the speed of the slowest ship sailing.
	/// </summary>
	public static int TripHours(int miles)
	{
		Manifest[] fleet = GetFleet();
		float knots = fleet.Length > 0 ? fleet.Min(m => ShipData.Get(m.typeID).speed.x) : ShipData.Get((int)eShipType.sloop).speed.x;
		return Mathf.CeilToInt(miles / knots);
	}

	/// <summary>
	/// The fleet sails to the location set by SetNextLocation: a foreign town takes its fee, the
	/// hours pass (as the map tells: a night arrival waits for 9:00 with sailAtNight checked), the
	/// miles give experience. The missions of the area left are over; an attacked town, the next
	/// enemy base and a besieged base get a mission of their own.
	/// </summary>
	public static void StartTrip()
	{
		Location to = nextLocation;
		int dist = Map.GetDistanceInMiles(area, to.area);
		expensiveCargo = to.GetExpensiveCargo();
		cheapCargo = to.GetCheapCargo();
		if (!attackTown && to.type == eLoc.town && !to.hiddenTown && to.party != eParty.player && GetReputation(to.party) > Reputation.smuggler)
			AddGold(-Mathf.Min(GetTownFeeForCurrentFleet(to.party), gold));
		if (dist > 0)
		{
			int h = TripHours(dist);
			int hp = (hour + h) % 24;
			if (MUI_data.Get(eCheck.sailAtNight) && (hp < 5 || hp > 22))
				h += 9 - hp + (hp > 22 ? 24 : 0);
			PassHours(h);
			AddExperience(Mathf.Min(8, 1 + dist / 40));
		}
		foreach (Manifest m in GetFleet())
			m.area = to.area;
		missions.RemoveAll(m => m.In(area));
		attackingEnemyBase = to.type == eLoc.@base && to.area == maxBaseArea + 1;
		if (attackTown || attackingEnemyBase || to.area == special.GetBaseUnderSiege())
		{
			Mission m = new Mission();
			m.Generate(to.area, attackTown ? eMission.attackTown : attackingEnemyBase ? eMission.fightForBase : eMission.siege);
			missions.Add(m);
		}
		openWorld = false;
		isSailing = true;
		canShowAdsInCurrentTrip = !HasRemovedAds();
		Arrive(to.area);
		if (task > 19 && IsInBaseOrTown())
			GenerateMissions();
		RaiseChangesCounter();
	}

	/// <summary>
	/// The fleet puts to sea from this port to sail the open world.
	/// </summary>
	public static void StartOpenWorld()
	{
		openWorld = true;
		isSailing = true;
		attackTown = false;
		RaiseChangesCounter();
	}

	/// <summary>
	/// The player takes over in another port where ships of the player lie; no time passes.
	/// </summary>
	public static void SwitchToTown()
	{
		attackTown = false;
		expensiveCargo = nextLocation.GetExpensiveCargo();
		cheapCargo = nextLocation.GetCheapCargo();
		isSailing = true;
		Arrive(nextLocation.area);
		RaiseChangesCounter();
	}

	// The player is in area a; an own base's buildings pay out the weeks gone by.
	private static void Arrive(int a)
	{
		area = a;
		if (!IsInBase() || (a > maxBaseArea && !IsExtraBaseReward(a)))
			return;
		int sold = 0;
		foreach (Manifest b in GetBuildingsInThisBase())
			sold += BData.Process(b);
		if (sold > 0)
			AddGold(sold);
	}

	// The clock moves on. Each new week, with more than one base, one of them may come under siege;
	// ships on independent missions earn and come home.
	private static void PassHours(int h)
	{
		int week = day / 7;
		hour += h;
		day += hour / 24;
		hour %= 24;
		for (int w = week; w < day / 7; w++)
		{
			int b = UnityEngine.Random.Range(0, maxBaseArea + 1);
			if (special.GetBaseUnderSiege() < 0 && maxBaseArea > 0 && b != area && UnityEngine.Random.Range(0, 4) == 0)
				special.SetBaseUnderSiege(b);
		}
		foreach (IndependentMissionShip s in independentMissionShips.ToArray())
		{
			Manifest m = FindManifestByUID(s.shipUID);
			for (; m != null && s.returnDay == 0 && day >= s.nextEarningsDay; s.nextEarningsDay += 7)
			{
				int e = UnityEngine.Random.Range(GetIndependentMissionEarningsWeekly(m, s.missionType, false), GetIndependentMissionEarningsWeekly(m, s.missionType, true) + 1);
				s.totalEarningsGold += e;
				s.lastEarningsDay = s.nextEarningsDay;
				AddGold(e);
			}
			if (m == null || (s.returnDay > 0 && day >= s.returnDay))
			{
				if (m != null)
					m.area = s.returnToArea;
				independentMissionShips.Remove(s);
			}
		}
		GameDate.Init();
	}

	/// <summary>
	/// The sea level starts where the player is: the open world, or the area (Location.StartMission)
	/// with its mission, which for a side quest's job there is the job's; in a multiplayer match, the
	/// match's mission.
	/// </summary>
	public static void StartLevel()
	{
		isSailing = false;
		canShowAdsInCurrentTrip = false;
		GameDate.Init();
		if (MultiplayerGame.instance)
		{
			Mission multi = new Mission();
			multi.type = eMission.multiplayer;
			multi.StartMission();
			return;
		}
		if (openWorld)
		{
			OpenWorld.Initialize();
			return;
		}
		Location l = Map.GetLocation(area);
		if (l)
			l.StartMission();
		// A new game's first level is the tutorial: lost cargo to recover where the player is.
		if (task == 0 && GetMissionMission(area) == null)
		{
			Mission tutorial = new Mission();
			tutorial.Generate(area, eMission.cargo);
			missions.Add(tutorial);
		}
		Mission m = job.Has() && job.IsJobOnMission() && job.GetArea() == area ? tmpMission : GetMissionMission(area);
		if (m != null)
			m.StartMission();
	}

	public static Mission GetMissionMission(int a)
	{
		return missions.FirstOrDefault(m => m.In(a));
	}

	public static bool HasMissionInArea(int a)
	{
		return GetMissionMission(a) != null || (tmpMission != null && tmpMission.In(a));
	}

	/// <summary>
	/// The current area holds a mission of the map.
	/// </summary>
	public static bool IsGeneratedMission()
	{
		return GetMissionMission(area) != null;
	}

	/// <summary>
	/// A new mission on a free mission location, as near as may be.
	/// </summary>
	public static void GenerateMission(eMission t)
	{
		int[] free = Map.GetFreeMissionLocationAround(area, 150) ?? Map.GetFreeMissionLocationAround(area, 250) ?? Map.GetFreeMissionLocationAround(area, 350);
		if (free == null)
			return;
		Mission m = new Mission();
		m.Generate(free[UnityEngine.Random.Range(0, free.Length)], t);
		missions.Add(m);
		RaiseChangesCounter();
	}

	/// <summary>
	/// The tutorial's second mission: more lost cargo.
	/// </summary>
	public static void GenerateSecondMission()
	{
		GenerateMission(eMission.cargo);
	}

	public static void GenerateSideQuestMission(int a)
	{
		tmpMission = new Mission();
		tmpMission.Generate(a, eMission.sideQuest);
	}

	// A port fills the map up to three missions.
	private static void GenerateMissions()
	{
		for (int i = missions.Count; i < 3; i++)
		{
			eMission t = offeredMissions[UnityEngine.Random.Range(0, offeredMissions.Length)];
			if (t != eMission.killPirates || IsInTown())
				GenerateMission(t);
		}
	}

	// Takes the mission of the current area off the map.
	private static Mission EndMission()
	{
		Mission m = GetMissionMission(area);
		missions.RemoveAll(x => x.In(area));
		return m;
	}

	// Five experience for each tier of each ship beaten.
	private static int MissionExperience(Mission m)
	{
		return m == null || m.ships == null ? 0 : m.ships.Sum(id => 5 * ShipData.GetTierFromTypeID(id));
	}

	private static void Reward(int gold, int exp)
	{
		AddGold(gold);
		AddExperience(exp);
		Mission_UI.SetVictoryText(Trl.Get("tExperience") + " +" + exp + (gold > 0 ? "\n" + gold + " " + Trl.Get("tcoins") : string.Empty));
		SaveAfterReward();
	}

	/// <summary>
	/// The area's mission is won: a beaten enemy base or an attacked town becomes the player's, a
	/// nation whose ships were beaten thinks worse of the player. False when an active side quest
	/// shows its own finished dialog instead of the victory window.
	/// </summary>
	public static bool Victory()
	{
		attackTown = attackingEnemyBase = false;
		if (job.Has() && job.GetJobType() == eJob.sideQuest && SideQuestsManager.ActiveQuestJob_OnVictory())
			return false;
		Mission m = EndMission();
		if (m != null && m.type == eMission.fightForBase)
		{
			maxBaseArea = area;
			if (GetWarehouseManifestInThisBase() == null)
				AddBuilding(BData.Construct(eBuilding.Warehouse));
		}
		if (m != null && m.type == eMission.attackTown)
			ConquerTown(area);
		if (m != null && Party.IsNation(m.party))
			AddReputation(-5, m.party);
		Reward(0, MissionExperience(m));
		return true;
	}

	/// <summary>
	/// The merchant got away: its nation thinks better of the player and the governor pays the
	/// bounty for the pirates.
	/// </summary>
	public static void VictoryMerchant()
	{
		Mission m = EndMission();
		if (m != null)
			AddReputation(5, m.party);
		Reward(m != null ? m.PiratesReward() : 0, MissionExperience(m));
	}

	/// <summary>
	/// The pirates are sunk: the town's governor pays the bounty.
	/// </summary>
	public static void VictoryKillPirates()
	{
		Mission m = EndMission();
		if (m != null && Party.IsNation(m.party))
			AddReputation(5, m.party);
		Reward(m != null ? m.PiratesReward() : 0, MissionExperience(m));
	}

	/// <summary>
	/// The siege is broken: the base's people pay for the beaten fleet.
	/// </summary>
	public static void VictorySiege()
	{
		special.ClearBaseUnderSiege();
		Mission m = EndMission();
		Reward(m != null ? m.PiratesReward() : 0, MissionExperience(m));
	}

	public static IndependentMissionShip FindShipOnIndependentMissionFromUID(int uid)
	{
		return independentMissionShips.Find(s => s.shipUID == uid);
	}

	/// <summary>
	/// A safe trade voyage earns a tenth to a fifth of the hold in gold a week, a risky one nothing
	/// up to twice that, privateering nothing up to ten a gun.
	/// </summary>
	public static int GetIndependentMissionEarningsWeekly(Manifest m, eIndependentMissionType t, bool max)
	{
		int cargo = ShipData.Get(m.typeID).cargo;
		if (t == eIndependentMissionType.safeTrade)
			return max ? cargo / 5 : cargo / 10;
		if (t == eIndependentMissionType.riskyTrade)
			return max ? cargo * 2 / 5 : 0;
		return max ? m.GetTotalGunsCount() * 10 : 0;
	}

	public static int GetReturnFromIndependentMissionArea(IndependentMissionShip s)
	{
		return s.returnToArea;
	}

	/// <summary>
	/// Calls a ship home to this port; it comes in at the end of its week at sea.
	/// </summary>
	public static void ReturnShipFromIndependentMission(int uid)
	{
		IndependentMissionShip s = FindShipOnIndependentMissionFromUID(uid);
		if (s == null)
			return;
		s.returnToArea = area;
		s.returnDay = s.nextEarningsDay;
		RaiseChangesCounter();
	}

	public static bool HaveTreasureMap()
	{
		return currTreasureIslandId > 0;
	}

	// A map to a treasure island (near nearTown when it is a town) found at chance percent, twice
	// that with Treasure Hunting (skill 25); only a sure find replaces a map the player has.
	private static bool FoundNextTreasureMap(int chance, int nearTown)
	{
		if ((HaveTreasureMap() && chance < 100) || UnityEngine.Random.Range(0, 100) >= chance * (upgrade.Has(25) ? 2 : 1))
			return false;
		PairTownTreasureIsland p = Map.SelectRandomTreasureIsland(nearTown);
		if (p == null)
			return false;
		currTreasureIslandId = p.treasureIslandId;
		currTreasureIslandTownId = p.townId;
		RaiseChangesCounter();
		return true;
	}

	public static bool FoundNextTreasureMap_FromWreck()
	{
		return FoundNextTreasureMap(20, -1);
	}

	public static bool FoundNextTreasureMap_FromCapturedPirateShip()
	{
		return FoundNextTreasureMap(30, -1);
	}

	public static bool FoundNextTreasureMap_FromFloatingSailor()
	{
		return FoundNextTreasureMap(25, -1);
	}

	public static void FoundNextTreasureMap_FromQuestReward(int town)
	{
		FoundNextTreasureMap(100, town);
	}

	public static string GetNextTreasureMapFoundText()
	{
		return Trl.Get("tQuestRewardTreasureMapFormat");
	}

	private static void ClearMapState()
	{
		isSailing = attackTown = attackingEnemyBase = canShowAdsInCurrentTrip = false;
		expensiveCargo = cheapCargo = eCargo.num;
		tmpMission = null;
		missions = new List<Mission>();
		currTreasureIslandId = currTreasureIslandTownId = 0;
		independentMissionShips = new List<IndependentMissionShip>();
	}

	// Missions: the job's mission (or nothing) and the map's, '/'-separated.
	private static string GetMissionsSaveString()
	{
		return (tmpMission != null ? tmpMission.GetSaveString() : string.Empty) + string.Concat(missions.Select(m => "/" + m.GetSaveString()));
	}

	private static string GetTripSaveString()
	{
		return (int)expensiveCargo + "," + (int)cheapCargo + "," + currTreasureIslandId + "," + currTreasureIslandTownId;
	}

	private static string GetIndependentMissionsSaveString()
	{
		return string.Join("/", independentMissionShips.Select(s => s.shipUID + "." + (int)s.missionType + "." + s.startDay + "." + s.lastEarningsDay
			+ "." + s.nextEarningsDay + "." + s.returnDay + "." + s.returnToArea + "." + s.totalEarningsGold));
	}

	// The sections are null in a save older than them.
	private static void LoadMapState(string ms, string tr, string im)
	{
		string[] f = (ms ?? string.Empty).Split('/');
		for (int i = 0; i < f.Length; i++)
		{
			if (f[i].Length == 0)
				continue;
			Mission m = new Mission();
			m.LoadFromString(f[i]);
			if (i == 0)
				tmpMission = m;
			else
				missions.Add(m);
		}
		if (tr != null)
		{
			int[] t = tr.Split(',').Select(int.Parse).ToArray();
			expensiveCargo = (eCargo)t[0];
			cheapCargo = (eCargo)t[1];
			currTreasureIslandId = t[2];
			currTreasureIslandTownId = t[3];
		}
		foreach (string s in (im ?? string.Empty).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int[] v = s.Split('.').Select(int.Parse).ToArray();
			independentMissionShips.Add(new IndependentMissionShip { shipUID = v[0], missionType = (eIndependentMissionType)v[1], startDay = v[2],
				lastEarningsDay = v[3], nextEarningsDay = v[4], returnDay = v[5], returnToArea = v[6], totalEarningsGold = v[7] });
		}
	}

	// --- ships and battle ---

	// The experience a ship taken by boarding is worth in this battle.
	[NonSerialized]
	public static int captureExp;

	/// <summary>
	/// Puts a ship of the player's on the water: at the player's start point (the attack start
	/// when attacking), beside the ships already there, following the one the player commands;
	/// with select the player takes her helm.
	/// </summary>
	public static void SpawnNewShip(Manifest m, bool select)
	{
		GameObject start = GameObject.FindWithTag(attackTown || attackingEnemyBase ? "Start_PlayerAttack" : "Start_Player");
		Vector3 pos = start ? start.transform.position : Vector3.zero;
		pos.y = 0;
		m.SpawnShip(pos + Vector3.right * 40 * ShipControl.GetShips().Length, start ? start.transform.eulerAngles.y : 0);
		m.ship.SetParty(eParty.player);
		m.ship.SetBehaviour(eAI.follow);
		if (select)
			ShipControl.SelectShip(m.ship);
		else
			ShipControl.UpdateShips();
	}

	// --- multiplayer match ---

	/// <summary>
	/// The experience of a multiplayer match: one for each ten points of damage dealt.
	/// </summary>
	public static int CalcExperienceFromMultiplayerDamage(int damage)
	{
		return damage / 10;
	}
}
