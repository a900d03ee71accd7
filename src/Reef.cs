/*
 * Spawns reef objects picked from seven Resources prefabs, then rotates, scales and sinks each
 * one.
 */
using UnityEngine;

public class Reef : MonoBehaviour {

	static GameObject[] reefPrefab = null;
	
	static public GameObject Create(Vector3 pos){
		// Awake runs inside Instantiate, so the prefab pick draws from ReefRand before the three
		// draws in Awake.
		var o = Instantiate( GetPrefab(), pos, Quaternion.identity);
		return o as GameObject;
	}
	
	static GameObject GetPrefab(){
		// Loads Reef_1 to Reef_7 once and caches them.
		if( reefPrefab == null || reefPrefab.Length<1 ){
			reefPrefab = new GameObject[7];
			for( int i =0; i< reefPrefab.Length; i++)
				reefPrefab[i] = Resources.Load( "Reef_"+(i+1)) as GameObject;
		}

		int index;
		// In a multiplayer game, both the pick and the placement use MultiplayerGame's ReefRand
		// instead of UnityEngine.Random.
		if (MultiplayerGame.instance) 
			index = MultiplayerGame.instance.ReefRand() % reefPrefab.Length;
		else
			index= Random.Range(0,reefPrefab.Length);

		return reefPrefab[index];
	}
	
	void Awake(){
		float roty;
		float scale;
		float depth;
		if (MultiplayerGame.instance) {
			roty = MultiplayerGame.instance.ReefRand0_1() * 360;
			scale = 0.5f + 0.6f * MultiplayerGame.instance.ReefRand0_1();
			depth = 15 * scale * MultiplayerGame.instance.ReefRand0_1();
		} else {
			roty = Random.Range(0,360);
			scale = Random.Range(0.5f,1.3f);
			depth = Random.Range(0,15*scale);
		}
		transform.Rotate(0,roty,0);
		transform.localScale = transform.localScale*scale;
		// With a scale of 1 and a depth of 7.5, the reef ends up at y = -11.5.
		transform.position = new Vector3( transform.position.x,-4-depth,transform.position.z);
	}
}
