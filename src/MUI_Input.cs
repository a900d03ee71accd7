using UnityEngine;

/// <summary>
/// The MUI's pointer input, on the MUI camera. A press finds the MUI object under the mouse by a
/// ray from this camera and sends it "Down"; the release sends it "Up", and "Click" when the mouse
/// is still over it and did not drag. The statics tell scrolls and cameras about drags and zoom.
/// </summary>
[System.Serializable]
public class MUI_Input : MonoBehaviour
{
	// Pixels the mouse must move from where it was pressed before the press counts as a drag.
	public float dragThreshold = 8f;

	[System.NonSerialized] public static bool drag;
	[System.NonSerialized] public static Vector2 vDrag;
	[System.NonSerialized] public static Vector3 dragStart;
	[System.NonSerialized] public static bool zoom;
	[System.NonSerialized] public static float zoomVal;
	// The game camera's render size to the screen's (set by ColorSetup).
	[System.NonSerialized] public static float camera2ResolutionMul = 1f;
	// The object pressed; clearing it cancels its Click.
	[System.NonSerialized] public static GameObject MUIObject;

	[System.NonSerialized] private static MUI_Input inst;
	private bool pressed;
	private bool dragged;
	private Vector3 lastPos;

	public virtual void Awake()
	{
		inst = this;
	}

	public virtual void OnDestroy()
	{
		if (inst != this) return;
		inst = null;
		drag = zoom = false;
		MUIObject = null;
	}

	public static Camera GetCamera()
	{
		return inst ? inst.camera : null;
	}

	public virtual GameObject ObjectAt(Vector3 pos)
	{
		RaycastHit hit;
		if (Physics.Raycast(camera.ScreenPointToRay(pos), out hit, camera.farClipPlane, camera.cullingMask))
			return hit.collider.gameObject;
		return null;
	}

	public virtual void Update()
	{
		Vector3 pos = Input.mousePosition;
		zoomVal = Input.GetAxis("Mouse ScrollWheel");
		zoom = zoomVal != 0;
		vDrag = Vector2.zero;
		if (Input.GetMouseButtonDown(0))
		{
			pressed = true;
			dragged = drag = false;
			dragStart = lastPos = pos;
			MUIObject = ObjectAt(pos);
			if (MUIObject) MUIObject.SendMessage("Down", SendMessageOptions.DontRequireReceiver);
		}
		else if (pressed && Input.GetMouseButton(0))
		{
			vDrag = pos - lastPos;
			lastPos = pos;
			if ((pos - dragStart).magnitude > dragThreshold) dragged = true;
			drag = dragged;
		}
		if (pressed && !Input.GetMouseButton(0))
		{
			pressed = drag = false;
			GameObject o = MUIObject;
			MUIObject = null;
			if (!o) return;
			o.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
			if (!dragged && ObjectAt(pos) == o)
				o.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
		}
	}
}
