/*
 * A colour swatch in the ship repaint screen. SetType stores the swatch's part type, source
 * material, colour slot and colour, then paints the swatch and refreshes its highlight.
 * UpdateSelected compares the swatch colour with the colour currently chosen in the parent
 * Ship_UI_Repaint. When the two match, a sibling object named "Selection" is shown, and it is
 * hidden when they differ.
 */
using UnityEngine;

[System.Serializable]
public class Ship_UI_Repaint_Color: MonoBehaviour
{
	protected RepaintColorType type = RepaintColorType.Hull;
		
	protected Material material;
	protected Color color = new Color(1,1,1);	
	protected int colorIndex = 1;
	protected Ship_UI_Repaint repaintScript;
	
	
	protected bool isSelected = false;
	protected GameObject selection;
	
	protected bool customized = false;
	
	
	
	// Methods----
	
	public virtual void SetType (RepaintColorType t, Material m, int i, Color c, bool custom)
	{
		type = t;
		material = m;
		color = c;
		colorIndex = i;
		customized = custom;
		UpdateColor();
		UpdateSelected();
	}
	
	public virtual int GetColorIndex()
	{
		return colorIndex;
	}
	
	public virtual Color GetColor()
	{
		return color;
	}
	
	public virtual void OnSetSelectedColor()
	{
		UpdateSelected();
	}
	
	public virtual void UpdateColor()
	{
		if(type == RepaintColorType.Hull || type == RepaintColorType.ExtraCabin || type == RepaintColorType.Rig)
			if(!customized) color = material.GetColor("_Color" + colorIndex);
		renderer.material.color = color;
	}
	
	public virtual void UpdateSelected()
	{
		// The parent lookup is cached once found. Until then it is retried on every call, and the
		// method returns quietly while no parent or colour list exists.
		if(!repaintScript) repaintScript = (Ship_UI_Repaint)gameObject.GetComponentInParent(typeof(Ship_UI_Repaint));
		if(!repaintScript || repaintScript.colors == null) return;
		// Sail symbol swatches are matched against the first symbol button when colorIndex is 1,
		// and against the second button otherwise. Other swatches are matched against the palette
		// entry mapped from type and index. Both sides are compared as Manifest.ColorToInt values.
		if(type == RepaintColorType.SailSymbol)
			SetSelected(Manifest.ColorToInt(color) == Manifest.ColorToInt(colorIndex != 1? repaintScript.symbolsColor2button.renderer.material.color : repaintScript.symbolsColor1button.renderer.material.color));
		else
			SetSelected(Manifest.ColorToInt(color) == Manifest.ColorToInt(repaintScript.colors[Ship_UI_Repaint.GetManifestColorIndexFromType(type, colorIndex)]));
	}
	
	public virtual void SetSelected (bool sel)
	{
		if(sel != isSelected)
		{
			if(!selection)
			{
				// If no "Selection" sibling exists, isSelected stays unchanged, so the next call
				// tries again.
				Transform selT = gameObject.transform.parent.Find("Selection");
				if(!selT) return;
				selection = selT.gameObject;
			}
			isSelected = sel;
			selection.SetActive(isSelected);
		}
	}
		
	public virtual void Main ()
	{
	}
}
