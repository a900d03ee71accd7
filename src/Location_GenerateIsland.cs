/*
 * Lays out an open-sea location around an island seeded by Player.area. The cargo is put where a
 * cast toward the origin first meets geometry. The player starts near the cargo, reefs are added
 * from day 11, and the enemy is placed near the player. The cargo, player and enemy placement
 * repeats until the player and enemy are within 500 units.
 */
using System;
using UnityEngine;

[Serializable]
public class Location_GenerateIsland : MonoBehaviour
{
	public GameObject island;

	public Transform startPlayer;

	public Transform startEnemy;

	public Transform startCargo;

	[NonSerialized]
	public static GameObject[] reefPrefab;

	/// <summary>
	/// Reef counts are indexed by area modulo 9; e.g. area 5 uses entry 5, giving 3 reefs.
	/// </summary>
	public int[] reefNum = new int[9] { 0, 1, 1, 2, 0, 3, 4, 2, 5 };

	public virtual void Awake()
	{
		island.SendMessage("SetSeed", Player.area);
		island.SendMessage("InitRandom");
		UnityEngine.Random.seed = (int)Time.time;
		startCargo.position = GetCrateRandomPointAround(Vector3.zero, 20f);
		startPlayer.position = GetFreeRandomPointAround(startCargo.position, 200f, 100f);
		if (Player.day > 10)
		{
			int reefCount = reefNum[Player.area % reefNum.Length];
			for (int i = 0; i < reefCount; i++)
			{
				Vector3 freeRandomPointAround = GetFreeRandomPointAround(startPlayer.position, 300f, 50f);
				// A result equal to the origin is skipped, so no reef is created there.
				if (freeRandomPointAround != Vector3.zero)
				{
					Reef.Create(freeRandomPointAround);
				}
			}
		}
		startEnemy.position = GetFreeRandomPointAround(startPlayer.position, 300f, 300f);
		// Only the cargo, player and enemy are re-rolled here; reefs stay where the first pass put
		// them.
		while ((startPlayer.position - startEnemy.position).magnitude > 500f)
		{
			startCargo.position = GetCrateRandomPointAround(Vector3.zero, 20f);
			startPlayer.position = GetFreeRandomPointAround(startCargo.position, 200f, 100f);
			startEnemy.position = GetFreeRandomPointAround(startPlayer.position, 300f, 300f);
		}
	}

	public virtual Vector3 GetRandomPointAround(Vector3 pos, float radius)
	{
		Vector3 offset = new Vector3(UnityEngine.Random.Range(1f, 100f), 0f, UnityEngine.Random.Range(1f, 100f)).normalized * radius;
		// Both x and z may be negated, so unlike the base layout the offset can fall in any
		// quadrant.
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			offset.x = offset.x * -1f;
		}
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			offset.z = offset.z * -1f;
		}
		return pos + offset;
	}

	public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius)
	{
		Vector3 end = pos;
		// v is a random unit direction and v2 is v turned 90 degrees in the ground plane. Each
		// distance step tests +v, -v, +v2 and -v2 in that order.
		Vector3 v = GetRandomPointAround(Vector3.zero, 1f);
		Vector3 v2 = new Vector3(v.z, 0f, 0f - v.x);
		float distance = searchRadius;
		// Distances grow by 50 from searchRadius to below 3000. The first spot where a downward
		// cast from y=300 over 355 units hits nothing is returned at y=0; otherwise an error is
		// logged and pos is returned.
		while (distance < 3000f)
		{
			RaycastHit hitInfo = default(RaycastHit);
			Vector3 origin = pos + distance * v;
			origin.y = 300f;
			if (!Physics.SphereCast(origin, sphereRadius, -Vector3.up, out hitInfo, 355f))
			{
				origin.y = 0f;
				return origin;
			}
			origin = pos - distance * v;
			origin.y = 300f;
			if (!Physics.SphereCast(origin, sphereRadius, -Vector3.up, out hitInfo, 355f))
			{
				origin.y = 0f;
				return origin;
			}
			origin = pos + distance * v2;
			origin.y = 300f;
			if (!Physics.SphereCast(origin, sphereRadius, -Vector3.up, out hitInfo, 355f))
			{
				origin.y = 0f;
				return origin;
			}
			origin = pos - distance * v2;
			origin.y = 300f;
			if (!Physics.SphereCast(origin, sphereRadius, -Vector3.up, out hitInfo, 355f))
			{
				origin.y = 0f;
				return origin;
			}
			distance += 50f;
		}
		Debug.LogError("Trafiony w wyspe");
		return end;
	}

	public virtual Vector3 GetCrateRandomPointAround(Vector3 pos, float sphereR)
	{
		Vector3 end = pos;
		RaycastHit hitInfo = default(RaycastHit);
		// There is a single attempt: a point 3000 away casts back toward pos over 3000 units. The
		// flattened hit point is returned, or pos if the cast misses.
		Vector3 point = GetRandomPointAround(pos, 3000f);
		Vector3 direction = pos - point;
		point.y = 0f;
		if (Physics.SphereCast(point, sphereR, direction.normalized, out hitInfo, 3000f))
		{
			end = hitInfo.point;
			end.y = 0f;
			return end;
		}
		return end;
	}
}
