/*
 * Places a fort for the current area. Seeding Unity's random generator with Player.area makes the
 * position, rotation and chosen fort prefab repeat for the same area.
 */
using UnityEngine;

[System.Serializable]
public class  FortGenerator : MonoBehaviour {
	public Transform pivot;
	public GameObject[] fort;
	
	public virtual  float R ( float a ,   float b ){
		return Random.Range(a, b); 
	}
	public virtual  void  Init (){
		pivot.gameObject.SetActive(false);
		foreach (GameObject ui in fort) 
			ui.SetActive(false);
		Random.seed = Player.area;
		transform .position = new Vector3( R(-500, 500), R(-8, -4), R(600, 700));
		transform .Rotate(0,Random.Range(0,360),0);
		var s = 3;
		// For example, area 6 gives a height scale of 0.9 + 2 * 0.7 = 2.3.
		var h = 0.9f + Player.area%4 * 0.7f;
		transform .localScale = new Vector3 (s,h,s);
		GameObject f = (GameObject)Instantiate(fort[ Player.area % fort.Length ], pivot.position, pivot.rotation);
		f.name = "Fort";
		f.SetActive(true);
	} 
	public virtual  void  Main (){} 
}
