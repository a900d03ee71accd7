/*
 * Builds a base location when it wakes. The island is seeded and given a height map from
 * Player.area, and the enemy and player-attack start points are then placed on open water.
 * Placement drops sphere casts straight down and widens the search ring until nothing is hit.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Location_GenerateBase : MonoBehaviour
{
	public GameObject island;
	public Transform startPlayer;
	public Transform startEnemy;
	public Transform startPlayerAttack;
	public Texture[] hmap;

	[NonSerialized]
	public static GameObject floatingCrate;

	public virtual void Awake()
	{
		island.SendMessage("SetSeed", Player.area);
		// The height map is chosen by area modulo the array length; e.g. area 7 with 3 maps uses
		// index 1.
		island.SendMessage("SetHMap", hmap[Player.area % hmap.Length]);
		island.SendMessage("InitRandom");
		// Reseeded from the clock after island setup, so the island stays reproducible per area
		// while the start points vary.
		UnityEngine.Random.seed = (int)Time.time;
		startEnemy.position = GetFreeRandomPointAround(startPlayer.position, 400f, 100f);
		startPlayerAttack.position = GetFreeRandomPointAround(startEnemy.position, 200f, 100f);
	}

	public virtual Vector3 GetRandomPointAround(Vector3 pos, float radius)
	{
		// x is always positive because both ranges start at 1, and only z may be negated. Results
		// therefore always lie on the +x side of pos.
		Vector3 offset = new Vector3(UnityEngine.Random.Range(1f, 100f), 0f, UnityEngine.Random.Range(1f, 100f)).normalized * radius;
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			offset.z = offset.z * -1f;
		}
		return pos + offset;
	}

	/// <summary>
	/// Tries radii of 400, 450 and so on up to 1150 with the default arguments (16 tries), each at
	/// a new random direction. A point counts as free when a downward cast from y=300 over 355
	/// units hits nothing. If none is free, pos is returned unchanged.
	/// </summary>
	public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float startRadius, float sphereRadius)
	{
		Vector3 end = pos;
		float radius = startRadius;
		while (radius < 1200f)
		{
			RaycastHit hitInfo = default(RaycastHit);
			Vector3 point = GetRandomPointAround(pos, radius);
			point.y = 300f;
			if (!Physics.SphereCast(point, sphereRadius, -Vector3.up, out hitInfo, 355f))
			{
				point.y = 0f;
				return point;
			}
			radius += 50f;
		}
		return end;
	}

	/// <summary>
	/// Picks a point 1000 away and casts toward pos, returning the flattened first hit. There are
	/// 34 attempts (i from 200 by 30), and pos is returned if all of them miss.
	/// </summary>
	public virtual Vector3 GetCrateRandomPointAround(Vector3 pos)
	{
		Vector3 end = pos;
		int i = 200;
		while (i < 1200)
		{
			RaycastHit hitInfo = default(RaycastHit);
			Vector3 point = GetRandomPointAround(pos, 1000f);
			Vector3 direction = pos - point;
			point.y = 0f;
			if (Physics.SphereCast(point, 3.5f, direction.normalized, out hitInfo, 1000f))
			{
				end = hitInfo.point;
				end.y = 0f;
				return end;
			}
			i += 30;
		}
		return end;
	}
}
