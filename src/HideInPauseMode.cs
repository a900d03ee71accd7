using UnityEngine;

[System.Serializable]
public class HideInPauseMode : MonoBehaviour {
	public GameObject objectToHide;
	// Update is called once per frame
	public virtual  void Update (){
		// Checked every frame, so the object reappears as soon as time resumes.
		objectToHide.SetActive(Time.timeScale > 0);
	}
	
	public virtual  void  Main (){} 
}
