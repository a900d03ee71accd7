/*
 * Holds the building economy: price tables indexed by eBuilding, build prerequisites, costs,
 * output rates, and the weekly processing that turns elapsed days into cargo or gold. Costs and
 * level caps read Player state such as the area and owned upgrades. Construct stamps b_day with
 * the current day, so Progress and Process count seven-day cycles from that day. Process pays out
 * and moves b_day forward only by whole weeks.
 */
using UnityEngine;

[System.Serializable]
public class BData : MonoBehaviour
{
	[System.NonSerialized]
	public static int[]	bPrice = new int[] {100,150,200,150,200,250,300,200,400,500,600, 220, 500,1,1,1};
	[System.NonSerialized]
	public static int[]	uPrice = new int[] {100,100,150,100,150,200,300,300,400,500,600, 170, 500,1,1,1};
	/// <summary>
	/// The last three entries, indices 13 to 15, are flagged, so BCost and UCost return 1 for them
	/// before any multiplier is applied.
	/// </summary>
	[System.NonSerialized]
	public static bool[]	uRubinPrice = 				new bool[] {false,false,false,false,false,false,false, false, false, false, false 	,false	,false ,true, true, true};
	/// <summary>
	/// Each entry is the building that must exist first. The entry eBuilding.num means there is no
	/// prerequisite.
	/// </summary>
	[System.NonSerialized]
	public static eBuilding[]	prevRequired = {	eBuilding.num, 			// Warehouse
													eBuilding.Warehouse, 	// Shipyard
													eBuilding.Shipyard,  	// Lumbermill
													eBuilding.Warehouse,  	// Farm
													eBuilding.Farm,  		// Sailmaker
													eBuilding.Warehouse,  	// Rummaker
													eBuilding.Rummaker,  	// Tavern
													eBuilding.Warehouse,  	// Shop
													eBuilding.Warehouse,  	// Church
													eBuilding.Warehouse,  	// Brothel
													eBuilding.Warehouse,  	// Casino
													eBuilding.Shipyard, 	// Forge
													eBuilding.Warehouse,  	// Fort
													eBuilding.Warehouse,  	// Lighthouse
													eBuilding.Shop, 		// MerchantGuild
													eBuilding.Shipyard, 	// ConstructionOffice
													eBuilding.num };
	
	public static float CostMul()
	{
		float cost;
		// Areas with extra base reward keep the base price. Other areas add 25% per area index, so
		// area 2 gives 1.5.
		if(Player.IsExtraBaseReward(Player.area))
			cost = 1.0f;
		else
		{
			cost = 1.0f + (Player.area * 0.25f);
		}
		return cost;
	}
	
	public static int BCost(eBuilding id)
	{
		if(uRubinPrice[(int)id]) return 1;
		// Upgrade 14 replaces the area multiplier with a flat 0.75. A base price of 200 costs 300
		// in area 2, or 150 with the upgrade.
		return (int)((!Player.upgrade.Has(14))? bPrice[(int)id] * CostMul(): bPrice[(int)id] * 0.75f);
	}
	
	public static int UCost(eBuilding id, int l)
	{
		if(uRubinPrice[(int)id]) return 1;
		// Each level above 1 adds about 80% of the base price. At level 1, a base of 150 in area 2
		// costs 150 * 1.5 = 225.
		int cost = (int)(uPrice[(int)id] * (1 + (l - 1) * 0.8f));
		return (int)((Player.upgrade.Has(14))? cost * 0.75f: cost * CostMul()  );
	}
	
	public static string GetName (eBuilding type) 
	{
		string s = string.Empty;
		switch(type)
		{
			case eBuilding.Warehouse:
				s = Trl.Get("tWarehouse");
				break;
			
			case eBuilding.Lumbermill:
				s = Trl.Get("tLumbermill");
				break;
			
			case eBuilding.Rummaker:
				s = Trl.Get("tRummaker");
				break;
			
			case eBuilding.Sailmaker:
				s = Trl.Get("tSailmaker");
				break;
			
			case eBuilding.Farm:
				s = Trl.Get("tFarm");
				break;
			
			case eBuilding.Tavern:
				s = Trl.Get("tTavern");
				break;
			
			case eBuilding.Shipyard:
				s = Trl.Get("tShipyard");
				break;
			
			case eBuilding.Shop:
				s = Trl.Get("tShop");
				break;
			
			case eBuilding.Church:
				s =  Trl.Get("tChurch");
				break;
			
			case eBuilding.Brothel:
				s = Trl.Get("tBrothel");
				break;
			
			case eBuilding.Casino:
				s = Trl.Get("tCasino");
				break;
			
			case eBuilding.Forge:
				s = Trl.Get("tForge");
				break;
			
			case eBuilding.Fort:
				s = Trl.Get("tFort");
				break;

			case eBuilding.Lighthouse:
				s = Trl.Get("tLighthouse");
				break;
			
			case eBuilding.MerchantGuild:
				s = Trl.Get("tMerchantGuild");
				break;
			
			case eBuilding.ConstructionOffice:
				s = Trl.Get("tConstructionOffice");
				break;
		}
		return 	s;
	}
	
