using UnityEngine;

/// <summary>
/// A copy of a vector with one component replaced, for one-line edits of a transform's values.
/// </summary>
public static class Vector3Extensions
{
	public static Vector3 SetX(this Vector3 v, float x)
	{
		v.x = x;
		return v;
	}

	public static Vector3 SetY(this Vector3 v, float y)
	{
		v.y = y;
		return v;
	}
}
