using UnityEngine;

[System.Serializable]
public class CameraFollow : MonoBehaviour
{
	public Transform target;
	public float zoom = 1; //start value
	private Vector3 dir; //to inform automatically of update to ship outside
	private Vector3 offset = Vector3.up*4;
	public CameraFollow(){
	}

	public virtual void Start(){
		transform.position = target.position + offset;
		var ang = 40;
		Vector3 temp = transform.localEulerAngles;
		temp.x = ang;
		transform.localEulerAngles = temp;
		UpdateDir();
	}

	public virtual void Update(){
		if(MUI_Input.zoom){
			// Zoom stays between 1 and 3 and is applied as the camera's uniform scale.
			zoom = Mathf.Clamp(zoom - MUI_Input.zoomVal, 1, 3);
			transform.localScale = new Vector3(zoom,zoom,zoom);
		}
		if(MUI_Input.drag){ //swiping
			Vector2 drag = MUI_Input.vDrag;
			// Both factors divide by screen height, so a full-height drag turns 150 degrees of yaw
			// and 100 of pitch whatever the width.
			var yFac = 150f/Screen.height; //height here is always constant, horizontal will be changing
			var xFac = 100f/Screen.height; //height here is always constant, horizontal will be changing

			transform.Rotate(0, drag.x*yFac, 0, Space.World);
			Vector3 temp = transform.localEulerAngles;
			// Pitch is kept between 10 and 60 degrees.
			var ang = Mathf.Clamp(transform.localEulerAngles.x - drag.y*xFac, 10, 60);
			temp.x = ang;
			transform.localEulerAngles = temp;
			UpdateDir();
		}
		// Eases toward the target with a rate of 3 per second instead of snapping.
		transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * 3);
	}

	public virtual void UpdateDir(){
		Vector3 view = transform.forward;	view.y = 0; view = view.normalized;
		// The 0.71 threshold is about cos 45 degrees, splitting the flat view into four 90-degree
		// sectors.
		float dot = Vector3.Dot(view,new Vector3(1,0,0));
		//dot360 same 0-360, 270 1w,0s,0e,0n; 0 0w,0s,1e,0n; 90 0w,0s,0e,1n; 180 0w,-1s,0e,0n
		if(dot > 0.71f) dir = new Vector3(1,0,0); /*W*/
		else if(dot < -0.71f) dir = new Vector3(-1,0,0); /*E*/
		else if(Vector3.Dot(transform.right, new Vector3(1,0,0)) > 0) dir = new Vector3(0,0,1); /*S*/
		else dir = new Vector3(0,0,-1); /*N*/
		// The target must handle "UpdateDir", or SendMessage logs an error.
		target.gameObject.SendMessage("UpdateDir",dir); //on target
    }
}
