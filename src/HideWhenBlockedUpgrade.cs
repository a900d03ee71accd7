/*
 * When enabled, hides this renderer if the player's ship type blocks the chosen upgrade.
 */
using UnityEngine;

[System.Serializable]
public class  HideWhenBlockedUpgrade : MonoBehaviour {
	public eUpgrade upgrade;
	public virtual  void OnEnable (){
		var manifest = ShipControl.GetShip().manifest;
		renderer .enabled = !ShipData.Get(manifest.typeID).HasBlockedUpgrade(upgrade);
	}
	
	public virtual  void  Main (){} 
}
