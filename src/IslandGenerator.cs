using UnityEngine;

/// <summary>
/// The island of an area's level. Seeded with the area (SetSeed) and given one of the area's
/// height maps (SetHMap), InitRandom shapes it: its size and turn are the same on every visit.
/// </summary>
[System.Serializable]
public class IslandGenerator : MonoBehaviour
{
	public float minSize = 0.7f;
	public float maxSize = 1.3f;
	private int seed;
	private Texture hmap;

	public virtual void SetSeed(int s)
	{
		seed = s;
	}

	public virtual void SetHMap(Texture t)
	{
		hmap = t;
	}

	public virtual void InitRandom()
	{
		Random.seed = seed;
		transform.localScale = new Vector3(Random.Range(minSize, maxSize), 1, Random.Range(minSize, maxSize));
		transform.Rotate(0, Random.Range(0, 360), 0);
		if (hmap)
			renderer.material.mainTexture = hmap;
	}
}
