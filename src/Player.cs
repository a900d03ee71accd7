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
		return !openWorld && area >= 0 && (area < 100 || IsExtraBaseReward(area));
	}

	public static bool IsInTown()
	{
		return !openWorld && area >= 100 && area < 200 && !IsExtraBaseReward(area);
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
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Save can't be read: " + e.Message);
			return false;
		}
	}
}
