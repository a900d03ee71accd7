// Engine stand-in: the player's services: Time (a fixed step a frame, scaled), Random (one seeded
// generator), Debug (one console line each), PlayerPrefs (kept in a text file in the working folder),
// Application and Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		// The fixed length of one frame, in unscaled seconds.
		public const float frameStep = 0.02f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance()
		{
			frameCount++;
			// Every frame advances by the same 0.02 unscaled seconds however long it really took,
			// unlike Unity, where deltaTime is the measured frame time.
			unscaledDeltaTime = frameStep;
			unscaledTime += frameStep;
			deltaTime = frameStep * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Random
	{
		// A xorshift generator whose whole state is the seed, so that reading the seed and
		// setting it back resumes the same sequence.
		static uint state = (uint)Environment.TickCount | 1u;

		public static int seed
		{
			get { return (int)state; }
			set { state = value == 0 ? 0x9E3779B9u : (uint)value; }
		}
		static uint Next()
		{
			uint x = state;
			x ^= x << 13; x ^= x >> 17; x ^= x << 5;
			return state = x;
		}
		// 0 to 1, both included.
		public static float value { get { return Next() / (float)uint.MaxValue; } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		// The maximum is excluded; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		// What was logged, kind and line, for tests that look at it.
		public static readonly List<KeyValuePair<LogType, string>> lines = new List<KeyValuePair<LogType, string>>();

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (lines) lines.Add(new KeyValuePair<LogType, string>(type, text));
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
	}

	public static class PlayerPrefs
	{
		// The file, in the working folder, that keeps the prefs from one run to the next.
		public static string path = "PlayerPrefs.txt";
		static Dictionary<string, object> prefs;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					// Unity keeps prefs in the platform's own store. This stub keeps them in the
					// text file, reads it on first use and writes it back when the process exits.
					AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							string[] f = line.Split('\t');
							if (f.Length != 3) continue;
							string key = Unescape(f[0]), v = Unescape(f[2]);
							if (f[1] == "i") prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
							else if (f[1] == "f") prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
							else prefs[key] = v;
						}
				}
				return prefs;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void Save()
		{
			if (prefs == null) return;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> p in prefs)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				b.Append(Escape(p.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(path, b.ToString(), Encoding.UTF8);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// Always LinuxPlayer whatever the machine, unlike Unity, which reports the platform it
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		// The pages the game asked to open, last one last.
		public static readonly List<string> openedURLs = new List<string>();
		public static bool quitRequested { get; private set; }

		public static void LoadLevel(string name) { Engine.LoadLevel(name, null); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadLevel(name, op);
			return op;
		}
		/// <summary>
		/// Opens nothing, unlike Unity: the URL is only recorded and logged.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit() { quitRequested = true; Engine.Quit(); }
		internal static void Reset()
		{
			loadedLevelName = "";
			targetFrameRate = -1;
			quitRequested = false;
			openedURLs.Clear();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Plain fields with fixed defaults, unlike Unity, where width and height are read-only and
		/// follow the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}
}

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>
		/// Built from the machine and user names rather than derived from the device as in Unity.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
	}
}
