/*
 * Inspector-set sound entry with clips and playback settings, plus unsaved runtime fields.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundPack : MonoBehaviour
{
	public eSoundFX type;
	public float volumeMul = 1f;
	public int pitchVariationInPercent = 0;
	public AudioClip[] clip;
	public float delay = 0.0f;
	[NonSerialized]
	[HideInInspector]
	public SoundGroup soundGroup;
	[NonSerialized]
	[HideInInspector]
	public float nextPlayMinTime = 0.0f;
	public virtual AudioClip GetClip()
	{
		// Integer Random.Range excludes its upper bound, so each index can be picked; a null or
		// empty array gives null.
		return clip != null && clip.Length >= 1 ? clip[UnityEngine.Random.Range(0, clip.Length)] : null;
	}
	void Main()
	{
	}
}
