using UnityEngine;

[System.Serializable]
public class HideNotInBase  : MonoBehaviour {

	// Use this for initialization
	public virtual  void Start (){
		// Destroyed at Start when not in base, so it never returns this scene.
		if (!Player.IsInBase()) Destroy(gameObject);

	}
	
	// Update is called once per frame
	public virtual  void Update (){
		
	}
	
	public virtual  void  Main (){} 
}
