/*
 * Simulates a die: Init stores the start position, Throw and ThrowBack reset it and launch it with
 * random spin, and IsReady polls until it nearly stops. Result maps whichever local axis points up
 * to a face, and readyResult caches the first nonzero result until the next throw or shake.
 */
using System;
using UnityEngine;

[Serializable]
public class Dice : MonoBehaviour
{
	
	public Vector3 pos;
	
	private int readyResult;
	
	/// <summary>
	/// An axis counts as vertical when its dot with world up reaches 0.97, which allows about 14
	/// degrees of tilt.
	/// </summary>
	private float max;
	
	public Dice()
	{
		readyResult = -1;
		max = 0.97f;
	}
	
	public virtual void Start()
	{
		Init();
	}
	
	public virtual void Init()
	{
		pos = transform.position;
	}
	
	public virtual void Throw()
	{
		readyResult = -1;
		gameObject.SetActive(true);
		transform.position = pos;
		transform.localEulerAngles = new Vector3((float) UnityEngine.Random.Range(0, 360), (float) UnityEngine.Random.Range(0, 360), (float) UnityEngine.Random.Range(0, 360));
		GetComponent<Rigidbody>().velocity = 2 * new Vector3(UnityEngine.Random.Range(-0.4f, 0), (float) UnityEngine.Random.Range(-3, 3), (float) UnityEngine.Random.Range(5, 6));
	}
	
	public virtual void ThrowBack()
	{
		Throw();
		// Replaces Throw's velocity with one whose Z is negative, sending the die the opposite
		// way.
		GetComponent<Rigidbody>().velocity = 2 * new Vector3(UnityEngine.Random.Range(-0.4f, 0), (float) UnityEngine.Random.Range(-3, 3), (float) UnityEngine.Random.Range(-5, -6));
	}
	
	public virtual void Shake()
	{
		if (gameObject.activeSelf)
		{
			readyResult = -1;
			GetComponent<Rigidbody>().velocity = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 1, UnityEngine.Random.Range(-0.5f, 0.5f));
		}
	}
	
	public virtual bool IsReady()
	{
		if (readyResult > 0)
		{
			return true;
		}
		if (GetComponent<Rigidbody>().velocity.magnitude > 0.05f)
		{
			return false;
		}
		int result = Result();
		if (result > 0)
		{
			readyResult = result;
			return true;
		}
		return false;
	}
	
	public virtual int Result()
	{
		if (readyResult > 0)
		{
			return readyResult;
		}
		float s = Vector3.Dot(transform.up, Vector3.up);
		if (s >= max)
		{
			return 1;
		}
		else if (s <= - max)
		{
			return 6;
		}
		s = Vector3.Dot(transform.right, Vector3.up);
		if (s >= max)
		{
			return 5;
		}
		else if (s <= - max)
		{
			return 2;
		}
		s = Vector3.Dot(transform.forward, Vector3.up);
		// Zero means no axis is near vertical, for example when the die rests on an edge, so
		// IsReady keeps waiting.
		return s >= max? 3 : s <= - max? 4 : 0;
	}
}
