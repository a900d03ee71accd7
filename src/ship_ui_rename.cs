/*
 * Lets the player rename the selected ship for a gold price. OnEnable loads the manifest through
 * SetManifest, which fills in the current name, shows the price and disables renaming when gold is
 * short. It then records the starting name. OnRename accepts only a non-empty, changed name,
 * cleans it with CutOffName, charges the price and closes the panel.
 */
using System;
using UnityEngine;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;

[Serializable]
public class Ship_UI_Rename : MonoBehaviour
{
	public TextMesh infoText;

	public MUI_InputText inputName;

	public GameObject buttonRename;

	public GameObject buttonClose;

	public int maxNameLength;

	private string startInputName;

	private Manifest m;

	public Ship_UI_Rename()
	{
		maxNameLength = 16;
	}

	public virtual void OnEnable()
	{
		SetManifest(ShipControl.GetShip().manifest);
		// This is set after SetManifest, and OnRename compares against it to skip unchanged names.
		startInputName = ((!RuntimeServices.EqualityOperator(m, null)) ? m.myName : string.Empty);
	}

	public virtual void SetManifest(Manifest mi)
	{
		m = mi;
		if (m == null)
		{
			inputName.text = string.Empty;
			buttonRename.SendMessage("SetEnabled", false);
			return;
		}
		ShipControl.SelectShip(m.ship);
		inputName.text = m.myName;
		int renamePrice = ShipData.GetRenamePrice(m.typeID);
		infoText.text = Trl.GetFormat("tRenameShipInfo", renamePrice.ToString());
		if (Player.GetGold() < renamePrice)
		{
			infoText.text += "\n";
			infoText.text += Trl.Get("tRenameShipGoldMissing");
			buttonRename.SendMessage("SetEnabled", false);
		}
		else
		{
			buttonRename.SendMessage("SetEnabled", true);
		}
		infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnGenerateShipName()
	{
		inputName.text = NameGenerator.Get();
	}

	/// <summary>
	/// Truncates to maxNameLength and then swaps each listed character for a space, so the length
	/// never grows. For example, "a/b" becomes "a b".
	/// </summary>
	public virtual string CutOffName(string _name)
	{
		string text = _name;
		if (text.Length > maxNameLength)
		{
			text = text.Substring(0, maxNameLength);
		}
		string forbiddenChars = "%&*()+|\\[]{};:,/?<>";
		for (int i = 0; i < forbiddenChars.Length; i++)
		{
			text = text.Replace(forbiddenChars[i], ' ');
		}
		return text;
	}

	public virtual void OnRename()
	{
		// The check uses the raw input, before cutting.
		if (inputName.text.Length != 0 && !(inputName.text == startInputName))
		{
			m.myName = CutOffName(inputName.text);
			// Gold is clamped so it never goes below zero.
			Player.SetGold(Mathf.Max(Player.GetGold() - ShipData.GetRenamePrice(m.typeID), 0));
			Player.RaiseChangesCounter();
			buttonClose.SendMessage("Click");
		}
	}

	public virtual void Main()
	{
	}
}
