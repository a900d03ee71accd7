using UnityEngine;

[System.Serializable]
public class FloatingCrateButton : MonoBehaviour {
	
	// Use this for initialization
	public virtual  void Start (){
	}
	
	// Update is called once per frame
	public virtual  void Update (){
	
	}
	
	public virtual  void  Main (){} 
}
