/*
 * Inspector-set delay and overlap flag, plus an unsaved next-play time.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundGroup : MonoBehaviour
{
	public float delay = 0.0f;
	public bool dontOverlapSounds = true;
	[NonSerialized]
	[HideInInspector]
	public float nextPlayMinTime = 0.0f;
	void Main()
	{
	}
}
