/*
 * Describes one combat encounter tied to a map area through four fields: a mission type, the area,
 * an owning party and a list of ship IDs. Generate fills the party and ships from the type, the
 * player's progress and the random generator. GetDescription turns the same fields into localized
 * briefing text. StartMission spawns the ships into the loaded scene and instantiates the matching
 * mission prefab. GetSaveString and LoadFromString round-trip the four fields as a comma-separated
 * string, so a mission can be stored and rebuilt without generating it again.
 */
using UnityEngine;

[System.Serializable]
public class Mission
{
	/// <summary>
	/// Chooses the branch taken in Generate, GetDescription and StartMission, and which mission
	/// prefab is loaded.
	/// </summary>
	public eMission type;
	/// <summary>
	/// The constructor sets this to -1, so In matches only -1 until Generate or LoadFromString
	/// assigns a real area.
	/// </summary>
	public int area;
	public eParty party;
	/// <summary>
	/// Ship IDs passed to ShipData and Manifest.Init. This is null for smuggler missions and after
	/// ClearShips, in which case StartMission spawns no ships and GetSaveString writes a count of
	/// 0.
	/// </summary>
	public int[] ships;

	public Mission()
	{
		area = -1;
	}

	public virtual void ClearShips()
	{
		ships = null;
	}

	/// <summary>
	/// True only when the given area equals this mission's area.
	/// </summary>
	public virtual bool In(int a)
	{
		return a == area;
	}

