/*
 * Shows the player's gold in this object's TextMesh, rewriting the text only when the amount
 * differs from the last value shown.
 */
using UnityEngine;

[System.Serializable]
public class  Gold : MonoBehaviour {
	private TextMesh text; 
	private int gold;
	
	public virtual  void Awake (){
		text = GetComponent<TextMesh>();
	}

	public virtual  void Start (){
		text.text = "" + Player.GetGold(); 
		gold = Player.GetGold();
	}

	public virtual  void  Update () {
		if(gold != Player.GetGold()){ 
			text.text = "" + Player.GetGold(); 
			gold = Player.GetGold();
		} 
	} 
	public virtual  void  Main (){} 
}
