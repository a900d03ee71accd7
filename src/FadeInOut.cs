/*
 * Draws a full-screen black overlay in OnGUI whose alpha is animated over a set duration, rising
 * for a fade-out and falling for a fade-in. A 1x1 texture is recoloured and stretched over the
 * screen each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class FadeInOut : MonoBehaviour
{
	private Texture2D theTexture;

	private float StartTime;

	private float duration;

	private Color color;

	private bool isActive;

	private bool fadeIn;

	private float constVal;

	public FadeInOut()
	{
		StartTime = -2;
		constVal = -1f;
	}

	public virtual void Start()
	{
		theTexture = new Texture2D(1, 1);
	}

	public virtual void FadeIn(float dur)
	{
		FadeOut(dur);
		fadeIn = true;
		// FadeOut is called first to reset the start time, duration and colour; then the direction
		// is flipped.
		constVal = -1f;
	}

	public virtual void FadeOut(float dur)
	{
		StartTime = Time.time;
		duration = dur;
		color = Color.black;
		isActive = true;
		fadeIn = false;
		constVal = -1f;
	}

	/// <summary>
	/// A non-negative value pins the lerp factor and overrides timing, e.g. 0.5 gives alpha 0.5 in
	/// either direction. FadeIn and FadeOut reset it to -1.
	/// </summary>
	public virtual void SetFadeConstVal(float val)
	{
		constVal = val;
	}

	public virtual void OnGUI()
	{
		if (!isActive)
		{
			return;
		}
		// Once the elapsed time exceeds the duration, drawing stops entirely, so the overlay
		// vanishes instead of holding its final alpha.
		if (Time.time - StartTime > duration)
		{
			isActive = false;
			return;
		}
		// A zero duration uses a factor of 1, which avoids dividing by zero.
		float t = (!(constVal < 0f)) ? constVal : ((duration > 0f) ? ((Time.time - StartTime) / duration) : 1f);
		if (fadeIn)
		{
			color.a = Mathf.Lerp(1f, 0f, t);
		}
		else
		{
			color.a = Mathf.Lerp(0f, 1f, t);
		}
		theTexture.SetPixel(0, 0, color);
		theTexture.Apply();
		GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), theTexture);
	}
}
