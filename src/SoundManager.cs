using UnityEngine;

/// <summary>
/// Plays the game's sound effects through its AudioSource. Each effect is a SoundPack below it
/// (its clips, volume, pitch variation and the least time between two plays); packs under one
/// SoundGroup share its delay and, with dontOverlapSounds, do not play over each other.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
	[System.NonSerialized] private static SoundManager inst;
	protected SoundPack[] packs;

	public virtual void Awake()
	{
		inst = this;
		packs = GetComponentsInChildren<SoundPack>(true);
		foreach (SoundPack p in packs)
			p.soundGroup = p.GetComponentInParent<SoundGroup>();
	}

	public virtual void OnDestroy()
	{
		if (inst == this) inst = null;
	}

	public static void Play(eSoundFX fx)
	{
		if (inst && MUI_data.Get(eCheck.Sound)) inst.PlayFX(fx);
	}

	public virtual void PlayFX(eSoundFX fx)
	{
		float now = Time.unscaledTime;
		foreach (SoundPack p in packs)
		{
			if (p.type != fx) continue;
			SoundGroup g = p.soundGroup;
			if (now < p.nextPlayMinTime || (g && now < g.nextPlayMinTime)) return;
			AudioClip clip = p.GetClip();
			if (!clip) return;
			p.nextPlayMinTime = now + p.delay;
			if (g) g.nextPlayMinTime = now + g.delay + (g.dontOverlapSounds ? clip.length : 0);
			audio.pitch = 1 + Random.Range(-p.pitchVariationInPercent, p.pitchVariationInPercent + 1) / 100f;
			audio.PlayOneShot(clip, p.volumeMul * MUI_data.GetFloat(eSlider.SoundVolume));
			return;
		}
	}
}
