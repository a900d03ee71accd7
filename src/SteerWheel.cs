/*
 * Mounts the wheel on the Ship found above it, then each frame turns it about local z in step with
 * the ship's stern value.
 */
using UnityEngine;

[System.Serializable]
public class SteerWheel : MonoBehaviour {

	public Ship ship;
	
	// Use this for initialization
	void Start () {
		Transform parent = transform;
		// Only ancestors are searched; a ship assigned beforehand skips the loop entirely.
		while(parent!=null && ship==null) 
		{
			parent = parent.parent;
			if(parent!=null)
			ship = (Ship)parent.GetComponent(typeof(Ship));	
		}
		
		if(parent==null || ship==null)
			 Destroy(this);
		else
		{
		float y = 1.03f;
		Vector3 pos = transform.localPosition;	
		pos.y = y; 
		transform.localPosition = pos;
		transform.parent = transform.parent.parent;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// A stern of 10 gives z = -30 degrees.
		float rot = -ship.stern*3;
		Vector3 angles = transform.localEulerAngles;	
		angles.z = rot; 
		transform.localEulerAngles = angles;
	}
}