	/// <summary>
	/// Each branch sets party and ships for one type. The checks are separate ifs, but only the
	/// branch matching t runs. A type with no branch here, such as multiplayer, leaves party and
	/// ships as they were. Random.Range with ints excludes its upper bound, which the counts below
	/// rely on.
	/// </summary>
	public virtual void Generate(int a, eMission t)
	{
		type = t;
		area = a;
		int count = 0;
		int i = default(int);
		if (type == eMission.cargo)
		{
			count = 1;
			// After task 19, Range(0, 10) < 2 gives a one in five chance of a second cargo ship.
			if (Player.task > 19 && UnityEngine.Random.Range(0, 10) < 2)
			{
				count = 2;
			}
			ships = new int[count];
			party = eParty.whiteFlag;
			for (i = 0; i < count; i++)
			{
				ships[i] = ShipData.GetIDByType(eShipType.cargo);
			}
		}
		if (type == eMission.intercept)
		{
			party = Party.GetRandomEnemyParty();
			count = 1;
			ships = new int[1];
			ships[0] = ShipData.GetMerchantCivilShip(Player.maxMap);
		}
		if (type == eMission.slaveShip)
		{
			party = Party.GetRandomEnemyParty();
			count = 1;
			ships = new int[1];
			ships[0] = ShipData.GetSlaveShip();
		}
		if (type == eMission.fight)
		{
			party = Party.GetRandomEnemyParty();
			count = 1;
			if (Player.maxMap > 0)
			{
				// Range(1, 3) yields 1 or 2, so on the first map (maxMap 0) a fight is always a
				// single ship. Extra ships copy the first ID.
				count = UnityEngine.Random.Range(1, 3);
			}
			ships = new int[count];
			ships[0] = ShipData.GetMilitaryShip(Player.maxMap);
			for (i = 1; i < count; i++)
			{
				ships[i] = ships[0];
			}
		}
		if (type == eMission.meetPatrol)
		{
			party = Party.GetRandomEnemyParty();
			// Range(1, 4) gives one to three patrol ships, all with the same ID.
			count = UnityEngine.Random.Range(1, 4);
			ships = new int[count];
			ships[0] = ShipData.GetMilitaryShip(Player.maxMap);
			for (i = 1; i < count; i++)
			{
				ships[i] = ships[0];
			}
		}
		if (type == eMission.meetPirates)
		{
			party = Party.GetRandomPirateParty();
			// This is fixed by day rather than random: days where day % 4 is 0, 1 or 2 give one
			// pirate, and the fourth day gives two. The loop index is passed to GetPirateShip.
			if (Player.day % 4 < 3)
			{
				count = 1;
			}
			else
			{
				count = 2;
			}
			ships = new int[count];
			for (i = 0; i < count; i++)
			{
				ships[i] = ShipData.GetPirateShip(Player.maxMap, i);
			}
		}
		if (type == eMission.killPirates)
		{
			// The pirates belong to the party of the location the player is in, not of the
			// mission's area.
			party = Map.GetLocation(Player.area).party;
			// Even hours give one ship, odd hours two.
			if (Player.hour % 2 == 0)
			{
				count = 1;
			}
			else
			{
				count = 2;
			}
			ships = new int[count];
			for (i = 0; i < count; i++)
			{
				ships[i] = ShipData.GetPirateShip(Player.maxMap, i);
			}
		}
		if (type == eMission.convoy)
		{
			party = Party.GetRandomEnemyParty();
			// Range(2, maxCount) yields 2 to maxCount-1, so ships[0] and ships[1] always exist.
			// With maxMap 0, maxCount is 3 and the count is 2. From maxMap 2 on, maxCount is 5 and
			// the count is 2 to 4. Ships after index 1 copy the escort ID.
			int maxCount = Mathf.Min(3 + Player.maxMap, 5);
			count = UnityEngine.Random.Range(2, maxCount);
			ships = new int[count];
			ships[0] = ShipData.GetEscortedCivilShip(Player.maxMap);
			ships[1] = ShipData.GetEscortMilitaryShip(Player.maxMap);
			for (i = 2; i < count; i++)
			{
				ships[i] = ships[1];
			}
		}
		if (type == eMission.taxShip)
		{
			party = Party.GetRandomEnemyParty();
			// Above level 10 a fourth ship is added, copying the second escort. The two
			// GetEscortMilitaryShip calls are separate and may return different IDs.
			if (Player.GetLevel() > 10)
			{
				ships = new int[4];
				ships[0] = 851;
				ships[1] = ShipData.GetEscortMilitaryShip(Player.maxMap);
				ships[2] = ShipData.GetEscortMilitaryShip(Player.maxMap);
				ships[3] = ships[2];
			}
			else
			{
				ships = new int[3];
				ships[0] = 851;
				ships[1] = ShipData.GetEscortMilitaryShip(Player.maxMap);
				ships[2] = ShipData.GetEscortMilitaryShip(Player.maxMap);
			}
		}
		if (type == eMission.helpMerchant)
		{
			party = Player.homeParty;
			// Relies on eParty ordering: a home party of freelancer, or any value after it, is
			// replaced by a random party.
			if (party == eParty.freelancer || party > eParty.freelancer)
			{
				party = Party.GetRandomParty();
			}
			ships = new int[2];
			ships[0] = ShipData.GetCivilShip(Player.maxMap);
			ships[1] = ShipData.GetPirateShip(Player.maxMap, 2);
		}
		if (type == eMission.fightForBase)
		{
			party = Party.GetRandomEnemyParty();
			// Party is set first, so it stays the random enemy party if GenerateFightForBase
			// matches no area.
			GenerateFightForBase();
		}
		if (type == eMission.siege)
		{
			party = Party.GetRandomEnemyParty();
			// Gives two to five ships depending on the day; day 6 gives 2 + 2 = 4.
			count = 2 + Player.day % 4;
			ships = new int[count];
			for (i = 0; i < count; i++)
			{
				ships[i] = ShipData.GetMilitaryShip(Player.maxMap);
			}
		}
		if (type == eMission.attackTown)
		{
			// The size is fixed by area rather than random: area 6 gives 2 + 2 = 4 escorts. Party
			// is taken from the location of the mission area.
			count = 2 + area % 4;
			ships = new int[count];
			for (i = 0; i < count; i++)
			{
				ships[i] = ShipData.GetEscortMilitaryShip(Player.maxMap);
			}
			party = Map.GetLocation(area).party;
		}
		if (type == eMission.protectTown)
		{
			count = 2 + area % 4;
			ships = new int[count];
			// The first ship comes from the escort pool and the rest from the military pool. Party
			// comes from the player's current job.
			ships[0] = ShipData.GetEscortMilitaryShip(Player.maxMap);
			for (i = 1; i < count; i++)
			{
				ships[i] = ShipData.GetMilitaryShip(Player.maxMap);
			}
			party = Player.job.party;
		}
		if (type == eMission.smuggler)
		{
			ships = null;
			party = eParty.smugglers;
		}
		if (type == eMission.captureShip)
		{
			ships = new int[1];
			party = Party.GetRandomPirateParty();
			// i is still 0 here, since no loop from another branch ran, so index 0 is passed to
			// GetPirateShip.
			ships[0] = ShipData.GetPirateShip(Player.maxMap, i);
		}
		if (type == eMission.sideQuest)
		{
			// Both ships and party come from SideQuestsManager's active quest.
			ships = SideQuestsManager.ActiveQuestJob_GetMissionEnemyShips();
			party = SideQuestsManager.ActiveQuestJob_GetMissionEnemyParty();
		}
	}

