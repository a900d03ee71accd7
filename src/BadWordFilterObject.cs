/*
 * Keeps the object it sits on alive across scene loads.
 */
using System;
using UnityEngine;

[Serializable]
public class BadWordFilterObject : MonoBehaviour
{
	public virtual void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public virtual void Main()
	{
	}
}
