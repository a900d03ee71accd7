using UnityEngine;

/// <summary>
/// Plays the MUI's sounds (button clicks…) through its AudioSource; the clip of each eSoundDef is
/// the asset "MUI_Sound/" and its name.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(AudioSource))]
public class MUI_Sound : MonoBehaviour
{
	[System.NonSerialized] private static MUI_Sound inst;

	public virtual void Awake()
	{
		inst = this;
	}

	public static void Play(eSoundDef s)
	{
		AudioClip clip = Resources.Load("MUI_Sound/" + s) as AudioClip;
		if (inst && clip && MUI_data.Get(eCheck.Sound))
			inst.audio.PlayOneShot(clip, MUI_data.GetFloat(eSlider.SoundVolume));
	}
}
