// Engine stand-in: the part of the Unity player that runs the scene. It keeps the scene's objects,
// runs the life cycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), steps
// coroutines, destroys at the end of the frame and loads levels. The example program
// and the tests drive it with RunFrame/RunFrames/Wait.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<GameObject> held = new List<GameObject>();
		static string pendingLevel;
		static AsyncOperation pendingOperation;
		public static bool inFrame { get; private set; }
		// Called after a level is loaded and before OnLevelWasLoaded: the place where a scene's
		// objects would come from.
		public static event Action<string> LevelLoaded;

		internal static void Register(GameObject go) { scene.Add(go); }
		internal static GameObject[] SceneObjects() { return scene.Where(go => !go.destroyed).ToArray(); }
		public static GameObject[] RootObjects() { return SceneObjects().Where(go => go.transform.parent == null).ToArray(); }

		// Clears the scene, the time and the input: a fresh start for each test.
		public static void Reset()
		{
			foreach (GameObject go in RootObjects()) DestroyNow(go);
			scene.Clear();
			toDestroy.Clear();
			held.Clear();
			pendingLevel = null;
			pendingOperation = null;
			Coroutines.Clear();
			Physics.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		// Runs frames until this many seconds of game time have passed (real frames when paused).
		public static void Wait(float seconds)
		{
			float end = Time.time + seconds, endUnscaled = Time.unscaledTime + seconds;
			while (Time.timeScale > 0f ? Time.time < end - 1E-4f : Time.unscaledTime < endUnscaled - 1E-4f) RunFrame();
		}

		public static void RunFrame()
		{
			// A web request's answer comes in real time: meanwhile a frame lasts as long as in the game.
			if (WWW.inFlight > 0) System.Threading.Thread.Sleep((int)(Time.frameStep * 1000));
			Time.Advance();
			inFrame = true;
			try
			{
				foreach (MonoBehaviour b in Behaviours())
				{
					if (b.started || !b.awoken || !b.isActiveAndEnabled || b.destroyed) continue;
					b.started = true;
					object r = Messages.Life(b, "Start");
					if (r is System.Collections.IEnumerator e) b.StartCoroutine(e);
				}
				Physics.Step();
				foreach (MonoBehaviour b in Behaviours())
					if (b.started && b.isActiveAndEnabled && !b.destroyed) Messages.Life(b, "Update");
				Coroutines.Step(false);
				foreach (MonoBehaviour b in Behaviours())
					if (b.started && b.isActiveAndEnabled && !b.destroyed) Messages.Life(b, "LateUpdate");
				foreach (MonoBehaviour b in Behaviours())
					if (b.started && b.isActiveAndEnabled && !b.destroyed) Messages.Life(b, "OnGUI");
				Coroutines.Step(true);
				EndOfFrame();
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b) yield return b;
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
			{
				if (d.Value > Time.time) continue;
				toDestroy.Remove(d);
				DestroyNow(d.Key);
			}
			if (pendingLevel != null) DoLoadLevel();
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform c in go.transform.children.ToArray()) DestroyNow(c.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				go.destroyed = true;
				go.activeState = false;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.transform.destroyed = true;
				scene.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component comp) DestroyComponent(comp);
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.onEnableCalled) { b.onEnableCalled = false; Messages.Life(b, "OnDisable"); }
				Coroutines.StopAll(b);
				if (b.awoken) Messages.Life(b, "OnDestroy");
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			Physics.Removed(c);
		}

		// A scene being read: its objects are in place, active as they are set, but none wakes until
		// Release, which wakes them in order as a loaded scene's; what an Awake or OnEnable switched
		// off stays off.
		public static void Hold(GameObject go)
		{
			go.activeState = false;
			held.Add(go);
		}

		public static void Release()
		{
			GameObject[] list = held.ToArray();
			held.Clear();
			foreach (GameObject go in list) RefreshActive(go);
		}

		// A component added to an active object wakes at once.
		internal static void Added(Component c)
		{
			if (c is MonoBehaviour b && c.gameObject.activeState) Wake(b);
		}

		internal static void Required(GameObject go, Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(r.m_Type0) == null) go.AddComponent(r.m_Type0);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Life(b, "Awake");
			}
			if (b.enabled && !b.onEnableCalled && b.gameObject.activeState && !b.destroyed)
			{
				b.onEnableCalled = true;
				Messages.Life(b, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			Coroutines.StopAll(b);
			if (b.onEnableCalled)
			{
				b.onEnableCalled = false;
				Messages.Life(b, "OnDisable");
			}
		}

		// Brings the cached activity of a subtree up to date, waking what became active and
		// disabling what became inactive.
		internal static void RefreshActive(GameObject go)
		{
			if (go == null || go.template || held.Contains(go)) return;
			bool now = go.activeInHierarchy;
			if (now != go.activeState)
			{
				go.activeState = now;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.destroyed) continue;
					if (now) Wake(b); else Sleep(b);
					if (go.activeState != now) return;
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) RefreshActive(child.gameObject);
		}

		internal static void EnabledChanged(Behaviour beh)
		{
			if (!(beh is MonoBehaviour b) || !b.gameObject.activeState || b.destroyed) return;
			if (b.enabled) Wake(b);
			else if (b.onEnableCalled)
			{
				b.onEnableCalled = false;
				Messages.Life(b, "OnDisable");
			}
		}

		internal static void LoadLevel(string name, AsyncOperation op)
		{
			pendingLevel = name;
			pendingOperation = op;
			if (!inFrame) DoLoadLevel();
		}

		static void DoLoadLevel()
		{
			string name = pendingLevel;
			AsyncOperation op = pendingOperation;
			pendingLevel = null;
			pendingOperation = null;
			foreach (GameObject go in RootObjects())
				if (!go.dontDestroyOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			if (op != null) op.Done();
			LevelLoaded?.Invoke(name);
			foreach (GameObject go in SceneObjects())
				Messages.Send(go, "OnLevelWasLoaded", 0, true, SendMessageOptions.DontRequireReceiver);
		}

		// The player sends OnApplicationQuit, then destroys the scene's objects.
		internal static void Quit()
		{
			foreach (MonoBehaviour b in Behaviours()) if (b.awoken) Messages.Life(b, "OnApplicationQuit");
			foreach (GameObject go in RootObjects()) DestroyNow(go);
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		// A component type named by its class name, looked up in all loaded assemblies.
		public static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) break;
				t = null;
			}
			types[name] = t;
			return t;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
