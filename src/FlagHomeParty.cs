/*
 * On each enable, shows the home party's flag material on this object's renderer.
 */
using UnityEngine;

[System.Serializable]
public class  FlagHomeParty : MonoBehaviour {
	public virtual  void OnEnable() {
		renderer .material = Party.GetFlagMaterial(Player.homeParty);
	}
	
	public virtual  void  Main (){} 
}
