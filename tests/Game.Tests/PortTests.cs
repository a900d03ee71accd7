/*
 * Tests the port's windows (repairs, sale, scrapping, renaming, paint, skills, upgrades, the yard,
 * ship plans, the shop, skill point exchange, flags and dice) against the player's save data. Open
 * builds each window while inactive and fills its public TextMesh, GameObject and Renderer fields
 * with fresh objects, then activates it. Port and Town start a new game, add ships and run
 * ShipControl for one frame so the fleet is afloat; Build raises buildings to a level. Tests click
 * through SendMessage and check gold, manifests and shown texts, and NoErrors fails on any error
 * or exception that was logged.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PortTests : GameTest
{
	public override void Dispose()
	{
		// Place sets this static; clearing it keeps the next test from seeing this test's map.
		Map.locations = null;
		base.Dispose();
		// Mission_UI's statics are reset after the base teardown.
		ResetStatics(typeof(Mission_UI));
	}

	// A new game, and the scene's parties with their flags.
	static void NewGame()
	{
		Player.NewGame();
		// Fifty-one flag materials named Flag0 to Flag50, so a test can tell which flag a renderer
		// shows by its name.
		Open<Party>(p => p.flag = Enumerable.Range(0, 51).Select(i => new Material { name = "Flag" + i }).ToArray());
	}

	// The port scene's ShipControl puts the fleet here on the water.
	static Ship Afloat()
	{
		Make<ShipControl>();
		Engine.RunFrame();
		return ShipControl.GetShip();
	}

	// In this area, extra ships of these types joining the fleet first.
	static Ship Port(int area, params eShipType[] ships)
	{
		NewGame();
		Player.area = area;
		foreach (eShipType t in ships)
			Player.AddShip((int)t);
		return Afloat();
	}

	// The fleet sails from the home base to a town of the map.
	static Ship Town(eLocSize size = eLocSize.big)
	{
		NewGame();
		// The town is in area 101, so a ship bought there joins the fleet in area 101.
		Location town = Place(eLoc.town, 101);
		town.size = size;
		Player.SetNextLocation(town);
		Player.StartTrip();
		return Afloat();
	}

	// The map's only place.
	static Location Place(eLoc type, int area)
	{
		GameObject go = new GameObject("Place");
		// Kept inactive: only its data is used through Map.locations.
		go.SetActive(false);
		Location l = go.AddComponent<Location>();
		l.type = type;
		l.area = area;
		Map.locations = new[] { l };
		return l;
	}

	static void Build(eBuilding b, int level)
	{
		Manifest m = BData.Construct(b);
		Player.AddBuilding(m);
		// Construct gives the first level; Upgrade runs until the level is reached, and would loop
		// forever if it never raised b_level.
		while (m.b_level < level)
			BData.Upgrade(m);
	}

	// An object of the scene with a renderer and a collider, set up while inactive: each text,
	// object (a button) and renderer of its inspector gets one of its own, each list is empty,
	// then setup adds the rest.
	static T Open<T>(Action<T> setup = null) where T : MonoBehaviour
	{
		// Setup happens with the object inactive, so the window's own code first runs with every
		// field set. TextMesh fields get a new text, GameObject fields a new button and Renderer
		// fields a new MeshRenderer, all at the scene root. Null arrays become empty arrays, and
		// any other field keeps its value.
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		T w = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			f.SetValue(w, f.FieldType == typeof(TextMesh) ? Text() : f.FieldType == typeof(GameObject) ? Button()
				: f.FieldType == typeof(Renderer) ? Child(null, f.Name).AddComponent<MeshRenderer>()
				: f.FieldType.IsArray ? f.GetValue(w) ?? Array.CreateInstance(f.FieldType.GetElementType(), 0) : f.GetValue(w));
		// Setup runs last, so it can replace what the loop filled in.
		setup?.Invoke(w);
		go.SetActive(true);
		return w;
	}

	static GameObject Child(Component parent, string name = "Scroller")
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the scene root.
		go.transform.parent = parent ? parent.transform : null;
		return go;
	}

	static TextMesh Text(Component parent = null) => Child(parent, "Text").AddComponent<TextMesh>();

	static GameObject Button(string function = "", Component parent = null)
	{
		GameObject go = Child(parent, "Button");
		go.AddComponent<MeshRenderer>();
		// The function names the message that a Click on the button sends.
		go.AddComponent<MUI_Button>().function = function;
		return go;
	}

	// A close button hides its window.
	static GameObject Close(GameObject window) => Open<MUI_click_ShowHideObjects>(c => c.hide = new[] { window }).gameObject;

	// The row buttons a list clones into its scroller.
	static GameObject[] Rows(GameObject scroller) => scroller.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();

	static void NoErrors()
	{
		// Only errors and exceptions fail the test; they are joined as the failure message.
		string errors = string.Join("\n", Debug.lines.Where(l => l.Key == LogType.Error || l.Key == LogType.Exception).Select(l => l.Value));
		Assert.True(errors.Length == 0, errors);
	}

	[Fact]
	public void ShipyardRepairsOneUnitOrAllWithItsDiscount()
	{
		Manifest m = Port(0).manifest;
		Build(eBuilding.Shipyard, 2);
		m.hull = 30;
		m.hullLeft = 36;
		m.sail = 20;
		m.SetGuns(0, 2);
		Player.SetGold(1000);
		Ship_UI_Repairs r = Open<Ship_UI_Repairs>();
		// Hull 30, hull left 36, full 40; guns 6 of 8.
		Assert.Equal("Hull  30/36/40 Guns  6/8", r.statusHull.text + " " + r.statusGuns.text);

		r.SendMessage("OnRepairHull");
		// One unit of hull costs 8 gold: 1000 becomes 992.
		Assert.Equal(new[] { 992, 31 }, new[] { Player.GetGold(), m.hull });
		// 13 hull at 8, 10 sails at 6 and 2 guns at 40, less the level 2 shipyard's 20%.
		Assert.Equal("Full repair: 244 - 48", r.fullRepairPrice.text);
		r.SendMessage("OnFullRepair");
		// 992 - 196 = 796 gold left.
		Assert.Equal(992 - 244 + 48, Player.GetGold());
		// Both hull values, both sail values and all eight guns are full again.
		Assert.Equal(new[] { 40, 40, 30, 30, 8 }, new[] { m.hull, m.hullLeft, m.sail, m.sailBack, m.GetTotalGunsCount() });
		// The price line empties once nothing is left to repair.
		Assert.Equal(string.Empty, r.fullRepairPrice.text);
		NoErrors();
	}

	[Fact]
	public void AFullRepairBeyondTheGoldRepairsWhatItPaysFor()
	{
		Manifest m = Port(0).manifest;
		Build(eBuilding.Shipyard, 3);
		m.hull = 20;
		m.sail = 10;
		Player.SetGold(100);
		Ship_UI_Repairs r = Open<Ship_UI_Repairs>();
		// 280 less 84 is more than 100: no discount, a unit of hull and of sails in turn at full price.
		r.SendMessage("OnFullRepair");
		// 100 gold buys units in turn: 7 of hull at 8 and 7 of sails at 6 cost 98, leaving 2; hull
		// 20 becomes 27 and sails 10 become 17.
		Assert.Equal(new[] { 2, 27, 17 }, new[] { Player.GetGold(), m.hull, m.sail });
		Player.SetGold(5);
		r.SendMessage("OnRepairHull");
		// 5 gold is less than a unit of hull, so nothing changes.
		Assert.Equal(new[] { 5, 27 }, new[] { Player.GetGold(), m.hull });
	}

	[Fact]
	public void AShipIsSoldScrappedForWoodAndClothAndRenamedForGold()
	{
		Port(0, eShipType.brig, eShipType.xebec);
		Manifest[] fleet = Player.GetShipsManifestsInArea(0);
		Build(eBuilding.Shipyard, 2);
		fleet[1].hull = 45;
		ShipControl.SelectShip(fleet[1].ship);
		Ship_UI_SellShip sell = Open<Ship_UI_SellShip>(w => w.buttonClose = Close(w.gameObject));
		// Half the price of 3300, less the quarter of her hull she lost.
		Assert.Equal("Price: 1237", sell.textPrice.text);
		// 1650 less a quarter is 1237.5, shown and paid as 1237.
		sell.SendMessage("OnSellShip");
		Assert.Equal(Player.startGold + 1237, Player.GetGold());
		Assert.DoesNotContain(fleet[1], Player.GetShipsManifestsInArea(0));
		Assert.False(sell.gameObject.activeSelf);

		ShipControl.SelectShip(fleet[2].ship);
		Ship_UI_Recycle scrap = Open<Ship_UI_Recycle>(w => w.buttonClose = Close(w.gameObject));
		// A level 2 shipyard gets a tenth more out of her.
		Assert.Equal("50+5 32+3", scrap.valueWood.text + " " + scrap.valueSailcloth.text);
		scrap.SendMessage("OnRecycle");
		CargoHold warehouse = Player.GetWarehouseManifestInThisBase().hold;
		// The warehouse gets the wood and sailcloth with the bonus, and 28 cannon.
		Assert.Equal(new[] { 55, 35, 28 }, new[] { warehouse.GetCount(eCargo.wood), warehouse.GetCount(eCargo.sailCloth), warehouse.GetCount(eCargo.cannon) });
		Assert.Equal(new[] { fleet[0] }, Player.GetShipsManifestsInArea(0));

		Ship_UI_Rename rename = Open<Ship_UI_Rename>(w => w.inputName = Open<MUI_InputText>());
		Assert.Equal("Renaming a ship costs 50 gold.", rename.infoText.text);
		// The "/" becomes a space and the name is cut to 16 characters: "Sea Wolf of the ".
		rename.inputName.text = "Sea/Wolf of the Seven Seas";
		rename.SendMessage("OnRename");
		Assert.Equal("Sea Wolf of the ", fleet[0].myName);
		// The 50 gold for renaming is taken from the sale's gold.
		Assert.Equal(Player.startGold + 1237 - 50, Player.GetGold());
		NoErrors();
	}

	[Fact]
	public void TheShipAndHerSailSymbolAreRepaintedAndKept()
	{
		Ship ship = Port(0);
		Texture anchor = new Texture();
		Ship_UI_Repaint paint = Open<Ship_UI_Repaint>(w =>
		{
			w.palettes = new[] { new Material(), new Material() };
			w.palettes[0].SetColor("_Color2", Color.green);
			w.palettes[1].SetColor("_Color1", Color.black);
			// One swatch per palette, each under the window.
			w.swatches = w.palettes.Select(p => Open<Ship_UI_Repaint_Color>(s => s.transform.parent = w.transform)).ToArray();
			w.symbolPacks = new[]
			{
				new SailSymbolsPack { symbols = new[] { new SailSymbol { texture = anchor, defaultColor1 = Color.white } } },
				new SailSymbolsPack { type = eSpecial.sailSymbolsPremium1, symbols = new[] { new SailSymbol() } }
			};
		});
		// The hull's first colour from the second palette.
		paint.SendMessage("OnSelectPart", 1);
		paint.SendMessage("OnSetColor", 1);
		Assert.Equal(Color.black, ship.renderer.material.GetColor("_Color1"));
		// The free anchor goes on the sails, not the premium symbol the player has not bought; then
		// its second colour from the first palette.
		paint.SendMessage("OnSetSymbol", 1);
		// The cast sends 0 as the message argument; an unboxed 0 would bind to SendMessage's
		// options overload instead.
		paint.SendMessage("OnSetSymbol", (object)0);
		Assert.Equal(anchor, paint.symbolIcon.material.mainTexture);
		paint.SendMessage("OnSelectPart", 32);
		paint.SendMessage("OnSetColor", (object)0);
		Assert.Equal(Color.green, paint.symbolsColor2button.renderer.material.color);

		// Saved, she comes back on the water in her paint.
		Player.Save();
		Player.Load();
		Manifest m = Afloat().manifest;
		Assert.Equal(Color.black, m.ship.renderer.material.GetColor("_Color1"));
		// The anchor, its default first colour white, and the second colour green from the first
		// palette.
		Assert.Equal(new object[] { 0, Color.white, Color.green }, new object[] { m.sailSymbol.symbolUID, m.sailSymbol.color1, m.sailSymbol.color2 });
		NoErrors();
	}

	// A skill or upgrade button as its screen holds it, levels deep under it.
	static T TreeButton<T>(Component screen, int levels, Action<T> setup) where T : MonoBehaviour
	{
		// With levels = 5, four nested Group objects are made and the button goes under the
		// deepest one; its label text is added as a child before setup.
		Transform parent = screen.transform;
		for (int i = 1; i < levels; i++)
			parent = Child(parent, "Group").transform;
		return Open<T>(b => { b.transform.parent = parent; Text(b); setup(b); });
	}

	[Fact]
	public void ASkillPointBuysASkill()
	{
		Port(0);
		// Reaching level 2 gives one skill point.
		Player.AddExperience(Player.ExpPerLevel(2));
		Ship_UI_Skills skills = Open<Ship_UI_Skills>(w =>
		{
			w.descriptionText.gameObject.AddComponent<MUI_setup_LineBreak>();
			// Open leaves arrays empty, so the buy button is supplied here.
			w.buySPButton = new[] { Button() };
		});
		Material ready = new Material();
		Ship_UI_SkillButton navigation = TreeButton<Ship_UI_SkillButton>(skills, 5, b => { b.id = eSkill.skill1; b.materialReady = ready; });
		Assert.Equal("1", skills.skillPoints.text);
		Assert.Equal(ready, navigation.renderer.sharedMaterial);

		navigation.SendMessage("Click");
		Assert.Equal("Navigation", skills.descriptionTitle.text);
		Assert.True(skills.upgradeButton.activeSelf);
		// No point needs buying while one is available.
		Assert.False(skills.buySPButton[0].activeSelf);
		skills.SendMessage("UpgradeNow");
		Assert.True(Player.upgrade.Has(1));
		Assert.Equal("0", skills.skillPoints.text);
		Assert.False(skills.upgradeButton.activeSelf);
		NoErrors();
	}

	static Ship_UI_UpgradeButton UpgradeButton(Component screen, eUpgrade id, eUpgrade previous)
	{
		return TreeButton<Ship_UI_UpgradeButton>(screen, 4, b => { b.id = id; b.previous = previous; });
	}

	[Fact]
	public void AnUpgradeIsBoughtAtItsPriceAndBlockedOnesAreHidden()
	{
		// The sloop, first in the fleet, is the selected ship; the flute comes second.
		Manifest m = Port(0, eShipType.flute).manifest;
		Player.SetGold(500);
		Ship_UI_Upgrades screen = Open<Ship_UI_Upgrades>();
		Ship_UI_UpgradeButton planking = UpgradeButton(screen, eUpgrade.upgrade1, eUpgrade.upgrade0);
		// The label shows the upgrade's name and its price.
		Assert.Equal("Thick Planking\n100", planking.GetComponentInChildren<TextMesh>().text);
		planking.SendMessage("Click");
		Assert.StartsWith("Price: 100", screen.descriptionText.text);
		Assert.True(screen.upgradeButton.activeSelf);
		screen.SendMessage("UpgradeNow");
		Assert.Equal(400, Player.GetGold());
		Assert.True(m.upgrade.Has(1));

		// A flute takes no mortar: its button and icon are hidden, the button cannot be clicked.
		ShipControl.SelectShip(Player.GetShipsManifestsInArea(0)[1].ship);
		Ship_UI_UpgradeButton mortar = UpgradeButton(screen, eUpgrade.upgrade24, eUpgrade.upgrade0);
		Assert.False(mortar.renderer.enabled);
		Assert.False(mortar.GetComponent<BoxCollider>().enabled);
		// HideWhenBlockedUpgrade hides its own renderer for the same blocked upgrade.
		Assert.False(Open<HideWhenBlockedUpgrade>(h => h.upgrade = eUpgrade.upgrade24).renderer.enabled);
		NoErrors();
	}

	[Fact]
	public void UpgradesCostMoreOnBiggerShipsAndNeedTheirPredecessor()
	{
		Port(0, eShipType.brig);
		Manifest brig = Player.GetShipsManifestsInArea(0)[1];
		ShipControl.SelectShip(brig.ship);
		Player.upgrade.Add(22);
		Player.SetGold(110);
		Ship_UI_Upgrades screen = Open<Ship_UI_Upgrades>();
		// Tier 2 costs half again, the Shipwright takes a fifth off: 100 * 1.5 * 0.8.
		Ship_UI_UpgradeButton planking = UpgradeButton(screen, eUpgrade.upgrade1, eUpgrade.upgrade0);
		planking.SendMessage("Click");
		// 120 gold is more than the 110 held, so the buy button stays hidden.
		Assert.Equal("Price: 120\n\nYou have not enough gold.", screen.descriptionText.text);
		Assert.False(screen.upgradeButton.activeSelf);
		// Asking anyway buys nothing.
		screen.SendMessage("UpgradeNow");
		Assert.False(brig.upgrade.Has(1));

		Player.SetGold(1000);
		// Gold is enough now, but upgrade2 needs upgrade1, which was not bought.
		UpgradeButton(screen, eUpgrade.upgrade2, eUpgrade.upgrade1).SendMessage("Click");
		Assert.EndsWith("Requires: Thick Planking", screen.descriptionText.text);
		Assert.False(screen.upgradeButton.activeSelf);
	}

	[Fact]
	public void AShipBoughtInATownsYardJoinsTheFleetList()
	{
		Town();
		BuyShipButton buy = Open<BuyShipButton>();
		Engine.Wait(0.3f);
		Assert.True(buy.gameObject);
		// The object remains but the component is gone after 0.3 seconds.
		Assert.False(buy);

		Player.SetGold(30000);
		Ship_UI_Ships yard = Open<Ship_UI_Ships>(w =>
		{
			w.forSale = new[] { new ShipBookItem { id = (int)eShipType.brig }, new ShipBookItem { id = (int)eShipType.manOfWar, premium = true } };
			w.scroller = Child(w);
			w.button = Button("OnSelectShip", w);
			w.buttonBuy = Button("OnBuyShip", w);
		});
		Assert.Equal("Brig  3300\nMan-of-War  24000\n", yard.forSaleText.text);
		// The premium ship is sold in the premium shop only.
		yard.SendMessage("OnBuyShip", 1);
		Rows(yard.scroller)[1].SendMessage("Click");
		Engine.RunFrame();
		// 30000 - 3300 = 26700: only the brig was bought.
		Assert.Equal(26700, Player.GetGold());
		Assert.Contains(Player.GetShipsManifestsInArea(101), m => m.typeID == (int)eShipType.brig && m.ship);
		Assert.StartsWith("> Sloop  Good Fortune\n   Brig  ", yard.shipsText.text);

		Rows(yard.scroller)[1].SendMessage("Click");
		// ">" marks the selected ship, now the brig.
		Assert.StartsWith("   Sloop  Good Fortune\n> Brig  ", yard.shipsText.text);
		Assert.Equal((int)eShipType.brig, ShipControl.GetShip().manifest.typeID);
		NoErrors();
	}

	static Window_ShipPlans Plans()
	{
		return Open<Window_ShipPlans>(w =>
		{
			w.scroller = Child(w);
			w.button = Button("BuildShip", w);
			w.buttonStartConstructionOffice = Button("", w);
			// The button is given a text child for its label.
			Text(w.buttonStartConstructionOffice.transform);
			w.buttonConstructionOfficeInfo = Button("ShowConstructionOfficeInfo", w);
		});
	}

	[Fact]
	public void CompletePlansBuildAShipAndAnOfficeOffersToCompleteTheOthers()
	{
		Port(0);
		Build(eBuilding.Shipyard, 3);
		Build(eBuilding.ConstructionOffice, 1);
		Player.AddShipPlans((int)eShipType.brig, 100);
		Player.AddShipPlans((int)eShipType.xebec, 40);
		Player.SetGold(4000);
		Window_ShipPlans plans = Plans();
		// A level 3 shipyard builds for a tenth less.
		Assert.Equal("Brig\nXebec\n 2970\n3780\n", plans.nameText.text + " " + plans.crewText.text);
		// 3300 and 4200 less a tenth give 2970 and 3780.
		GameObject[] rows = Rows(plans.scroller);
		// A 40% plan's row offers to have the office complete it.
		Assert.Equal("40% AddToConstructionOffice", rows[1].GetComponentInChildren<TextMesh>().text + " " + rows[1].GetComponent<MUI_Button>().function);

		rows[0].SendMessage("Click");
		// 4000 - 2970 = 1030.
		Assert.Equal(1030, Player.GetGold());
		Assert.Contains(Player.GetShipsManifestsInArea(0), m => m.typeID == (int)eShipType.brig && m.ship);
		NoErrors();
	}

	[Fact]
	public void PlansInDevelopmentGrowDayByDayAndAreSaved()
	{
		Port(0);
		Build(eBuilding.Shipyard, 1);
		Build(eBuilding.ConstructionOffice, 1);
		Player.AddShipPlans((int)eShipType.xebec, 40);
		Player.AddShipPlans((int)eShipType.brig, 10);
		// What the office's confirmed offer starts.
		Player.AddShipPlanDevelopment((int)eShipType.xebec, 20);
		Window_ShipPlans plans = Plans();
		// One plan at a time: the brig is not offered while the xebec is under way.
		Assert.Equal("40%\n10%\n", plans.shipsText.text);
		// Only the info row remains clickable while a plan is in development.
		Assert.Equal(new[] { "ShowConstructionOfficeInfo" }, Rows(plans.scroller).Select(r => r.GetComponent<MUI_Button>().function));

		Player.day = 2;
		Player.Save();
		Player.Load();
		// 40% plus 20 for each of the 2 days gives 80, and it survives a save and load.
		Assert.Equal(new[] { (int)eShipType.xebec, 80, (int)eShipType.brig, 10 }, Player.GetShipPlans());
		Player.day = 4;
		// Four days would give 120, kept at 100, and the development is then finished.
		Assert.Equal(100, Player.GetShipPlans()[1]);
		Assert.False(Player.HaveShipPlanInDevelopmentInCurrentArea());
	}

	[Fact]
	public void TheCargoShopTradesAtTheTownsPrices()
	{
		Manifest m = Town().manifest;
		Player.SetGold(1000);
		Ship_UI_Shop shop = Open<Ship_UI_Shop>();
		// The town pays double for oil.
		Assert.Equal("70", shop.sellText.text.Split('\n')[(int)eCargo.oil]);
		Assert.Equal("25", shop.buyText.text.Split('\n')[(int)eCargo.rum]);
		shop.SendMessage("OnBuy", (int)eCargo.rum);
		// Ten rum at 25 cost 250: 1000 becomes 750.
		Assert.Equal(new[] { 10, 750 }, new[] { m.hold.GetCount(eCargo.rum), Player.GetGold() });
		Assert.Equal("10", shop.countText.text.Split('\n')[(int)eCargo.rum]);
		m.hold.Add(eCargo.oil, 4);
		shop.SendMessage("OnSell", (int)eCargo.oil);
		// Four oil at 70 bring 280.
		Assert.Equal(new[] { 0, 750 + 4 * 70 }, new[] { m.hold.GetCount(eCargo.oil), Player.GetGold() });
		NoErrors();
	}

	[Fact]
	public void TheShopGivesNoGoldForWhatItSellsAndTakesNoMoreThanTheHoldOrGold()
	{
		Manifest m = Town().manifest;
		Ship_UI_Shop shop = Open<Ship_UI_Shop>();
		// No cargo can be bought and sold again at a profit.
		for (eCargo c = eCargo.wood; c < eCargo.num; c++)
			Assert.True(shop.BuyPrice(c) >= shop.SellPrice(c), c + " is bought for less than it sells for");

		Player.SetGold(10000);
		m.hold.Clear();
		shop.amount = 200;
		shop.SendMessage("OnBuy", (int)eCargo.cannon);
		// 200 are asked for, but the hold takes only 24 cannon.
		Assert.Equal(24, m.hold.GetCount(eCargo.cannon));
		m.hold.Clear();
		Player.SetGold(100);
		shop.SendMessage("OnBuy", (int)eCargo.rum);
		// 100 gold buys only 4 rum at 25.
		Assert.Equal(4, m.hold.GetCount(eCargo.rum));
	}

	[Fact]
	public void SkillPointsAreExchangedForRepairKitsGoldOrRubies()
	{
		Port(0);
		Player.AddSkillPoints(6);
		Window_UI_change_SP window = Open<Window_UI_change_SP>(w => w.text = Enumerable.Range(0, 7).Select(i => Text()).ToArray());
		// At area 0, day 0 and 8 o'clock: 4 kits or 1000 gold a point, and a ruby for 3.
		window.SendMessage("ChangeForRK");
		window.SendMessage("ChangeForRK");
		window.SendMessage("ChangeForGold");
		window.SendMessage("ChangeForRubin");
		// The points go 1, 1, 1 and 3 (6 in all), so none remain.
		Assert.Equal(new[] { 7, 1100, 1 }, new[] { Player.special.GetRepairKitCount(), Player.GetGold(), Player.GetRubyCount() });
		// Each exchange gives less for the next; none without points.
		Assert.Equal(new[] { "0", "7", "1100", "2", "900", "3", "1" }, window.text.Select(t => t.text));
		window.SendMessage("ChangeForRK");
		window.SendMessage("ChangeForGold");
		// Without points the last two exchanges change nothing.
		Assert.Equal(new[] { 7, 1100 }, new[] { Player.special.GetRepairKitCount(), Player.GetGold() });
		NoErrors();
	}

	[Fact]
	public void ThePlayerChoosesAFlagFromTheWonPirateFlags()
	{
		NewGame();
		Player.pirateFlags.AddFlag((int)eParty.pirate8);
		ChooseFlag choose = Open<ChooseFlag>(w => w.flags = Enumerable.Range(0, 10).Select(i => new GameObject("Flag" + i)).ToArray());
		// The first pirate is beaten with the first base; the eighth's flag was won.
		Assert.Equal(new[] { true, false, true, false }, choose.flags.Take(2).Concat(choose.flags.Skip(8)).Select(f => f.activeSelf));

		choose.SendMessage("SetFlag", 9);
		Assert.Equal((int)eParty.pirate8, Player.GetMyFlag());
		Assert.Equal("Flag30", choose.flag.sharedMaterial.name);
		// FlagInMenu shows the same chosen flag.
		Assert.Equal("Flag30", Open<FlagInMenu>().renderer.sharedMaterial.name);
		choose.SendMessage("SetFlag", (object)0);
		Assert.Equal("Flag0", choose.flag.sharedMaterial.name);
		NoErrors();
	}

	[Fact]
	public void DicePokerIsPlayedInATownByAGambler()
	{
		Town();
		DicePokerButton poker = Open<DicePokerButton>();
		Engine.Wait(1.2f);
		// Hidden until upgrade 18 is held; it is checked again after about a second.
		Assert.False(poker.renderer.enabled);
		Player.upgrade.Add(18);
		Engine.Wait(1.1f);
		Assert.True(poker.renderer.enabled);
		Assert.True(poker.GetComponent<BoxCollider>().enabled);

		// The Rigidbody is added in setup, before the die is activated.
		Dice dice = Open<Dice>(d => d.gameObject.AddComponent<Rigidbody>());
		Engine.RunFrame();
		dice.Throw();
		Assert.False(dice.IsReady());
		// It comes to rest with its right side up: a five.
		dice.rigidbody.velocity = Vector3.zero;
		dice.transform.rotation = Quaternion.Euler(0, 0, 90);
		// Once at rest, the die is ready and reads its result.
		Assert.True(dice.IsReady());
		Assert.Equal(5, dice.Result());
		NoErrors();
	}

	// Mission_UI as the port scene holds it, with its message box: each button answers up to it
	// and closes the box.
	static GameObject MessageBox()
	{
		// Mission_UI needs a camera with CameraMovement.
		Make<CameraMovement>("Camera");
		GameObject box = new GameObject("MessageBox");
		foreach (string name in "Close Yes No Close2 Yes2 No2 Yes3 No3".Split(' '))
		{
			// Each button sends OnClickMessageBox plus its name without the trailing digit, so
			// Yes2 and Yes3 also send OnClickMessageBoxYes.
			GameObject b = Button("OnClickMessageBox" + name.TrimEnd('2', '3'), box.transform);
			b.name = "Button" + name;
			b.AddComponent<MUI_click_ShowHideObjects>().hide = new[] { box };
			Text(b.transform);
		}
		foreach (string name in new[] { "Text", "Text_LeftAligned" })
			Child(box.transform, name).AddComponent<TextMesh>().gameObject.AddComponent<MeshRenderer>();
		Child(box.transform, "Bkg").AddComponent<MUI_setup_Bkg>();
		// The box is parented under Mission_UI before the window is activated.
		Open<Mission_UI>(w => { w.MessageBoxWindow = box; box.transform.parent = w.transform; });
		return box;
	}

	// The box's text, answered with its shown button of that name.
	static string Answer(GameObject box, string answer)
	{
		// The text is read before the click, because the click hides the box.
		string text = box.transform.Find("Text").GetComponent<TextMesh>().text;
		// Exactly one shown button may match; for example "Yes" matches Yes, Yes2 and Yes3, but
		// only one of them is active.
		box.transform.Cast<Transform>().Single(b => b.name.StartsWith("Button" + answer) && b.gameObject.activeSelf).SendMessage("Click");
		Assert.False(box.activeSelf);
		return text;
	}

	[Fact]
	public void APremiumShipIsSoldOrScrappedOnlyOnYes()
	{
		Port(0, eShipType.manOfWar, eShipType.steamer);
		Manifest[] fleet = Player.GetShipsManifestsInArea(0);
		GameObject box = MessageBox();
		ShipControl.SelectShip(fleet[1].ship);
		Ship_UI_SellShip sell = Open<Ship_UI_SellShip>(w => w.buttonClose = Close(w.gameObject));
		sell.SendMessage("OnSellShip");
		// Answering No keeps the ship.
		Assert.Equal(Trl.Get("tDestroyPremiumShipWarning"), Answer(box, "No"));
		Assert.Contains(fleet[1], Player.GetShipsManifestsInArea(0));
		sell.SendMessage("OnSellShip");
		Answer(box, "Yes");
		// Half the man-of-war's 24000 price.
		Assert.Equal(Player.startGold + 12000, Player.GetGold());
		Assert.DoesNotContain(fleet[1], Player.GetShipsManifestsInArea(0));
		Assert.False(sell.gameObject.activeSelf);

		ShipControl.SelectShip(fleet[2].ship);
		Ship_UI_Recycle scrap = Open<Ship_UI_Recycle>(w => w.buttonClose = Close(w.gameObject));
		scrap.SendMessage("OnRecycle");
		Assert.Equal(Trl.Get("tDestroyPremiumShipWarning"), Answer(box, "Yes"));
		Assert.Equal(new[] { fleet[0] }, Player.GetShipsManifestsInArea(0));
		NoErrors();
	}

	[Fact]
	public void TheConstructionOfficeAsksItsPriceAndDaysAndTellsWhereAndWhen()
	{
		Port(0);
		Build(eBuilding.ConstructionOffice, 1);
		Player.AddShipPlans((int)eShipType.xebec, 40);
		Player.SetGold(3401);
		Place(eLoc.@base, 0).lName = "Home Bay";
		GameObject box = MessageBox();
		Window_ShipPlans plans = Plans();
		// 4200 * 1.5 for the unknown 60%, less the office's 10%; 3 * 5 * 60% days, less 10%, at 6% a day.
		Rows(plans.scroller)[0].SendMessage("Click");
		// 3401 gold is one short of 3402: the box only informs, and no gold is taken.
		Assert.Equal("Completing these plans costs 3402 gold and takes 10 days. You have not enough gold.", Answer(box, "Close"));
		Assert.True(plans.gameObject.activeSelf);
		Assert.Equal(3401, Player.GetGold());

		Player.SetGold(4000);
		// One frame lets the plans window refresh its rows for the new gold.
		Engine.RunFrame();
		Rows(plans.scroller)[0].SendMessage("Click");
		Assert.Equal("The Construction Office can complete these plans for 3402 gold in 10 days. Start?", Answer(box, "Yes"));
		// 4000 - 3402 = 598.
		Assert.Equal(598, Player.GetGold());
		Assert.True(plans.gameObject.activeSelf);

		Player.day = 2;
		Engine.RunFrame();
		Rows(plans.scroller).Single().SendMessage("Click");
		// Two days after the start, 10 - 2 = 8 days remain.
		Assert.Equal("The plans are being completed in Home Bay. Ready in 8 days.", Answer(box, "Close"));
		Assert.True(plans.gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void AVideoPaysForAFullRepairInTheShipyardOnceInAWhile()
	{
		// The ad controller's statics are reset so the video's wait starts fresh.
		ResetStatics(typeof(GameAdsController));
		Manifest m = Port(0).manifest;
		m.hull = 30;
		m.sail = 20;
		GameObject box = MessageBox();
		Ship_UI_Repairs r = Open<Ship_UI_Repairs>();
		GameConditionResult offer = new GameConditionResult();
		// The window writes its answer into the passed result object.
		r.SendMessage("GameCondition_CanShowFreeRepairForVideo", offer);
		Assert.True(offer.result);
		r.SendMessage("OnFreeRepairForVideoAd");
		Assert.Equal(Trl.Get("tFreeRepairForVideoQuestion"), Answer(box, "No"));
		Assert.Equal(30, m.hull);

		r.SendMessage("OnFreeRepairForVideoAd");
		Answer(box, "Yes");
		// Hull and sails are full again and no gold was spent.
		Assert.Equal(new[] { 40, 30, Player.startGold }, new[] { m.hull, m.sail, Player.GetGold() });
		// Its wait starts again: none is offered for a damaged ship now.
		m.hull = 30;
		r.SendMessage("UpdateStatus");
		offer.result = false;
		r.SendMessage("GameCondition_CanShowFreeRepairForVideo", offer);
		Assert.False(offer.result);
		NoErrors();
	}
}
