// Replacement for the anti-cheat toolkit's detectors (a closed asset). ObscuredCheatingDetector
// calls back when an obscured pref fails its checksum; SpeedHackDetector compares two real clocks
// once a second (a speed hack speeds up one of them) and calls back when they drift apart.
using System;
using System.Diagnostics;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		static Action detected;
		public static void StartDetection(Action callback) { detected = callback; }
		internal static void Report() { detected?.Invoke(); }
	}

	public class SpeedHackDetector : MonoBehaviour
	{
		// Allowed drift between the clocks, in milliseconds a check.
		const long tolerance = 250;
		static SpeedHackDetector instance;
		Action detected;
		readonly Stopwatch ticks = Stopwatch.StartNew();
		DateTime start = DateTime.UtcNow;
		float nextCheck;

		public static void StartDetection(Action callback)
		{
			if (!instance)
			{
				GameObject go = new GameObject("Anti-Cheat Toolkit Detectors");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SpeedHackDetector>();
			}
			instance.detected = callback;
			instance.enabled = true;
		}
		public static void StopDetection() { if (instance) instance.enabled = false; }
		public static void Dispose() { if (instance) Destroy(instance.gameObject); instance = null; }

		public void Update()
		{
			if (Time.unscaledTime < nextCheck) return;
			nextCheck = Time.unscaledTime + 1f;
			long drift = ticks.ElapsedMilliseconds - (long)(DateTime.UtcNow - start).TotalMilliseconds;
			ticks.Restart();
			start = DateTime.UtcNow;
			if (Math.Abs(drift) > tolerance && detected != null) detected();
		}
	}
}
