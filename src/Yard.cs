using UnityEngine;

/// <summary>
/// The yard a sail hangs from: it swings about the mast to trim the sail to the wind, square to a
/// following wind and braced round as far as maxAngle as the wind draws abeam and ahead.
/// </summary>
[System.Serializable]
public class Yard : MonoBehaviour
{
	public float maxAngle = 35;

	public virtual float GetMaxAngle()
	{
		return maxAngle;
	}

	public virtual void Update()
	{
		Vector3 wind = transform.parent.InverseTransformDirection(Weather.windDir);
		Vector3 angles = transform.localEulerAngles;
		angles.y = Mathf.Clamp(Mathf.Atan2(wind.x, wind.z) * Mathf.Rad2Deg, -maxAngle, maxAngle);
		transform.localEulerAngles = angles;
	}
}