	/// <summary>
	/// Sets a fixed fleet and party for each area from 0 to 14. For any other area, ships keeps
	/// whatever it held before and party stays as Generate set it.
	/// </summary>
	private void GenerateFightForBase()
	{
		int baseArea = area;
		if (baseArea == 0)
		{
			ships = new int[1];
			ships[0] = 291;
			party = eParty.pirate1;
		}
		else if (baseArea == 1)
		{
			ships = new int[3];
			ships[0] = 451;
			ships[1] = 252;
			ships[2] = 253;
			party = eParty.pirate2;
		}
		else if (baseArea == 2)
		{
			ships = new int[3];
			ships[0] = 651;
			ships[1] = 451;
			ships[2] = 254;
			party = eParty.pirate3;
		}
		else if (baseArea == 3)
		{
			ships = new int[3];
			ships[0] = 751;
			ships[1] = 451;
			ships[2] = 451;
			party = eParty.pirate4;
		}
		else if (baseArea == 4)
		{
			ships = new int[4];
			ships[0] = 851;
			ships[1] = 252;
			ships[2] = 253;
			ships[3] = 254;
			party = eParty.pirate5;
		}
		else if (baseArea == 5)
		{
			ships = new int[5];
			ships[0] = 851;
			ships[1] = 651;
			ships[2] = 651;
			ships[3] = 451;
			ships[4] = 451;
			party = eParty.pirate3;
		}
		else if (baseArea == 6)
		{
			ships = new int[4];
			ships[0] = 951;
			ships[1] = 851;
			ships[2] = 651;
			ships[3] = 651;
			party = eParty.pirate5;
		}
		else if (baseArea == 7)
		{
			ships = new int[4];
			ships[0] = 951;
			ships[1] = 952;
			ships[2] = 953;
			ships[3] = 651;
			party = eParty.pirate6;
		}
		else if (baseArea == 8)
		{
			ships = new int[4];
			ships[0] = 1051;
			ships[1] = 1051;
			ships[2] = 953;
			ships[3] = 953;
			party = eParty.pirate4;
		}
		else if (baseArea == 9)
		{
			ships = new int[5];
			ships[0] = 1151;
			ships[1] = 1051;
			ships[2] = 1051;
			ships[3] = 953;
			ships[4] = 953;
			party = eParty.pirate6;
		}
		else if (baseArea == 10)
		{
			ships = new int[4];
			ships[0] = 1151;
			ships[1] = 1151;
			ships[2] = 1051;
			ships[3] = 1051;
			party = eParty.pirate4;
		}
		else if (baseArea == 11)
		{
			ships = new int[6];
			ships[0] = 1251;
			ships[1] = 1251;
			ships[2] = 1151;
			ships[3] = 1151;
			ships[4] = 1051;
			ships[5] = 1051;
			party = eParty.pirate7;
		}
		else if (baseArea == 12)
		{
			ships = new int[5];
			ships[0] = 953;
			ships[1] = 1151;
			ships[2] = 953;
			ships[3] = 1251;
			ships[4] = 953;
			party = eParty.wic;
		}
		else if (baseArea == 13)
		{
			ships = new int[5];
			ships[0] = 1151;
			ships[1] = 1051;
			ships[2] = 1051;
			ships[3] = 953;
			ships[4] = 953;
			party = eParty.wic;
		}
		else if (baseArea == 14)
		{
			ships = new int[7];
			ships[0] = 953;
			ships[1] = 1251;
			ships[2] = 953;
			ships[3] = 1251;
			ships[4] = 953;
			ships[5] = 1251;
			ships[6] = 953;
			party = eParty.wic;
		}
	}

