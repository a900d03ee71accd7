/*
 * Sets up a town-island location: the island is seeded and given a height map from Player.area,
 * and the fort is initialised if one is assigned. The enemy start is then searched outward from
 * the fort's position, and the player-attack start outward from the enemy.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Location_GenerateTownIsland : MonoBehaviour
{
	public GameObject island;

	public Texture[] hmap;

	public Transform startEnemy;

	public Transform startPlayerAttack;

	public Transform startPlayer;

	public FortGenerator fort;

	[NonSerialized]
	public static GameObject floatingCrate;

	public virtual void Awake()
	{
		island.SendMessage("SetSeed", Player.area);
		island.SendMessage("SetHMap", hmap[Player.area % hmap.Length]);
		island.SendMessage("InitRandom");
		Vector3 pos;
		// The fort is initialised before its position is read, so the search centres on the fort
		// after its own setup; without a fort the world origin is used.
		if (fort)
		{
			fort.Init();
			pos = fort.transform.position;
		}
		else
		{
			pos = Vector3.zero;
		}
		UnityEngine.Random.seed = (int)Time.time;
		startEnemy.position = GetFreeRandomPointAround(pos, 100f, 250f);
		startPlayerAttack.position = GetFreeRandomPointAround(startEnemy.position, 250f, 150f);
		Vector3 position2 = startPlayerAttack.position;
		// The search returns y=0, so the attack start ends up 40 units below that.
		position2.y = position2.y - 40f;
		startPlayerAttack.position = position2;
	}

	public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius)
	{
		Vector3 end = pos;
		// z is fixed at 1 before normalising, so the search direction always has a positive z
		// component.
		Vector3 direction = new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, 1f).normalized;
		float distance = searchRadius;
		// Steps of 20 from searchRadius up to below 3000 along one direction. The first spot where
		// a downward cast hits nothing wins; otherwise an error is logged and pos is returned.
		while (distance < 3000f)
		{
			RaycastHit hitInfo = default(RaycastHit);
			Vector3 point = pos + distance * direction;
			point.y = 300f;
			if (!Physics.SphereCast(point, sphereRadius, -Vector3.up, out hitInfo, 355f))
			{
				point.y = 0f;
				return point;
			}
			distance += 20f;
		}
		Debug.LogError("Trafiony w wyspe");
		return end;
	}
}
