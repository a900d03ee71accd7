using UnityEngine;

/// <summary>
/// Content that a drag moves (a list, the map), kept within size: half the distance it may move
/// each way from where it started, in its own units, so the range grows with its scale. Down it
/// may go to minY only. With maxZoom above minZoom the mouse wheel zooms it (its scale).
/// </summary>
[System.Serializable]
public class MUI_Scroll : MonoBehaviour
{
	public Vector2 size;
	public float minZoom = 1;
	public float maxZoom = 1;

	protected Vector3 orgPos;
	protected Vector3 orgScale;
	protected float minY;
	protected bool disabled;

	public virtual void Awake()
	{
		orgPos = transform.localPosition;
		orgScale = transform.localScale;
		minY = -size.y;
	}

	public virtual void Update()
	{
		Camera c = MUI_Input.GetCamera();
		if (disabled || !c) return;
		if (MUI_Input.drag)
		{
			// The drag in pixels as a move at the content's depth.
			float z = Vector3.Dot(transform.position - c.transform.position, c.transform.forward);
			transform.position += c.ScreenToWorldPoint(new Vector3(MUI_Input.vDrag.x, MUI_Input.vDrag.y, z)) - c.ScreenToWorldPoint(new Vector3(0, 0, z));
			Clamp();
		}
		if (MUI_Input.zoom && maxZoom > minZoom)
			SetZoom(Mathf.Clamp(transform.localScale.x * (1 + MUI_Input.zoomVal), minZoom, maxZoom));
	}

	public virtual void DisableScroll(bool off)
	{
		disabled = off;
	}

	public virtual void SetSize(Vector2 fullSize)
	{
		size = fullSize / 2;
		minY = -size.y;
	}

	public virtual void SetSizeMinY(float y)
	{
		minY = y;
	}

	public virtual void ResetOrgPos(Vector3 pos)
	{
		orgPos = pos;
	}

	public virtual void ResetScroll()
	{
		transform.localPosition = orgPos;
	}

	public virtual void Clamp()
	{
		Vector3 s = transform.localScale;
		Vector3 p = transform.localPosition - orgPos;
		p.x = Mathf.Clamp(p.x, -size.x * s.x, size.x * s.x);
		p.y = Mathf.Clamp(p.y, minY * s.y, size.y * s.y);
		transform.localPosition = orgPos + p;
	}

	public virtual void ScrollToBottom()
	{
		Vector3 p = transform.localPosition;
		p.y = orgPos.y + size.y * transform.localScale.y;
		transform.localPosition = p;
	}

	/// <summary>
	/// Moves the content so that its point now at (x, y) from its start lies on the start.
	/// </summary>
	public virtual void ScrollTo(float x, float y)
	{
		Vector3 start = transform.parent ? transform.parent.TransformPoint(orgPos) : orgPos;
		transform.position = start - new Vector3(x, y, 0);
		Clamp();
	}

	public virtual void SetZoom(float zoom)
	{
		transform.localScale = new Vector3(zoom, zoom, transform.localScale.z);
		Clamp();
	}

	public virtual void UpdateZoom()
	{
		SetZoom(transform.localScale.x);
	}

	/// <summary>
	/// Takes the UI scale (MUI_data.scale).
	/// </summary>
	public virtual void UpdateScale()
	{
		transform.localScale = orgScale * MUI_data.scale;
		Clamp();
	}
}
