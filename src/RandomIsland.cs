/*
 * Randomizes an island's x and z scale within 0.5–1.5, its y scale within 0.5–1.2, its yaw, and
 * how far it sinks below its placed height.
 */
using UnityEngine;
public class RandomIsland : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		float min = 0.5f;
		float max = 1.5f;
		transform.localScale = new Vector3(Random.Range(min,max),Random.Range(min,1.2f),Random.Range(min,max));
		transform.Rotate(0,Random.Range(0,300),0);
		transform.position = new Vector3( transform.position.x,transform.position.y-Random.Range(0,50),transform.position.z);
	}
}
