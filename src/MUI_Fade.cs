using System.Collections;
using UnityEngine;

/// <summary>
/// The screen fade of a scene: a black cover in front of the MUI camera, clear until Out darkens
/// it, with a line of text on it (the loading hint). Each Out moves on to the next hint.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(MeshRenderer))]
public class MUI_Fade : MonoBehaviour
{
	public TextMesh text;

	// The number of the hint for this fade (see ShowHint).
	[System.NonSerialized] public static int hint;
	[System.NonSerialized] private static MUI_Fade inst;

	public virtual void Awake()
	{
		inst = this;
		SetAlpha(0);
		if (text) text.gameObject.SetActive(false);
	}

	public static void Out(float time)
	{
		hint++;
		if (inst) inst.StartCoroutine(inst.FadeOut(time));
	}

	public static void SetText(string s)
	{
		if (!inst || !inst.text) return;
		inst.text.text = s;
		inst.text.gameObject.SetActive(true);
	}

	public virtual IEnumerator FadeOut(float time)
	{
		// Real time, so a paused game still fades.
		for (float t = 0; t < time; t += Time.unscaledDeltaTime)
		{
			SetAlpha(t / time);
			yield return null;
		}
		SetAlpha(1);
	}

	public virtual void SetAlpha(float a)
	{
		renderer.enabled = a > 0;
		renderer.material.color = new Color(0, 0, 0, a);
	}
}
