using UnityEngine;

/// <summary>
/// A MUI button: a click sends its function, with its int param, to its target (or up its
/// parents when it has none). Code sets the param and the function ("MUI_SetParam",
/// "MUI_SetFunction"), switches it off ("SetEnabled"), asks whether it is held ("IsDown") and makes
/// it blink.
/// </summary>
[System.Serializable]
public class MUI_Button : MonoBehaviour
{
	public GameObject target;
	public string function = "";
	public int param;

	// The shop's buttons send an item's sku instead ("SetParam").
	protected string paramText;
	protected bool disabled;
	protected bool down;
	protected float blinkEnd;

	public virtual void Click()
	{
		if (!disabled && function.Length > 0) Send(paramText ?? (object)param);
	}

	public virtual void SetParam(string p)
	{
		paramText = p;
	}

	protected virtual void Send(object value)
	{
		if (target) target.SendMessage(function, value, SendMessageOptions.DontRequireReceiver);
		else SendMessageUpwards(function, value, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Down()
	{
		down = !disabled;
	}

	public virtual void Up()
	{
		down = false;
	}

	public virtual void IsDown(BoolRef r)
	{
		r.val = down;
	}

	public virtual void SetEnabled(bool on)
	{
		disabled = !on;
		if (disabled) down = false;
		if (renderer) renderer.material.color = on ? Color.white : Color.gray;
	}

	public virtual void MUI_SetParam(int p)
	{
		param = p;
	}

	public virtual void MUI_SetFunction(string f)
	{
		function = f;
	}

	public virtual void StartBlink()
	{
		StartBlinkTime(float.MaxValue);
	}

	public virtual void StopBlink()
	{
		if (blinkEnd > 0) blinkEnd = Time.unscaledTime;
	}

	/// <summary>
	/// The renderers here and below go off and on four times a second for that many seconds.
	/// </summary>
	public virtual void StartBlinkTime(float t)
	{
		blinkEnd = Time.unscaledTime + t;
	}

	public virtual void Update()
	{
		if (blinkEnd == 0) return;
		bool on = blinkEnd < Time.unscaledTime || (int)(Time.unscaledTime * 4) % 2 == 1;
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = on;
		if (blinkEnd < Time.unscaledTime) blinkEnd = 0;
	}
}
