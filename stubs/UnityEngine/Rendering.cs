// Engine stand-in: rendering draws nothing. Renderers, materials, textures, meshes, cameras and
// lights keep the values set on them; a camera still projects between screen and world, so that a
// click can find what lies under it; a TextMesh keeps its text, and the active ones are what the
// screen shows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Empty: Unity sets a colour that every shader reads, but here nothing is stored.
		/// </summary>
		public static void SetGlobalColor(string propertyName, Color color) { }
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		[NonSerialized] Dictionary<string, object> values = new Dictionary<string, object>();

		public Material() { }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			values = new Dictionary<string, object>(source.values);
		}
		internal override Object CloneAsset() { return new Material(this); }

		T Get<T>(string key, T fallback) { return values.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { values[name + "_ST_offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { values[name + "_ST_scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		internal Texture2D() : this(1, 1) { }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		/// <summary>
		/// Takes a single pixel, truncating u times width and v times height, and blends no
		/// neighbours as Unity's does.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
		/// <summary>
		/// Empty, unlike Unity, which uploads the pixels here; in this stub SetPixel already
		/// changes what GetPixel returns.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}
		/// <summary>
		/// Empty, unlike Unity, which frees the texture's hardware resources.
		/// </summary>
		public void Release() { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Color[] colors = new Color[0];
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
		/// <summary>
		/// Sets every normal to up instead of computing it from the triangles as Unity does; only
		/// the count matches the vertices.
		/// </summary>
		public void RecalculateNormals() { normals = vertices.Select(v => Vector3.up).ToArray(); }
		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.vertices = (Vector3[])vertices.Clone(); m.triangles = (int[])triangles.Clone(); m.uv = (Vector2[])uv.Clone();
			m.uv2 = (Vector2[])uv2.Clone(); m.normals = (Vector3[])normals.Clone(); m.colors = (Color[])colors.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		// Reading mesh gives this filter its own copy, as in Unity.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh { name = name };
				else if (!meshOwned) m_Mesh = (Mesh)m_Mesh.CloneAsset();
				meshOwned = true;
				return m_Mesh;
			}
			set { m_Mesh = value; meshOwned = true; }
		}
		[NonSerialized] bool meshOwned;
	}

	public class Renderer : Component
	{
		[NonSerialized] bool materialOwned;
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; materialOwned = false; }
		}
		// Reading material gives this renderer its own copy of the shared material, as in Unity.
		public Material material
		{
			get
			{
				if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
				if (sharedMaterials[0] == null) sharedMaterials[0] = new Material { name = name };
				else if (!materialOwned) sharedMaterials[0] = new Material(sharedMaterials[0]) { name = sharedMaterials[0].name + " (Instance)" };
				materialOwned = true;
				return sharedMaterials[0];
			}
			set { sharedMaterial = value; materialOwned = true; }
		}
		// A unit box under the transform: the mesh is art that is not here.
		public Bounds bounds
		{
			get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
	}

	public class MeshRenderer : Renderer { }

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		/// <summary>
		/// The setter ignores its value, so aspect always follows the pixel size, whereas Unity
		/// lets a script override it.
		/// </summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public static Camera[] allCameras
		{
			get { return ((Camera[])FindObjectsOfType(typeof(Camera))).OrderByDescending(c => c.depth).ToArray(); }
		}

		// -1..1 across the view, and the ray through that point.
		public Ray ViewportPointToRay(Vector3 p)
		{
			float nx = p.x * 2f - 1f, ny = p.y * 2f - 1f;
			Transform t = transform;
			if (orthographic)
				return new Ray(t.position + t.right * nx * orthographicSize * aspect + t.up * ny * orthographicSize, t.forward);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(t.position, t.forward + t.right * nx * h * aspect + t.up * ny * h);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight, 0f)); }
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			if (orthographic)
				return new Vector3((l.x / (orthographicSize * aspect) + 1f) / 2f, (l.y / orthographicSize + 1f) / 2f, l.z);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Mathf.Abs(l.z) < 1E-6f ? 1E-6f : l.z;
			return new Vector3((l.x / (z * h * aspect) + 1f) / 2f, (l.y / (z * h) + 1f) / 2f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		// p.z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Ray r = ViewportPointToRay(p);
			return r.GetPoint(orthographic ? p.z : p.z / Vector3.Dot(r.direction, transform.forward));
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z)); }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public FontStyle fontStyle;
		public TextAlignment alignment;
		public float characterSize = 1f;
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
