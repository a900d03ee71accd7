/*
 * Fills a ship roster on enable: one row per ship type from sloop up to enum value 27, with its
 * class name and the player's count of that type or a dash for none, while the stat columns take
 * fixed strings from ShipData.
 */
using UnityEngine;

[System.Serializable]
public class Window_ShipTypes : MonoBehaviour
{
	public TextMesh sailText;
	public TextMesh hullText;
	public TextMesh crewText;
	public TextMesh cannonText;
	public TextMesh cargoText;
	public TextMesh broadsideText;
	public TextMesh nameText;
	public TextMesh shipsText;

	public virtual void OnEnable()
	{
		nameText.text = string.Empty;
		shipsText.text = string.Empty;
		for(eShipType t = eShipType.sloop; (int)t < 28; t++)
		{
			nameText.text += ShipData.GetClassName(t) + "\n";
			int c = Player.CountShipOfType(t);
			if(c > 0) shipsText.text += c + "\n";
			else shipsText.text += "-\n";
		}
		sailText.text = ShipData.sailText;
		hullText.text = ShipData.hullText;
		crewText.text = ShipData.crewText;
		cannonText.text = ShipData.cannonText;
		cargoText.text = ShipData.cargoText;
		broadsideText.text = ShipData.broadsideText;
	}
}