	public static eBuilding PrevRequired(eBuilding id)
	{
		// Ids beyond the table map to eBuilding.num, which means there is no prerequisite.
		return (eBuilding)( (int)id < prevRequired.Length? (int)prevRequired[(int)id]: (int)eBuilding.num);
	}
	
	public static bool CanUpgrade(eBuilding id, int l)
	{
		// The cap depends only on upgrades. Levels below 3 can be upgraded by default, below 5
		// with upgrade 23, and below 6 with upgrade 27, which takes priority.
		return (!Player.upgrade.Has(27))? (!Player.upgrade.Has(23))? 
			l < 3: l < 5: l < 6;
	}
	
	public static void Upgrade (Manifest m)
	{
		m.b_level++;
		// Each warehouse level adds 3000 units of hold capacity.
		if(m.typeID == (int)eBuilding.Warehouse)
			m.hold.ExpandBy(3000);
	}
	
	public static Manifest Construct(eBuilding id)
	{
		Manifest m = new Manifest();
		m.Init(eManifest.building,(int)id);
		m.b_level = 1;
		m.b_day = Player.day;
		if(m.typeID == (int)eBuilding.Warehouse)
		{
			m.hold.Init(3000);
			// Очищаем склад добавленный при создании
			m.hold.Clear();
		}
		return m;
	}
	
	public static void Demolish(Manifest m)
	{
		m.b_level = 0;
		// Setting the area to -1 detaches the building from any base.
		m.area = -1;
	}
	
	public static int Production(eBuilding type)
	{
		// Types not listed here, such as Warehouse, Shipyard and Fort, default to 1.
		int prod = 1;
		
		switch(type)
		{
			case eBuilding.Lumbermill:
				prod = 2;
				break;
			
			case eBuilding.Rummaker:
				prod = 2;
				break;
				
			case eBuilding.Sailmaker:
				prod = 2;
				break;
			
			case eBuilding.Farm:
				prod = 2;
				break;
			
			case eBuilding.Tavern:
				prod = 10;
				break;
			
			case eBuilding.Shop:
				prod = 5;
				break;
			
			case eBuilding.Church:
				prod = 3;
				break;
			
			case eBuilding.Brothel:
				prod = 12;
				break;
			
			case eBuilding.Casino:
				prod = 15;
				break;
			
			case eBuilding.Forge:
				prod = 50;
				break;
			
			case eBuilding.Lighthouse:
				prod = 15;
				break;	
			
			case eBuilding.MerchantGuild:
				prod = 5;
				break;
			
			case eBuilding.ConstructionOffice:
				prod = 10;
				break;
		}
		
		return prod;
	}
	
	public static int Production(Manifest m)
	{
		// Merchant Guild adds 3 per level above 1, so level 3 gives 5 + 6 = 11. Construction
		// Office scales linearly as 10 * level. Other buildings get base * (0.5 + 0.5 * level), so
		// a level 3 Tavern makes 10 * 2 = 20.
		if(m.typeID == (int)eBuilding.MerchantGuild)
			return Production((eBuilding)m.typeID)+(m.b_level-1)*3;
		else
		if(m.typeID == (int)eBuilding.ConstructionOffice)
			return Production((eBuilding)m.typeID)*(int)m.b_level;
		else
			return (int)(Production((eBuilding)m.typeID)*(0.5f+m.b_level*0.5f));
	}
	
	public static int ProdAmountOfType (Manifest m, int type)
	{
		// This returns Production(m) only when the building's output matches the asked type. Gold
		// buildings match tGold. Merchant Guild and Construction Office always give 0.
		return (m.typeID == (int)eBuilding.Lumbermill && type == (int)eCargo.wood)? Production(m):
			(m.typeID == (int)eBuilding.Sailmaker && type == (int)eCargo.sailCloth)? Production(m):
			(m.typeID == (int)eBuilding.Farm && type == (int)eCargo.cotton)? Production(m):
			(m.typeID == (int)eBuilding.Rummaker && type == (int)eCargo.rum)? Production(m):
			(m.typeID == (int)eBuilding.Tavern && type == (int)eCargo.tGold)? Production(m):
			(m.typeID == (int)eBuilding.Shop && type == (int)eCargo.tGold)? Production(m):
			(m.typeID == (int)eBuilding.Church && type == (int)eCargo.tGold)? Production(m):
			(m.typeID == (int)eBuilding.Brothel && type == (int)eCargo.tGold)? Production(m):
			(m.typeID == (int)eBuilding.Casino && type == (int)eCargo.tGold)? Production(m):
			(m.typeID == (int)eBuilding.Forge && type == (int)eCargo.ball)? Production(m):
			(m.typeID == (int)eBuilding.Lighthouse && type == (int)eCargo.tGold)? Production(m):
			0;
	}
	
