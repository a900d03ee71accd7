/*
 * Each frame, turns this object about its Z axis to match the target's yaw, skipping frames with
 * no target.
 */
using System;
using UnityEngine;

[Serializable]
public class Compass_Island : MonoBehaviour
{
	
	public Transform target;
	
	public Compass_Island()
	{
	}
	
	public virtual void Update()
	{
		if (target != null)
		{
			float f = target.eulerAngles.y;
			Vector3 v = transform.eulerAngles;
			v.z = f;
			transform.eulerAngles = v;
		}
	}
}
