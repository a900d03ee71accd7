using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The open world's shore: the land of the world map around the player, built as a grid of ground
/// cells wherever the world height map rises above the sea. The open world tells it which part of
/// the map to show (SetCenter and SetROffset, in map texture units), how much of the map (SetScaleXZ)
/// and how big it stands in the scene (SetSize); GenerateGround builds the ground and returns its
/// face count, GeneratePalms plants palms on it.
/// </summary>
[System.Serializable]
public class ShoreGenerator : MonoBehaviour
{
	public Texture2D heightMap;
	public float seaLevel = 0.5f;
	public float heightScale = 40f;
	public int cells = 32;
	public GameObject palmPrefab;
	public int palmEvery = 7;

	private Vector2 center;
	private Vector2 rOffset;
	private float scaleXZ = 1f;
	private float size = 1000f;
	private List<Vector3> land = new List<Vector3>();
	private List<GameObject> palms = new List<GameObject>();

	public virtual void SetCenter(Vector2 c)
	{
		center = c;
	}

	public virtual void SetScaleXZ(float s)
	{
		scaleXZ = s;
	}

	public virtual void SetSize(float s)
	{
		size = s;
	}

	public virtual void SetROffset(Vector2 o)
	{
		rOffset = o;
	}

	public virtual void GenerateGround(SendMessageParams result)
	{
		land.Clear();
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		float cell = size / cells;
		for (int x = 0; x < cells; x++)
			for (int z = 0; z < cells; z++)
			{
				// The cell's place on the map: scaleXZ of the map across the whole shore.
				Vector2 uv = center + (new Vector2(x + 0.5f, z + 0.5f) / cells - Vector2.one * 0.5f + rOffset) * scaleXZ;
				float h = heightMap ? heightMap.GetPixelBilinear(uv.x, uv.y).grayscale : 0f;
				if (h <= seaLevel)
					continue;
				Vector3 p = new Vector3((x - cells / 2) * cell, (h - seaLevel) * heightScale, (z - cells / 2) * cell);
				land.Add(p);
				int i = vertices.Count;
				vertices.Add(p);
				vertices.Add(p + new Vector3(cell, 0, 0));
				vertices.Add(p + new Vector3(cell, 0, cell));
				vertices.Add(p + new Vector3(0, 0, cell));
				triangles.AddRange(new int[] { i, i + 2, i + 1, i, i + 3, i + 2 });
			}
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter)
		{
			Mesh mesh = filter.mesh;
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateNormals();
		}
		result.iret1 = triangles.Count / 3;
	}

	public virtual void GeneratePalms()
	{
		foreach (GameObject palm in palms)
			Destroy(palm);
		palms.Clear();
		if (!palmPrefab)
			return;
		for (int i = 0; i < land.Count; i += palmEvery)
			palms.Add((GameObject)Instantiate(palmPrefab, transform.position + land[i], Quaternion.identity));
	}
}
