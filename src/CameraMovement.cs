using UnityEngine;

/// <summary>
/// The sea scene's camera. It orbits the player's ship, or in a town or base the town pivot, as
/// the player drags (unless a window locks the camera), and the zoom brings it down to the deck
/// (first person) and on to the spyglass (a narrower view). In the open world it keeps the ship
/// near the scene's origin by moving the whole world back, adding the move to worldOffset.
/// </summary>
[System.Serializable]
public class CameraMovement : MonoBehaviour
{
	public float distance = 40;
	public float minDistance = 8;
	public float maxDistance = 90;
	public float pitch = 25;
	public float deckHeight = 4;
	public float spyglassFov = 15;
	// Farther than this from the camera, details are left out (LOD).
	public float lodDistance = 250;
	public float worldShiftDistance = 1000;

	[System.NonSerialized] public static Transform t;
	[System.NonSerialized] public static Transform town;
	[System.NonSerialized] public static eBuilding lookAtBuilding = eBuilding.num;
	// How far the open world has been moved since the scene started.
	[System.NonSerialized] public static Vector3 worldOffset;
	[System.NonSerialized] private static Vector3 backFromTreasureIslandWorldOffset;
	[System.NonSerialized] private static bool backFromTreasureIsland;
	[System.NonSerialized] private static CameraMovement inst;

	protected float yaw;
	protected float normalFov = 60;

	public virtual void Awake()
	{
		inst = this;
		t = transform;
		if (camera) normalFov = camera.fieldOfView;
		bool back = backFromTreasureIsland && Application.loadedLevelName == LoadingLevel.levelGame;
		worldOffset = back ? backFromTreasureIslandWorldOffset : Vector3.zero;
		if (back) backFromTreasureIsland = false;
	}

	public virtual void OnDestroy()
	{
		if (inst == this) inst = null;
	}

	/// <summary>
	/// The world offset to take again when the sea comes back after the treasure island.
	/// </summary>
	public static void SetBackFromTreasureIslandWorldOffset(Vector3 offset)
	{
		backFromTreasureIslandWorldOffset = offset;
		backFromTreasureIsland = true;
	}

	public static bool FirstPersonMode()
	{
		return inst && inst.distance <= inst.minDistance;
	}

	public static bool Spyglass()
	{
		return inst && inst.camera && inst.camera.fieldOfView < inst.normalFov;
	}

	public static bool LOD(Vector3 pos)
	{
		return !inst || (pos - t.position).sqrMagnitude < inst.lodDistance * inst.lodDistance;
	}

	public virtual void LateUpdate()
	{
		Ship ship = ShipControl.GetShip();
		Transform target = town ? town : ship ? ship.transform : null;
		if (!target) return;
		if (!LockGameInput.IsLockedCamera())
		{
			if (MUI_Input.drag)
			{
				yaw += MUI_Input.vDrag.x * 180f / Screen.width;
				pitch = Mathf.Clamp(pitch - MUI_Input.vDrag.y * 90f / Screen.height, 5, 80);
			}
			if (MUI_Input.zoom) Zoom(MUI_Input.zoomVal);
		}
		if (Player.openWorld && !town) ShiftWorld(target.position);
		transform.rotation = Quaternion.Euler(pitch, yaw, 0);
		if (FirstPersonMode()) transform.position = target.position + Vector3.up * deckHeight;
		else transform.position = target.position - transform.forward * distance;
	}

	/// <summary>
	/// Past the closest distance the zoom narrows the view (the spyglass); zooming out widens it
	/// again first.
	/// </summary>
	public virtual void Zoom(float z)
	{
		if (camera && (Spyglass() || (FirstPersonMode() && z > 0)))
			camera.fieldOfView = Mathf.Clamp(camera.fieldOfView - z * 30, spyglassFov, normalFov);
		else
			distance = Mathf.Clamp(distance - z * 20, minDistance, maxDistance);
	}

	public virtual void ShiftWorld(Vector3 pos)
	{
		if (Mathf.Abs(pos.x) < worldShiftDistance && Mathf.Abs(pos.z) < worldShiftDistance) return;
		Vector3 shift = new Vector3(pos.x, 0, pos.z);
		foreach (Transform root in FindObjectsOfType(typeof(Transform)))
			if (!root.parent) root.position -= shift;
		worldOffset -= shift;
	}
}
