/*
 * Plays the attached AudioSource once on Awake, with a random pitch, when the Fx setting is on.
 */
using UnityEngine;

public class RandomPitch : MonoBehaviour{
	
	public float min = 0.9f;
	public float max = 1.1f;
	
	public float delay = 0.05f;
	public AudioClip[] screams;
	
	public bool debug;
	
	/// <summary>
	/// Static, so all instances share it: any play within delay seconds of the last one is skipped.
	/// </summary>
	public static float lastTime = -100;

	public void Awake(){
		if (debug)
			Debug.Log("Awake");
			
		if( !MUI_data.Get(eCheck.Fx)) return;
			
		if (debug)
			Debug.Log("try play");
		
		if( Time.time < lastTime + delay ){
			return;
		}
		
		lastTime = Time.time;
		
		// A random clip is chosen only when there are at least two.
		if(screams.Length>1){
         	audio.clip = screams[Random.Range(0, screams.Length)];
         	audio.pitch = Random.Range(min,max);
		}else{
			audio.pitch = Random.Range(min,max);
		}
		    
		// Scales the source's own volume by the Fx slider.
		audio.volume = audio.volume * MUI_data.GetFloat(eSlider.Fx);
		
		if (debug)
			Debug.Log("Play "+audio.volume);
		audio.Play();
	}
}