	public static int Progress (Manifest m)
	{
		// This is the integer percentage of one seven-day cycle: 3 days elapsed gives 300 / 7 =
		// 42.
		return 100 * (Player.day-m.b_day) / 7;
	}
	
	public static bool IsCargoProducedInBuilding (eCargo type)
	{
		return (type == eCargo.wood || type == eCargo.rum || type == eCargo.sailCloth || type == eCargo.cotton || type == eCargo.ball)? true: false;
	}
	
	public static int Process (Manifest m)
	{
		// These six building types never produce here, so Process returns 0 for them at once.
		if(	m.typeID != (int)eBuilding.Warehouse && 
			m.typeID != (int)eBuilding.Shipyard &&
			m.typeID != (int)eBuilding.Fort &&
			m.typeID != (int)eBuilding.Lighthouse &&
			m.typeID != (int)eBuilding.MerchantGuild &&
			m.typeID != (int)eBuilding.ConstructionOffice)
		{
			// A b_day in the future is pulled back to today, so the week count cannot go negative.
			if(m.b_day > Player.day)
				m.b_day = Player.day;
			int productionDays	= 7;
			// Only whole weeks count. After 17 days, 2 weeks are paid and b_day advances by 14,
			// which carries the remaining 3 days into the next call.
			int numProductionDay = (Player.day - m.b_day)/productionDays;
			if(numProductionDay >= 1)
			{
				int production = numProductionDay*Production(m);
				Manifest warehouse = Player.GetWarehouseManifestInThisBase();
				if(warehouse == null)
				{
					Debug.LogError("Warehouse not found in area: " + Player.area);
					return 0;
				}
				else
				{
					// The weeks are counted as paid only once a warehouse takes them.
					m.b_day += productionDays*numProductionDay;
					eCargo cargo = eCargo.num;
					switch(m.typeID)
					{
						case (int)eBuilding.Lumbermill:
							
							cargo = eCargo.wood;
							break;
						
						case (int)eBuilding.Rummaker:
							cargo = eCargo.rum;
							break;
							
						case (int)eBuilding.Sailmaker:
							cargo = eCargo.sailCloth;
							break;
						
						case (int)eBuilding.Farm:
							cargo = eCargo.cotton;
							break;
						
						case (int)eBuilding.Forge:
							{
								int fortLevel = Player.GetFortLevel(m.area);
								// A forge in an area with any fort makes half its output, rounded
								// down.
								if(fortLevel > 0)
									production /= 2;
								cargo = eCargo.ball;
							}
							break;
					}
					// Only goods buildings set cargo, so gold buildings never take this branch.
					// Auto-selling also needs a merchant guild, a shop and the warehouse's
					// per-cargo auto flag.
					if(cargo != eCargo.num && Player.GetMerchantGuildManifestInThisBase()!=null && Player.GetShopManifestInThisBase()!=null && warehouse.hold != null && warehouse.hold.GetMerchantAuto((int)cargo))
					{
						// On this branch the cargo is not stored. The sale value is returned
						// instead, and the caller must credit that gold.
						int m_gold = Cargo.SellPrice((int)cargo)*production;
						
						Player.AddInfoMerchantsAutoCargo(cargo, production);
						
						Player.RaiseChangesCounter();
						return m_gold;
					}
					else
					{
						switch(m.typeID)
						{
							case (int)eBuilding.Lumbermill:
							case (int)eBuilding.Farm:
							case (int)eBuilding.Sailmaker:
							case (int)eBuilding.Rummaker:
							case (int)eBuilding.Forge:
								warehouse.hold.Add(cargo, production);
								break;

							case (int)eBuilding.Tavern:
							case (int)eBuilding.Shop:
							case (int)eBuilding.Church:
							case (int)eBuilding.Brothel:
							case (int)eBuilding.Casino:
							case (int)eBuilding.Lighthouse:
								Player.AddGold(production); 
								break;
						}
						Player.RaiseChangesCounter();
					}
				}
			}
		}
		// Direct deposits and every non-paying case return 0.
		return 0;
	}
	
	public static int GetShipyardRecycleCargoCount( Manifest m, eCargo item, int count )
	{
		int recycleCount = count;
		if(m.type == eManifest.building && m.typeID == (int)eBuilding.Shipyard)
		{
			if(m.b_level >= 2)
			{
				// Shipyards at level 2 and above add 10% per level above 1, with a minimum bonus
				// of level - 1. For 100 items at level 3, the bonus is 120 - 100 = 20, giving 120.
				// For 1 item at level 3, the bonus is 0, raised to 2, giving 3.
				int count_recycle	= count * (9 + m.b_level) / 10 - count;
				if(count_recycle < m.b_level - 1)
					count_recycle = m.b_level - 1;
				recycleCount = count + count_recycle;
			}
		}
		return recycleCount;
	}
}
