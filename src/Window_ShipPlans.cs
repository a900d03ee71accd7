/*
 * Lists the player's ship plans as rows of text columns and offers, per row, a build button, a
 * button to start development in a construction office, or an info button for a plan already in
 * development. OnEnable reads the plan array as pairs and clones the three template buttons down
 * the scroller. The clones are kept in tmpB so that OnDisable can destroy them.
 * AddToConstructionOffice computes an offer into the private fields, hides the window and opens a
 * message box. Its callback, OnAddConstructionOfficeInfoResult, charges the player from those
 * fields and shows the window again, which rebuilds every row.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Window_ShipPlans : MonoBehaviour
{
	public TextMesh descriptionText;
	public TextMesh sailText;
	public TextMesh hullText;
	public TextMesh crewText;
	public TextMesh cannonText;
	public TextMesh cargoText;
	public TextMesh nameText;
	public TextMesh shipsText;
	
	public GameObject button;
	public GameObject buttonStartConstructionOffice;
	public GameObject buttonConstructionOfficeInfo;
	public GameObject scroller;
	public float spaceY = 0.9f;
	
	/// <summary>
	/// Holds the clones made by OnEnable; OnDisable destroys and clears them, so each enable starts
	/// from an empty list and no row is doubled.
	/// </summary>
	private List<GameObject> tmpB = new List<GameObject>();

	/// <summary>
	/// These three hold the last offer computed by AddToConstructionOffice and are read only by the
	/// confirm callback, so they must be set before the message box opens.
	/// </summary>
	private int currConstructionOfficeId;
	private int currConstructionOfficeCost;
	private int currConstructionOfficePercentPerDay;

	/// <summary>
	/// Default used when GameConfig has no override of the same name.
	/// </summary>
	[System.NonSerialized] public static float constructionOfficeShipCostMul = 2.0f; //config
	[System.NonSerialized] public static float constructionOfficeDaysMulTier = 7.0f; //config

	//Main
	public virtual void OnEnable()
	{		
		descriptionText.text = Trl.Get("tShipPlansDescription") + "\n" + Trl.Get("tShipPlansDescription2");
		nameText.text = string.Empty;
		shipsText.text = string.Empty;
		sailText.text = string.Empty;
		hullText.text = string.Empty;
		crewText.text = string.Empty;
		cannonText.text = string.Empty;
		cargoText.text = string.Empty;
		// Flat pairs: an even index holds a ship type id, the next one the percent of that plan
		// known, where 100 means complete; fewer than two entries means no plans.
		int[] sp = Player.GetShipPlans();
		if(sp == null || sp.Length < 2)
		{
			button.SetActive(false);
			buttonStartConstructionOffice.SetActive(false);
			buttonConstructionOfficeInfo.SetActive(false);
		}
		else
		{
			Manifest mSY = null;
			Manifest mCO = null;

			float buildPriceMul = 1.0f;
			bool shipyardFound = false;
			if(Player.IsInBase())
			{
				mSY = Player.GetShipyardManifestInThisBase();
				mCO = Player.GetConstructionOfficeManifestInThisBase();

				if(mSY != null)
				{
					// Lowers the price by 5% per shipyard level, e.g. level 1 gives 1.0 and level
					// 3 gives 0.9; without a shipyard it stays 1.0 and no build button appears.
					buildPriceMul = 1.05f - (mSY.b_level * 0.05f);
					shipyardFound = true;
				}
			}

			Vector3 v = button.transform.position;
			Vector3 v2 = buttonStartConstructionOffice.transform.position;
			Vector3 v3 = buttonConstructionOfficeInfo.transform.position;
			// Negative, so each row steps down by spaceY scaled to the UI.
			float _spaceY = (-1.0f * spaceY * MUI_data.scale);
			// Templates are switched on so clones start active, then switched off again after the
			// loop.
			button.SetActive(true);
			buttonStartConstructionOffice.SetActive(true);
			buttonConstructionOfficeInfo.SetActive(true);

			for(int i = 0; i < sp.Length; i += 2)
			{
				ShipDataElement sd = ShipData.Get(sp[i]);
				if(!sd)
				{
					// A missing ship type still uses up a row, with an empty line in each text
					// column, so the clone rows stay level with the other columns.
					v.y += _spaceY;
					nameText.text += "\n";
					shipsText.text += "\n";
					crewText.text += "\n";
					hullText.text += "\n";
					cannonText.text += "\n";
					cargoText.text += "\n";
					continue;
				}
				
				nameText.text += ShipData.GetClassName(sd.type);
				nameText.text += "\n";
				int price = (int)(sd.GetBuildPrice() * buildPriceMul);

				GameObject inst;
				// Build needs a shipyard, enough gold and a complete plan; otherwise development
				// can start only for an incomplete plan, with an office here and nothing in
				// development for this plan or this area.
				if(shipyardFound && Player.GetGold() >= price && sp[i+1] >= 100)
				{
					inst = (GameObject)Instantiate(button, v, button.transform.rotation);
					inst.SendMessage("MUI_SetParam", sp[i]);
					inst.transform.localScale = inst.transform.localScale * MUI_data.scale;
					inst.transform.parent = scroller.transform;
					tmpB.Add(inst);

					shipsText.text += "\n";
				}
				else if(sp[i+1] < 100 && mCO != null && !Player.HaveShipPlanInDevelopment(sp[i]) && !Player.HaveShipPlanInDevelopmentInCurrentArea())
				{	
					inst = (GameObject)Instantiate(buttonStartConstructionOffice, new Vector3(v2.x,v.y,v.z), button.transform.rotation);
					inst.SendMessage("MUI_SetParam", sp[i]);
					inst.SendMessage("MUI_SetFunction", "AddToConstructionOffice");
					((TextMesh)inst.GetComponentInChildren(typeof(TextMesh))).text = sp[i+1] + "%";
					inst.transform.localScale = inst.transform.localScale * MUI_data.scale;
					inst.transform.parent = scroller.transform;
					tmpB.Add(inst);

					shipsText.text += "\n";
				}
				else
				{	
					shipsText.text += sp[i+1] + "%\n";
					if(sp[i+1] < 100 && Player.HaveShipPlanInDevelopment(sp[i]))
					{
						inst = (GameObject)Instantiate(buttonConstructionOfficeInfo, new Vector3(v3.x,v.y,v.z), buttonConstructionOfficeInfo.transform.rotation);
						inst.SendMessage("MUI_SetParam", sp[i]);
						inst.transform.localScale = inst.transform.localScale * MUI_data.scale;
						inst.transform.parent = scroller.transform;
						tmpB.Add(inst);
					}
				}
				v.y += _spaceY;

				// The column held in crewText receives the computed price.
				crewText.text += price + "\n";
				hullText.text += sd.hull + "\n";
				cannonText.text += sd.GetTotalGunsCount(true, true) + "\n";
				cargoText.text += sd.cargo + "\n";
			}

			button.SetActive(false);
			buttonStartConstructionOffice.SetActive(false);
			buttonConstructionOfficeInfo.SetActive(false);
		}
	}

	//Main
	public virtual void OnDisable()
	{		
		for(int i = 0; i < tmpB.Count; i++) Destroy(tmpB[i]);
		tmpB.Clear();
	}

	//Main
	public virtual void BuildShip(int id)
	{
		Debug.Log("Build ship " + id);

		ShipDataElement sd = ShipData.Get(id);
		if(!sd) return;

		Manifest mSY = Player.GetShipyardManifestInThisBase();
		if(mSY == null) return;
		// Same multiplier as OnEnable, so the charge matches the shown price.
		float buildPriceMul = 1.05f - (mSY.b_level * 0.05f);
		int price = (int)(sd.GetBuildPrice() * buildPriceMul);

		Player.AddGold(-price);
		Player.CreateBoughtShip(id, string.Empty);
	}

	//Main
	public virtual void AddToConstructionOffice(int id)
	{
		int planId = Player.SearchShipPlan(id);
		if(planId < 0) return;
		int[] sp = Player.GetShipPlans();

		if(sp[planId+1] >= 100) return;
		if(Player.HaveShipPlanInDevelopment(id) || Player.HaveShipPlanInDevelopmentInCurrentArea()) return;
		Manifest m = Player.GetConstructionOfficeManifestInThisBase();
		if(m == null) return;

		// Percent still unknown, e.g. 40 known gives 60.
		float percentUnkown = 100 - sp[planId+1];

		float shipCostMul = constructionOfficeShipCostMul;
		float daysMulTier = constructionOfficeDaysMulTier;
		if(GameConfig.HaveConfigValue("ConstructionOfficeShipCostMul")) shipCostMul = GameConfig.GetConfigValueAsFloat("ConstructionOfficeShipCostMul");
		if(GameConfig.HaveConfigValue("ConstructionOfficeDaysMulTier")) daysMulTier = GameConfig.GetConfigValueAsFloat("ConstructionOfficeDaysMulTier");

		currConstructionOfficeId = id;
		currConstructionOfficeCost = (int)Mathf.Ceil(ShipData.Get(id).GetBuildPrice() * shipCostMul);
		currConstructionOfficeCost = (int)Mathf.Ceil(currConstructionOfficeCost * percentUnkown / 100);
		// E.g. price 1000, multiplier 2, 60 unknown, production 25: 2000, then 1200, then 900;
		// never below 1.
		currConstructionOfficeCost = (int)Mathf.Max(Mathf.Ceil(currConstructionOfficeCost * (100f-BData.Production(m)) / 100f), 1);

		int i = (int)Mathf.Ceil(ShipData.GetTierFromTypeID(id) * daysMulTier * percentUnkown / 100);
		// E.g. tier 3, multiplier 7, 60 unknown: ceil(12.6)=13, then with production 25
		// ceil(9.75)=10 days.
		i = (int)Mathf.Max(Mathf.Ceil(i * (100f-BData.Production(m)) / 100f), 1);
		currConstructionOfficePercentPerDay = (int)Mathf.Max(percentUnkown / i, 1);
		// Days are recounted from the truncated daily percent, e.g. 60 over 7 days gives 8 per day
		// and then 8 days.
		i = (int)Mathf.Ceil(percentUnkown / currConstructionOfficePercentPerDay);

		// Hidden while the message box is open; both callbacks enable it again.
		gameObject.SetActive(false);
		string txt;
		if(Player.GetGold() >= currConstructionOfficeCost)
		{
			txt = Trl.GetFormat("tShipPlansStartConstructionQuestion", currConstructionOfficeCost.ToString(),i.ToString());
			Mission_UI.MessageBoxNoTranslate(txt, true, new Mission_UI.BoolCallable(OnAddConstructionOfficeInfoResult), false, false);
		}
		else
		{
			txt = Trl.GetFormat("tShipPlansStartConstructionNoMoney", currConstructionOfficeCost.ToString(),i.ToString());
			Mission_UI.MessageBoxNoTranslate(txt, false, new Mission_UI.BoolCallable(OnCloseConstructionOfficeInfo), false, false);
		}
	}

	//Main
	public virtual void OnAddConstructionOfficeInfoResult(bool ret)
	{	
		if(ret)
		{
			Player.AddGold(-currConstructionOfficeCost);
			Player.AddShipPlanDevelopment(currConstructionOfficeId, currConstructionOfficePercentPerDay);
		}
		gameObject.SetActive(true);
	}

	//Main
	public virtual void ShowConstructionOfficeInfo(int id)
	{
		int planId = Player.SearchShipPlan(id);
		if(planId < 0) return;
		int[] sp = Player.GetShipPlans();

		if(!Player.HaveShipPlanInDevelopment(id)) return;
		int percentPerDay = Player.GetShipPlanInDevelopmentPercentPerDay(id);
		int areaId = Player.GetShipPlanInDevelopmentArea(id);
		// E.g. 70 known at 6 per day gives ceil(30/6)=5 days.
		int daysToEnd = (int)Mathf.Ceil((100f - sp[planId+1]) / percentPerDay);

		Location l = Map.GetLocation(areaId);
		string txt2 = string.Empty;
		// The area name stays empty if the location is not found.
		if(l) txt2 = l.lName;
			
		gameObject.SetActive(false);
		string txt = Trl.GetFormat("tShipPlansInDevelopmentFormat", txt2,daysToEnd.ToString());
		Mission_UI.MessageBoxNoTranslate(txt, false, new Mission_UI.BoolCallable(OnCloseConstructionOfficeInfo), false, false);
	}

	//Main
	public virtual void OnCloseConstructionOfficeInfo(bool ret)
	{
		gameObject.SetActive(true);
	}
}