	public virtual string GetDescription()
	{
		// Seeding from area plus party makes repeated calls for the same mission pick the same
		// text fragments. This reseeds Unity's shared generator, so later Random calls anywhere
		// follow from this seed.
		UnityEngine.Random.seed = area + (int)party;
		string text = string.Empty;
		if (type == eMission.cargo)
		{
			// Tasks 0 to 2 and tasks 3 to 7 get fixed texts. Later tasks pick one of three start
			// texts with Range(1, 4).
			if (Player.task <= 2)
			{
				text = Trl.Get("tMission0_Description");
			}
			else if (Player.task <= 7)
			{
				text = Trl.Get("tMission1_Description");
			}
			else
			{
				text = Trl.Get("tMissionCargoStart" + UnityEngine.Random.Range(1, 4));
			}
		}
		else
		{
			if (type == eMission.intercept)
			{
				// French and Korean reorder the same fragments (who, party, heading, location) to
				// fit their word order. Other languages use the default order.
				if (Trl.GetCurrentLanguageCode() == "FR")
				{
					text = Trl.Get("tMissionInterceptWhos_" + UnityEngine.Random.Range(0, 6)) + " " + Trl.Get("tMissionInterceptStart_" + party);
					text = text + " " + Trl.Get("tMissionInterceptHeading_" + UnityEngine.Random.Range(0, 5));
					text = text + " " + Trl.Get("tMissionLocation_" + UnityEngine.Random.Range(0, 11)) + ".\n";
				}
				else if (Trl.GetCurrentLanguageCode() == "KO")
				{
					text = Trl.Get("tMissionInterceptStart_" + party) + " " + Trl.Get("tMissionInterceptWhos_" + UnityEngine.Random.Range(0, 6));
					text += " " + Trl.Get("tMissionLocation_" + UnityEngine.Random.Range(0, 11));
					text = text + " " + Trl.Get("tMissionInterceptHeading_" + UnityEngine.Random.Range(0, 5)) + ".\n";
				}
				else
				{
					text = Trl.Get("tMissionInterceptStart_" + party) + " " + Trl.Get("tMissionInterceptWhos_" + UnityEngine.Random.Range(0, 6));
					text = text + " " + Trl.Get("tMissionInterceptHeading_" + UnityEngine.Random.Range(0, 5));
					text = text + " " + Trl.Get("tMissionLocation_" + UnityEngine.Random.Range(0, 11)) + ".\n";
				}
				// Returns early, so intercept skips the second chain below.
				text = text + Trl.Get("tShip") + ": " + ShipData.GetTypeName(ships[0]);
				return text;
			}
			if (type == eMission.slaveShip)
			{
				text = Trl.Get("tMissionSlaveShipStart") + "\n";
				text = text + Trl.Get("tShip") + ": " + ShipData.GetTypeName(ships[0]);
			}
			else if (type == eMission.taxShip)
			{
				text = Trl.Get("tGovernorsMission") + "\n\n";
				text = text + Trl.Get("tMissionInterceptStart_" + party) + " " + Trl.Get("tMissionTaxShip_0") + "\n";
				text = text + Trl.Get("tShips") + ": " + ShipData.GetTypeName(ships[0]) + ", ";
				// Only the first escort's gun count is shown.
				ShipDataElement shipInfo = ShipData.Get(ships[1]);
				text += ShipData.GetTypeName(ships[1]);
				text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
			}
			else if (type == eMission.fight)
			{
				if (Trl.GetCurrentLanguageCode() == "FR")
				{
					// For French, the party key is passed as the format argument of the
					// who-fragment instead of being put in front of it.
					text = Trl.GetFormat("tMissionFightWho_" + UnityEngine.Random.Range(0, 5), "tMissionInterceptStart_" + party) + ".\n";
				}
				else
				{
					text = Trl.Get("tMissionInterceptStart_" + party) + " " + Trl.Get("tMissionFightWho_" + UnityEngine.Random.Range(0, 5)) + ".\n";
				}
				// Fight ships all share one ID, so a count such as 2x and a single gun count
				// describe the whole group.
				if (ships.Length > 1)
				{
					text = text + Trl.Get("tShips") + ": " + ships.Length + "x ";
				}
				else
				{
					text = text + Trl.Get("tShip") + ": ";
				}
				ShipDataElement shipInfo = ShipData.Get(ships[0]);
				text += ShipData.GetTypeName(ships[0]);
				text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
			}
			else if (type == eMission.convoy)
			{
				if (Trl.GetCurrentLanguageCode() == "FR")
				{
					text = Trl.Get("tMissionInterceptWhos_" + UnityEngine.Random.Range(0, 6)) + " " + Trl.Get("tMissionInterceptStart_" + party);
					// The escort fragment is chosen by the number of extra escorts: 2 ships pick
					// _0 and 4 ships pick _2.
					text = text + " " + Trl.Get("tMissionEscort_" + (ships.Length - 2));
					text = text + " " + Trl.Get("tMissionLocation_" + UnityEngine.Random.Range(0, 11)) + ".\n";
				}
				else
				{
					text = Trl.Get("tMissionInterceptStart_" + party) + " " + Trl.Get("tMissionInterceptWhos_" + UnityEngine.Random.Range(0, 6));
					text = text + " " + Trl.Get("tMissionEscort_" + (ships.Length - 2));
					text = text + " " + Trl.Get("tMissionLocation_" + UnityEngine.Random.Range(0, 11)) + ".\n";
				}
				text = text + Trl.Get("tShips") + ": " + ShipData.GetTypeName(ships[0]) + ", ";
				// Ships after the first all share ships[1]'s ID, so 4 ships print 3x followed by
				// one name and one gun count.
				if (ships.Length > 2)
				{
					text += ships.Length - 1;
					text += "x ";
				}
				ShipDataElement shipInfo = ShipData.Get(ships[1]);
				text += ShipData.GetTypeName(ships[1]);
				text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
			}
			else if (type == eMission.helpMerchant)
			{
				text = Trl.Get("tGovernorsMission") + "\n\n";
				if (Trl.GetCurrentLanguageCode() == "FR")
				{
					text = text + Trl.GetFormat("tMissionFlee_0", "tMissionInterceptStart_" + party) + "\n";
				}
				else
				{
					text = text + Trl.Get("tMissionInterceptStart_" + party) + " " + Trl.Get("tMissionFlee_0") + "\n";
				}
				text = text + Trl.Get("tShips") + ": " + ShipData.GetTypeName(ships[0]) + ", ";
				if (ships.Length > 2)
				{
					text += ships.Length - 1;
					text += "x ";
				}
				ShipDataElement shipInfo = ShipData.Get(ships[1]);
				text += ShipData.GetTypeName(ships[1]);
				text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
			}
		}
		// This second chain is separate from the one above, and cargo and the types above match
		// none of its branches. Types handled in neither chain, such as siege or meetPatrol,
		// return an empty string.
		if (type == eMission.killPirates)
		{
			text = Trl.Get("tGovernorsMission") + "\n\n";
			// The reward shown comes from PiratesReward.
			text = text + Trl.GetFormat("tMissionPirate_0", string.Empty + PiratesReward()) + "\n";
			if (ships.Length > 1)
			{
				ShipDataElement firstShip = ShipData.Get(ships[0]);
				ShipDataElement secondShip = ShipData.Get(ships[1]);
				text = text + Trl.Get("tShips") + ": " + ShipData.GetTypeName(ships[0]) + " (" + Trl.Get("tGuns") + ": " + firstShip.GetInitialTotalGunsCount() + "), ";
				text = text + ShipData.GetTypeName(ships[1]) + " (" + Trl.Get("tGuns") + ": " + secondShip.GetInitialTotalGunsCount() + ")";
			}
			else
			{
				ShipDataElement shipInfo = ShipData.Get(ships[0]);
				text = text + Trl.Get("tShip") + ": " + ShipData.GetTypeName(ships[0]);
				text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
			}
		}
		else if (type == eMission.smuggler)
		{
			// Both the cargo and its price depend only on area.
			eCargo smugglerCargo = Cargo.GetSmugglerCargo(area);
			text = Trl.Get("tMissionSmuggler") + " " + Cargo.GetName(smugglerCargo);
			text = text + ".\n\n" + Trl.Get("tMissionSmugglersPrice") + " " + Cargo.SellPriceSmuggler((int)smugglerCargo) + " " + Trl.Get("tMissionSmugglersEnd");
		}
		else if (type == eMission.captureShip)
		{
			text = Trl.Get("tJobCaptureShip") + "\n\n";
			ShipDataElement shipInfo = ShipData.Get(ships[0]);
			text = text + Trl.Get("tShip") + ": " + ShipData.GetTypeName(ships[0]);
			text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
		}
		else if (type == eMission.sideQuest)
		{
			text += SideQuestsManager.ActiveQuestJob_DescriptionText();
			text += "\n\n";
			// Lists each ship with its gun count, separated by commas. With one ship the singular
			// label is used, and with none no ship line is written.
			if (ships.Length > 0)
			{
				if (ships.Length > 1)
				{
					text = text + Trl.Get("tShips") + ": ";
					int count = ships.Length;
					for (int i = 0; i < count; i++)
					{
						ShipDataElement shipInfo = ShipData.Get(ships[i]);
						text = text + ShipData.GetTypeName(ships[i]) + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
						if (i + 1 < count)
						{
							text += ", ";
						}
					}
				}
				else
				{
					ShipDataElement shipInfo = ShipData.Get(ships[0]);
					text = text + Trl.Get("tShip") + ": " + ShipData.GetTypeName(ships[0]);
					text = text + " (" + Trl.Get("tGuns") + ": " + shipInfo.GetInitialTotalGunsCount() + ")";
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Sums four times each ship's hull and clamps the total to 200..1000. A hull of 30 gives 120,
	/// which is raised to 200. Hulls of 100 and 150 give 1000, which is kept at 1000.
	/// </summary>
	public virtual int PiratesReward()
	{
		int reward = 0;
		int[] shipIds = ships;
		int i = default(int);
		for (int count = shipIds.Length; i < count; i++)
		{
			int id = shipIds[i];
			reward += ShipData.Get(id).hull * 4;
		}
		return Mathf.Clamp(reward, 200, 1000);
	}

	public virtual void StartMission()
	{
		// Ships spawn near a random object tagged for enemies or cargo, flattened to y 0. Without
		// tagged objects, both positions fall back to (200, 0, 200).
		GameObject[] enemyStarts = GameObject.FindGameObjectsWithTag("Start_Enemy");
		GameObject[] cargoStarts = GameObject.FindGameObjectsWithTag("Start_Cargo");
		Vector3 enemyPosition = new Vector3(200f, 0f, 200f);
		Vector3 cargoPosition = enemyPosition;
		if (enemyStarts != null && enemyStarts.Length > 0)
		{
			enemyPosition = enemyStarts[UnityEngine.Random.Range(0, enemyStarts.Length)].transform.position;
			enemyPosition.y = 0f;
		}
		if (cargoStarts != null && cargoStarts.Length > 0)
		{
			cargoPosition = cargoStarts[UnityEngine.Random.Range(0, cargoStarts.Length)].transform.position;
			cargoPosition.y = 0f;
		}
		int index = 0;
		// Enemies face 0 or 180 degrees at random; attackTown always uses 0.
		int rotation = 180 * UnityEngine.Random.Range(0, 2);
		if (type == eMission.attackTown)
		{
			rotation = 0;
		}
		int randomCount = UnityEngine.Random.Range(5, 12);
		int halfCount = 0;
		// This is picked once, so all pirate-overridden ships in this mission share one party.
		eParty pirateParty = Party.GetRandomPirateParty();
		if (ships != null)
		{
			// Military ships are lined up along x at (halfCount - index) * 40. With 3 ships,
			// halfCount is 1 and the offsets are 40, 0 and -40, centered on the start point.
			halfCount = ships.Length / 2;
		}
		if (ships != null)
		{
			int[] shipIds = ships;
			int i = default(int);
			for (int count = shipIds.Length; i < count; i++)
			{
				int shipId = shipIds[i];
				Manifest manifest = new Manifest();
				manifest.Init(eManifest.ship, shipId);
				// Cargo ships are detected by ID, not by mission type. Index counts every ship, so
				// cargo offsets of (index - 1) * 15 share the same counter as the enemy line.
				if (ShipData.IsCargo(shipId))
				{
					Vector3 spawnPosition = cargoPosition + new Vector3((float)((index - 1) * 15), 0f, UnityEngine.Random.Range(-15f, 15f));
					manifest.SpawnShip(spawnPosition, UnityEngine.Random.Range(0f, 360f));
					// Cargo ships stay in place under a white flag, with a hold expanded by 2000.
					manifest.ship.SetParty(eParty.whiteFlag);
					manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
					manifest.hold.ExpandBy(2000);
					if (Player.task > 4)
					{
						// fireParty is set before the barrels are instantiated. Two barrels go
						// close to the ship and eight more within 200 units on each axis.
						BarrelTrap.fireParty = eParty.whiteFlag;
						GameObject barrel = (GameObject)UnityEngine.Object.Instantiate(BarrelTrap.Prefab(), spawnPosition + new Vector3(UnityEngine.Random.Range(5f, 10f), 0f, UnityEngine.Random.Range(-20f, 20f)), UnityEngine.Random.rotation);
						barrel.SendMessage("NoFly");
						barrel = (GameObject)UnityEngine.Object.Instantiate(BarrelTrap.Prefab(), spawnPosition + new Vector3(UnityEngine.Random.Range(-40f, 40f), 0f, UnityEngine.Random.Range(30f, 50f)), UnityEngine.Random.rotation);
						barrel.SendMessage("NoFly");
						for (int j = 0; j < 8; j++)
						{
							barrel = (GameObject)UnityEngine.Object.Instantiate(BarrelTrap.Prefab(), spawnPosition + new Vector3(UnityEngine.Random.Range(-200f, 200f), 0f, UnityEngine.Random.Range(-200f, 200f)), UnityEngine.Random.rotation);
							barrel.SendMessage("NoFly");
						}
					}
				}
				else
				{
					// Party is set after spawning and may be replaced below for pirate ships.
					manifest.AddRandomUpgrades();
					manifest.SpawnShip(enemyPosition + new Vector3((float)((halfCount - index) * 40), 0f, 0f), rotation);
					manifest.ship.SetParty(party);
					if (type == eMission.intercept)
					{
						manifest.ship.radarColor = 3;
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.cargo);
						manifest.hold.FillMerchant();
					}
					else if (type == eMission.slaveShip)
					{
						manifest.ship.radarColor = 3;
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.cargo);
						manifest.hold.FillMerchant();
						manifest.ship.SetSlaveShip(true);
					}
					else if (type == eMission.smuggler)
					{
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
					}
					else if (type == eMission.helpMerchant)
					{
						// Ship 0 is the merchant to protect. The rest become pirates of a random
						// pirate party but keep the color of the mission party.
						if (index == 0)
						{
							manifest.ship.radarColor = 5;
							manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.cargo);
							manifest.hold.FillMerchant();
						}
						else
						{
							manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
							manifest.ship.SetColor(GetMilitaryColor(party));
							manifest.ship.SetParty(Party.GetRandomPirateParty());
							manifest.hold.FillMilitary();
						}
					}
					else if (type == eMission.fight || type == eMission.meetPirates || type == eMission.meetPatrol)
					{
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.hold.FillMilitary();
					}
					else if (type == eMission.fightForBase || type == eMission.attackTown || type == eMission.siege)
					{
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attack);
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.hold.FillMilitary();
					}
					else if (type == eMission.protectTown)
					{
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attack);
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.hold.FillMilitary();
					}
					else if (type == eMission.killPirates)
					{
						// Replaces the location party from Generate with the single pirateParty
						// picked above.
						manifest.ship.SetParty(pirateParty);
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.hold.FillMilitary();
					}
					else if (type == eMission.taxShip)
					{
						// Ship 0 is the tax ship, with its hold filled by FillTaxShip; the others
						// escort it.
						if (index == 0)
						{
							manifest.ship.radarColor = 3;
							manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.cargo);
							manifest.hold.FillTaxShip();
						}
						else
						{
							manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attack);
							manifest.ship.SetColor(GetMilitaryColor(party));
							manifest.hold.FillMilitary();
						}
					}
					else if (type == eMission.captureShip)
					{
						manifest.ship.SetParty(pirateParty);
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.ship.radarColor = 3;
						manifest.hold.FillMilitary();
					}
					else if (type == eMission.sideQuest)
					{
						manifest.ship.gameObject.SendMessage("SetBehaviour", SideQuestsManager.ActiveQuestJob_GetMissionEnemyAIBehaviour());
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.hold.FillMilitary();
					}
					else if (index == 0)
					{
						// This is the fallback branch, reached by convoy and any other type not
						// named above. Ship 0 is the escorted merchant, and later ships, in the
						// else below, are escorts.
						manifest.ship.radarColor = 3;
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.cargo);
						manifest.hold.FillEscortedMerchant();
					}
					else
					{
						manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
						manifest.ship.SetColor(GetMilitaryColor(party));
						manifest.hold.FillMilitary();
					}
				}
				index++;
			}
		}
		// Loads one prefab per type from Resources; convoy and taxShip share the convoy prefab. A
		// type with no entry loads nothing, and Unity's null check then skips instantiation.
		GameObject missionPrefab = null;
		if (type == eMission.cargo)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_Cargo");
		}
		else if (type == eMission.intercept)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_Intercept");
		}
		else if (type == eMission.slaveShip)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_SlaveShip");
		}
		else if (type == eMission.fight)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_kill_all");
		}
		else if (type == eMission.meetPatrol)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_meet_patrol");
		}
		else if (type == eMission.meetPirates)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_meet_pirates");
		}
		else if (type == eMission.killPirates)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_kill_pirates");
		}
		else if (type == eMission.fightForBase)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_attack_base");
		}
		else if (type == eMission.siege)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_siege");
		}
		else if (type == eMission.attackTown)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_attack_town");
		}
		else if (type == eMission.protectTown)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_protect_town");
		}
		else if (type == eMission.convoy)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_Convoy");
		}
		else if (type == eMission.taxShip)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_Convoy");
		}
		else if (type == eMission.smuggler)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_Smuggler");
		}
		else if (type == eMission.helpMerchant)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_helpMerchant");
		}
		else if (type == eMission.captureShip)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_captureShip");
		}
		else if (type == eMission.sideQuest)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_sideQuest");
		}
		else if (type == eMission.multiplayer)
		{
			missionPrefab = (GameObject)Resources.Load("Area/Mission_Multiplayer");
		}
		if (missionPrefab)
		{
			UnityEngine.Object.Instantiate(missionPrefab);
		}
	}

	/// <summary>
	/// Writes type, area, party, ship count and each ID, with every value followed by a comma. Type
	/// 3, area 5, party 2 and ships {100, 100} give "3,5,2,2,100,100,". Null ships write a count of
	/// 0.
	/// </summary>
	public virtual string GetSaveString()
	{
		string text = string.Empty;
		int value = (int)type;
		text = text + value + ",";
		text = text + area + ",";
		value = (int)party;
		text = text + value + ",";
		if (ships != null)
		{
			text = text + ships.Length + ",";
			int[] shipIds = ships;
			int i = default(int);
			for (int count = shipIds.Length; i < count; i++)
			{
				value = shipIds[i];
				text = text + value + ",";
			}
		}
		else
		{
			text += "0,";
		}
		return text;
	}

	public virtual void LoadFromString(string str)
	{
		// Reads the fields in the order GetSaveString writes them. The empty entry after the
		// trailing comma is never read, because the loop stops at the count.
		string[] parts = str.Split(new char[1]
		{
			","[0]
		});
		type = (eMission)int.Parse(parts[0]);
		area = int.Parse(parts[1]);
		party = (eParty)int.Parse(parts[2]);
		int count = int.Parse(parts[3]);
		// A count of 0 yields an empty array, not null, so a saved null ships list comes back
		// empty.
		ships = new int[count];
		for (int i = 0; i < count; i++)
		{
			ships[i] = int.Parse(parts[4 + i]);
		}
	}

	/// <summary>
	/// Uses a random value in 0..999, so parties without a fixed color get one of five colors at
	/// random.
	/// </summary>
	public static int GetMilitaryColor(eParty party)
	{
		return GetMilitaryColor(party, UnityEngine.Random.Range(0, 1000));
	}

	public static int GetMilitaryColor(eParty party, int rand)
	{
		// The default is rand % 5, which is 0..4 for non-negative rand; 997 gives 2. The listed
		// nations get fixed colors, with usa sharing 2 with denmark and portugal sharing 1 with
		// british.
		int result = rand % 5;
		switch (party)
		{
		case eParty.french:
			result = 0;
			break;
		case eParty.british:
			result = 1;
			break;
		case eParty.denmark:
			result = 2;
			break;
		case eParty.netherland:
			result = 3;
			break;
		case eParty.spain:
			result = 4;
			break;
		case eParty.usa:
			result = 2;
			break;
		case eParty.portugal:
			result = 1;
			break;
		}
		return result;
	}
}
