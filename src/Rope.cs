using UnityEngine;

/// <summary>
/// One rope of a rig for RopesBuilder: it runs between two marker transforms, its ends (from, to)
/// kept relative to the builder.
/// </summary>
[System.Serializable]
public class Rope
{
	public Vector3 from;
	public Vector3 to;
	public float width;

	private Transform start;
	private Transform end;

	public virtual void init(Transform f, Transform t, float w)
	{
		start = f;
		end = t;
		width = w;
	}

	public virtual void UpdatePos(Vector3 origin)
	{
		from = start.position - origin;
		to = end.position - origin;
	}
}
