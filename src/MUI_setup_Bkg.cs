using UnityEngine;

/// <summary>
/// A window background whose border keeps its width however the object is scaled: "Calculate"
/// (sent after a resize) rebuilds its mesh as 3 x 3 quads, the outer ones border units wide.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(MeshFilter))]
public class MUI_setup_Bkg : MonoBehaviour
{
	public float border = 0.3f;

	public virtual void Calculate()
	{
		Vector3 s = transform.localScale;
		float bx = Mathf.Min(0.5f, border / Mathf.Max(Mathf.Abs(s.x), 0.0001f));
		float by = Mathf.Min(0.5f, border / Mathf.Max(Mathf.Abs(s.y), 0.0001f));
		float[] xs = { -0.5f, bx - 0.5f, 0.5f - bx, 0.5f };
		float[] ys = { -0.5f, by - 0.5f, 0.5f - by, 0.5f };
		Vector3[] v = new Vector3[16];
		Vector2[] uv = new Vector2[16];
		int[] tri = new int[54];
		for (int i = 0; i < 16; i++)
		{
			v[i] = new Vector3(xs[i % 4], ys[i / 4], 0);
			uv[i] = new Vector2(i % 4 / 3f, i / 4 / 3f);
		}
		for (int c = 0, k = 0; c < 9; c++, k += 6)
		{
			int a = c / 3 * 4 + c % 3;
			tri[k] = a; tri[k + 1] = a + 4; tri[k + 2] = a + 1;
			tri[k + 3] = a + 1; tri[k + 4] = a + 4; tri[k + 5] = a + 5;
		}
		Mesh m = GetComponent<MeshFilter>().mesh;
		m.Clear();
		m.vertices = v;
		m.uv = uv;
		m.triangles = tri;
		m.RecalculateNormals();
	}
}
