/*
 * Destroys its game object `time` seconds after Start, one second by default.
 */
using System;
using UnityEngine;

[Serializable]
public class DeleteTimed : MonoBehaviour
{
	
	public float time;
	
	public DeleteTimed()
	{
		time = 1f;
	}
	
	public virtual void Start()
	{
		Destroy(gameObject, time);
	}
}
