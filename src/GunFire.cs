/*
 * Animates a gun muzzle flash. Each enable restores the start scale and full opacity, and Update
 * grows the flash quickly, then slowly, then fades it and deactivates the object, so the next
 * activation replays it.
 */
using UnityEngine;

[System.Serializable]
public class  GunFire : MonoBehaviour {
	private float breakTime = 0.15f; 
	
	private Vector3 startScale = new Vector3(0.9f, 0.9f, 0.2f);
	private Vector3 grow1 = new Vector3(2, 2, 7);
	private Vector3 grow2 = new Vector3(0.3f, 0.3f, 1.3f);
	private float fade = 2.0f;
	
	private Vector3 scale; 
	private float time; 
	private Color color;
	
	public virtual  void OnEnable (){
		scale = startScale;
		time = 0;
		transform .localScale = scale;
		color = transform .renderer.material.GetColor("_Color"); 
		color.a = 1.0f; 
		transform .renderer .material.SetColor("_Color", color);
	}
	
	public virtual  void Reset (){
		scale = startScale;
		time = 0;
		transform .localScale = scale; 
		color = transform .renderer.material.GetColor("_Color"); 
		color.a = 1.0f; 
		transform .renderer.material.SetColor("_Color", color);
	} 
		 
	public virtual  void  Update (){ 
		var dt = Time.deltaTime; 
		time += dt;
		// Grows by grow1 for the first 0.15 s, then by grow2; fading starts after 0.2 s.
		if(time < breakTime) 
			scale = scale + grow1 *dt; 
		else if(time < breakTime +0.05f ) 
			scale = scale + grow2 *dt;
		else{
			scale = scale + grow2 *dt;
			// At a fade of 2 per second, alpha falls from 1 to 0 in 0.5 s.
			color.a -= fade * dt;
			if(color.a < 0) color.a =0;
			transform .renderer.material.SetColor("_Color", color);
			if(color.a == 0) gameObject.SetActive (false);
		}
		transform .localScale = scale;
	} 
	public virtual  void  Main (){} 
}
