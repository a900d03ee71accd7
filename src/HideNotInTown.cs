/*
 * Destroys this object at start unless the player is in a town.
 */
using UnityEngine;

[System.Serializable]
public class HideNotInTown : MonoBehaviour {
	// Use this for initialization
	public virtual  void Start () {
		if( !Player.IsInTown() )
			Destroy(gameObject);

	}
	
	public virtual  void  Main (){} 
}
