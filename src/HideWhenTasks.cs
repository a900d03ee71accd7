/*
 * Every half second, hides the renderer and any box collider while the player's current task
 * matches one in the list, and shows them otherwise.
 */
using System;
using UnityEngine;

[System.Serializable]
public class  HideWhenTasks : MonoBehaviour {
	public eTask[] task;
	
	private Vector3 scale;
	private BoxCollider box;
	private float time;
	private bool show;
	
	public virtual  void Awake (){
		scale = transform .localScale;
		box = GetComponent<BoxCollider>();
	}
	public virtual  void  Update (){
		if(time + 0.5f < Time.time) {
			time = Time.time;
			show = true;
			foreach(eTask ui in task) { 
				// The first match decides, and an empty list leaves the object shown.
				if(Player.task == (int)ui) { 
					show = false;
					break; 
				}
			}
			if(show) {
				renderer .enabled =true;
				if(box) box.enabled = true;
			} else {
				renderer .enabled = false;
				if(box) box.enabled = false;
			}
		}
	}

	public virtual  void  Main (){} 
}
