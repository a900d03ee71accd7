using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's rules that a typed scene rests on: its objects wake as one, inspector values
// name assets by their path and reach into serializable members, a new component has those members.
public class EngineTests : GameTest
{
	static GameObject Held(string name, GameObject parent = null)
	{
		// Held objects do not wake until Engine.Release; the object is parented only when a parent
		// is given.
		GameObject go = new GameObject(name);
		Engine.Hold(go);
		if (parent) go.transform.parent = parent.transform;
		return go;
	}

	// An object of the scene, else an asset.
	static void Set(Component c, string member, string value)
	{
		// The resolver looks the path up as a scene object first and falls back to Resources.Load.
		Inspector.Set(c, member, value, (path, type) => GameObject.Find(path) ?? Resources.Load(path));
	}

	[Fact]
	public void ASceneWakesAsOneAndWhatItsAwakeHidesStaysHidden()
	{
		GameObject box = Held("Message");
		box.AddComponent<MeshRenderer>();
		Message message = box.AddComponent<Message>();
		GameObject window = Held("Window");
		window.SetActive(false);
		message.text = Held("Text", box).AddComponent<TextMesh>();
		message.bkg = Held("Bkg", box);
		Engine.Release();

		// After the release, the text that Message hides stays off and the inactive window stays
		// inactive; Show then turns the text on.
		Assert.False(message.text.gameObject.activeSelf);
		Assert.False(window.activeInHierarchy);
		Message.Show("Ahoy", 1);
		Assert.True(message.text.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AssetsAndMembersByPathPaintTheShipInThePalettesColourWithTheSymbol()
	{
		Player.NewGame();
		Set(Make<Party>(), "flag", "@Flags/");
		Make<ShipControl>();
		Engine.RunFrame();
		GameObject go = Held("Paint");
		Ship_UI_Repaint paint = go.AddComponent<Ship_UI_Repaint>();
		foreach (string part in new[] { "Symbol1", "Symbol2", "Icon", "Swatch" })
			Held(part, go).AddComponent<MeshRenderer>();
		GameObject.Find("Swatch").AddComponent<Ship_UI_Repaint_Color>();
		Set(paint, "symbolsColor1button", "@Symbol1");
		Set(paint, "symbolsColor2button", "@Symbol2");
		Set(paint, "symbolIcon", "@Icon");
		Set(paint, "swatches", "@Swatch");
		Set(paint, "palettes", "@Repaint/Palette_1");
		// A nested path: element 1 of symbolPacks, its first symbol, then that symbol's texture.
		Set(paint, "symbolPacks[1].symbols[0].texture", "@SailSymbols/Anchor");
		Engine.Release();

		paint.SendMessage("OnSelectPart", 2);
		paint.SendMessage("OnSetColor", (object)0);
		paint.SendMessage("OnSetSymbol", (object)0);
		Manifest m = ShipControl.GetShip().manifest;
		// Part 2 with palette colour 0 is expected to put (0.8, 0.1, 0.1) into the manifest slot
		// for the hull of that part.
		Assert.Equal(Manifest.ColorToInt(new Color(0.8f, 0.1f, 0.1f)), m.colors[Ship_UI_Repaint.GetManifestColorIndexFromType(RepaintColorType.Hull, 2)]);
		Assert.Equal(0, m.sailSymbol.symbolUID);
		Assert.Equal("Anchor", paint.symbolIcon.material.mainTexture.name);
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ANewComponentHasItsSerializableMembersAndEmptyArrays()
	{
		GameIAPShop shop = Make<GameIAPShop>();
		shop.gameCallbacks = shop.gameObject.AddComponent<GameIAPShop_Callbacks>();
		Engine.RunFrame();
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception);

		Ship_UI_Ships yard = Held("Yard").AddComponent<Ship_UI_Ships>();
		// Setting forSale[1].id on an empty array grows it to two elements, the first keeping id
		// 0; setting forSale to an empty string then empties it.
		Set(yard, "forSale[1].id", "2");
		Assert.Equal(new[] { 0, 2 }, yard.forSale.Select(s => s.id));
		Set(yard, "forSale", "");
		Assert.Empty(yard.forSale);
	}
}
