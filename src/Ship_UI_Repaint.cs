using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shipyard's paint screen for the selected ship. A part is chosen (a hull, extra cabin or rig
/// colour, or one of the sail symbol's two colours); each swatch (a Ship_UI_Repaint_Color) shows
/// that part's colour in one palette material (_Color1, _Color2, _Color3) and paints it on click.
/// The symbol buttons pick the sail symbol from the packs the player has. The manifest keeps it all.
/// </summary>
[System.Serializable]
public class Ship_UI_Repaint : MonoBehaviour
{
	[System.NonSerialized]
	public const int colorsPerType = 3;

	// The ship's colours, by GetManifestColorIndexFromType.
	public Color[] colors;
	public GameObject symbolsColor1button;
	public GameObject symbolsColor2button;
	public Material[] palettes;
	public Ship_UI_Repaint_Color[] swatches;
	public Renderer symbolIcon;
	public SailSymbolsPack[] symbolPacks;

	private Manifest m;
	private Ship ship;
	private RepaintColorType part = RepaintColorType.Hull;
	private int partIndex = 1;

	/// <summary>
	/// Hull, extra cabin and rig have colorsPerType colours each, in this order.
	/// </summary>
	public static int GetManifestColorIndexFromType(RepaintColorType t, int i)
	{
		return (int)t * colorsPerType + i - 1;
	}

	public virtual void OnEnable()
	{
		ship = ShipControl.GetShip();
		m = ship.manifest;
		colors = new Color[m.colors.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			Renderer r = GetRenderer((RepaintColorType)(i / colorsPerType));
			colors[i] = m.colors[i] >= 0 ? Manifest.IntToColor(m.colors[i]) : r ? r.material.GetColor("_Color" + (i % colorsPerType + 1)) : Color.white;
		}
		symbolsColor1button.renderer.material.color = m.sailSymbol.color1;
		symbolsColor2button.renderer.material.color = m.sailSymbol.color2;
		SailSymbol s = GetSymbols().Find(x => x.uid == m.sailSymbol.symbolUID);
		symbolIcon.material.mainTexture = s != null ? s.texture : null;
		OnSelectPart((int)part * 10 + partIndex);
	}

	/// <summary>
	/// The button's param is the part type times ten plus its colour index, e.g. 21 for the rig.
	/// </summary>
	public virtual void OnSelectPart(int p)
	{
		part = (RepaintColorType)(p / 10);
		partIndex = p % 10;
		for (int i = 0; i < swatches.Length && i < palettes.Length; i++)
			swatches[i].SetType(part, palettes[i], partIndex, palettes[i].GetColor("_Color" + partIndex), false);
	}

	/// <summary>
	/// Paints the chosen part with swatch i's colour.
	/// </summary>
	public virtual void OnSetColor(int i)
	{
		Color c = swatches[i].GetColor();
		if (part == RepaintColorType.SailSymbol)
		{
			(partIndex != 1 ? symbolsColor2button : symbolsColor1button).renderer.material.color = c;
			if (partIndex != 1)
				m.sailSymbol.color2 = c;
			else
				m.sailSymbol.color1 = c;
		}
		else
		{
			int idx = GetManifestColorIndexFromType(part, partIndex);
			colors[idx] = c;
			m.colors[idx] = Manifest.ColorToInt(c);
			Renderer r = GetRenderer(part);
			if (r)
				r.material.SetColor("_Color" + partIndex, c);
		}
		Player.RaiseChangesCounter();
		BroadcastMessage("OnSetSelectedColor", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The model's hull or extra cabin takes its colours here; the rig and the sails paint
	/// themselves from the manifest.
	/// </summary>
	protected virtual Renderer GetRenderer(RepaintColorType t)
	{
		return t == RepaintColorType.Hull ? ship.renderer : t == RepaintColorType.ExtraCabin ? ship.hullExtra : null;
	}

	/// <summary>
	/// The symbols of the free packs and of the premium packs the player has; all packs' symbols
	/// are numbered in order.
	/// </summary>
	public virtual List<SailSymbol> GetSymbols()
	{
		List<SailSymbol> l = new List<SailSymbol>();
		int uid = 0;
		foreach (SailSymbolsPack p in symbolPacks)
			foreach (SailSymbol s in p.symbols)
			{
				s.pack = p;
				s.uid = uid++;
				if (p.type == eSpecial.sailSymbolsFree || Player.special.Has(p.type))
					l.Add(s);
			}
		return l;
	}

	/// <summary>
	/// The symbol of this uid, if the player has it, goes on every sail in its own colours; -1
	/// takes the symbol off.
	/// </summary>
	public virtual void OnSetSymbol(int uid)
	{
		SailSymbol s = GetSymbols().Find(x => x.uid == uid);
		if (s == null && uid >= 0)
			return;
		m.sailSymbol.sailUID = -1;
		m.sailSymbol.symbolUID = uid;
		if (s != null)
		{
			m.sailSymbol.color1 = s.defaultColor1;
			m.sailSymbol.color2 = s.defaultColor2;
		}
		Player.RaiseChangesCounter();
		OnEnable();
	}
}
