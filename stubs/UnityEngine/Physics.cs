// Engine stand-in: physics without a simulation. Colliders take their bounds from their transform
// and size or radius; Raycast and SphereCast test those bounds; a trigger sends
// OnTriggerEnter/OnTriggerExit when it starts or stops overlapping another collider; a rigidbody
// moves by its velocity each frame (and falls, when it uses gravity and is not kinematic). As in
// Unity, a cast does not see a collider that it starts inside.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		[NonSerialized] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger;
		internal bool Live { get { return m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		// The distance along the ray to this collider grown by radius, or false.
		internal virtual bool Cast(Ray ray, float radius, out float distance)
		{
			Bounds b = bounds;
			b.Expand(radius * 2f);
			return b.IntersectRay(ray, out distance);
		}
		internal virtual bool Overlaps(Collider other) { return bounds.Intersects(other.bounds); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
		// The box is tested in its own space, so a turned box is hit where it really is.
		internal override bool Cast(Ray ray, float radius, out float distance)
		{
			Vector3 s = transform.lossyScale;
			Vector3 half = Vector3.Scale(size * 0.5f, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))) + Vector3.one * radius;
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 c = transform.TransformPoint(center);
			Ray local = new Ray(inv * (ray.origin - c), inv * ray.direction);
			return new Bounds(Vector3.zero, half * 2f).IntersectRay(local, out distance);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float worldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
		}
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2f); } }
		internal override bool Cast(Ray ray, float radius, out float distance)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = worldRadius + radius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			distance = 0f;
			if (q <= 0f) return true;
			float disc = b * b - q;
			if (b > 0f || disc < 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			return true;
		}
		internal override bool Overlaps(Collider other)
		{
			if (other is SphereCollider s)
				return (bounds.center - s.bounds.center).magnitude <= worldRadius + s.worldRadius;
			return other.bounds.SqrDistance(bounds.center) <= worldRadius * worldRadius;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;

		internal void Step()
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * Time.deltaTime;
			if (drag > 0f) velocity *= Mathf.Max(0f, 1f - drag * Time.deltaTime);
			// Nothing stops the body, so it passes through every other collider and no OnCollision
			// messages are sent, unlike Unity.
			transform.position += velocity * Time.deltaTime;
			if (angularVelocity != Vector3.zero)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * Time.deltaTime, angularVelocity) * transform.rotation;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Clear() { touching.Clear(); }
		internal static void Removed(Component c)
		{
			if (c is Collider col) touching.RemoveWhere(p => p.Item1 == (object)col || p.Item2 == (object)col);
		}

		static IEnumerable<Collider> Colliders()
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && col.Live) yield return col;
		}

		internal static void Step()
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy && go.GetComponent(typeof(Rigidbody)) is Rigidbody rb) rb.Step();
			Collider[] all = Colliders().ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			// Triggers fire here without a Rigidbody on either side, which Unity requires.
			// OnTriggerStay is never sent, while Unity sends it for every frame of an overlap.
			foreach (Collider trigger in all)
				if (trigger.isTrigger)
					foreach (Collider other in all)
						if (other != trigger && other.transform.root != trigger.transform.root && trigger.Overlaps(other) && !now.Contains((other, trigger)))
							now.Add((trigger, other));
			foreach ((Collider, Collider) p in now)
				if (!touching.Contains(p) && !touching.Contains((p.Item2, p.Item1))) Notify(p, "OnTriggerEnter");
			foreach ((Collider, Collider) p in touching.ToArray())
				if (!now.Contains(p) && !now.Contains((p.Item2, p.Item1))) Notify(p, "OnTriggerExit");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Notify((Collider, Collider) p, string message)
		{
			if (p.Item1) Messages.Send(p.Item1.gameObject, message, p.Item2, true, SendMessageOptions.DontRequireReceiver);
			if (p.Item2 && p.Item1) Messages.Send(p.Item2.gameObject, message, p.Item1, true, SendMessageOptions.DontRequireReceiver);
		}

		internal static RaycastHit Hit(Collider c, Ray ray, float distance)
		{
			RaycastHit h = new RaycastHit();
			h.collider = c;
			h.distance = distance;
			h.point = ray.GetPoint(distance);
			// The normal points from the bounds centre to the hit point, not along the surface
			// normal that Unity reports.
			Vector3 n = h.point - c.bounds.center;
			h.normal = n.sqrMagnitude > 0f ? n.normalized : -ray.direction;
			return h;
		}

		static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
				if (!c.isTrigger && InMask(c, layerMask) && c.Cast(ray, radius, out float d) && d > 0f && d <= maxDistance)
					hits.Add(Hit(c, ray, d));
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = SphereCastAll(ray, radius, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(new Ray(origin, direction), 0f, out RaycastHit h, maxDistance, layerMask);
		}
	}
}
