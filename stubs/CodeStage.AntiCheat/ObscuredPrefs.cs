// Replacement for the anti-cheat toolkit's ObscuredPrefs (a closed asset): PlayerPrefs whose keys
// and values are kept encrypted under a crypto key, with a checksum; a value that fails its
// checksum is reported to ObscuredCheatingDetector and read as missing. Called members only.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public enum DeviceLockLevel { None = 0, Soft = 1, Strict = 2 }

		static string cryptoKey = "e806f6";
		static string deviceId = "";
		public static bool preservePlayerPrefs;
		public static DeviceLockLevel lockToDevice = DeviceLockLevel.None;

		public static void SetNewCryptoKey(string newKey) { cryptoKey = newKey; }
		// Reads the device's id now rather than at the first locked write.
		public static void ForceLockToDeviceInit() { deviceId = SystemInfo.deviceUniqueIdentifier; }

		static string Key { get { return lockToDevice == DeviceLockLevel.None ? cryptoKey : cryptoKey + deviceId; } }

		static string Crypt(string text)
		{
			StringBuilder b = new StringBuilder(text.Length);
			string key = Key;
			for (int i = 0; i < text.Length; i++) b.Append((char)(text[i] ^ key[i % key.Length]));
			return b.ToString();
		}
		static string Encrypt(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(Crypt(text))); }
		static string Decrypt(string text) { return Crypt(Encoding.UTF8.GetString(Convert.FromBase64String(text))); }
		static int Checksum(string text) { int h = 17; foreach (char c in text) h = unchecked(h * 31 + c); return h; }
		static string PrefsKey(string key) { return Encrypt(key); }

		static void Write(string key, string type, string value)
		{
			PlayerPrefs.SetString(PrefsKey(key), Encrypt(type + ":" + Checksum(type + value) + ":" + value));
		}
		// The stored value, or null. A plain PlayerPrefs value of the same key moves over first.
		static string Read(string key, string type)
		{
			string pk = PrefsKey(key);
			if (!PlayerPrefs.HasKey(pk) && PlayerPrefs.HasKey(key))
			{
				string plain = type == "i" ? PlayerPrefs.GetInt(key).ToString() : PlayerPrefs.GetString(key);
				Write(key, type, plain);
				if (!preservePlayerPrefs) PlayerPrefs.DeleteKey(key);
			}
			if (!PlayerPrefs.HasKey(pk)) return null;
			string[] f;
			try { f = Decrypt(PlayerPrefs.GetString(pk)).Split(new[] { ':' }, 3); }
			catch (FormatException) { f = new string[0]; }
			if (f.Length != 3 || f[0] != type || f[1] != Checksum(type + f[2]).ToString())
			{
				CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.Report();
				return null;
			}
			return f[2];
		}

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(PrefsKey(key)) || PlayerPrefs.HasKey(key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(PrefsKey(key)); PlayerPrefs.DeleteKey(key); }
		public static void SetString(string key, string value) { Write(key, "s", value ?? ""); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Read(key, "s") ?? defaultValue; }
		public static void SetInt(string key, int value) { Write(key, "i", value.ToString()); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Read(key, "i");
			return v != null ? int.Parse(v) : defaultValue;
		}
		public static void Save() { PlayerPrefs.Save(); }
	}
}
