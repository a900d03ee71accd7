/*
 * On each enable, shows the player party's flag material on this object's renderer.
 */
using UnityEngine;

[System.Serializable]
public class  FlagInMenu : MonoBehaviour {
	public virtual  void OnEnable() {
		renderer .material = Party.GetFlagMaterial(eParty.player);
	}
	
	public virtual  void  Main (){} 
}
