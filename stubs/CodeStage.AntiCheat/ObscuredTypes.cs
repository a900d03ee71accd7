// Replacement for the anti-cheat toolkit's obscured value types (a closed asset). The game only
// gives each type a new crypto key per session; these keep it. Called members only.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Each struct only keeps the key it is given, and no value here is encrypted with it; in the
	/// anti-cheat toolkit, the obscured types use this key to encrypt values created after the
	/// call.
	/// </summary>
	public struct ObscuredBool { internal static byte cryptoKey; public static void SetNewCryptoKey(byte newKey) { cryptoKey = newKey; } }
	public struct ObscuredByte { internal static byte cryptoKey; public static void SetNewCryptoKey(byte newKey) { cryptoKey = newKey; } }
	public struct ObscuredChar { internal static char cryptoKey; public static void SetNewCryptoKey(char newKey) { cryptoKey = newKey; } }
	public struct ObscuredDecimal { internal static long cryptoKey; public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; } }
	public struct ObscuredDouble { internal static long cryptoKey; public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; } }
	public struct ObscuredFloat { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
	public struct ObscuredInt { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
	public struct ObscuredLong { internal static long cryptoKey; public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; } }
	public struct ObscuredQuaternion { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
	public struct ObscuredSByte { internal static sbyte cryptoKey; public static void SetNewCryptoKey(sbyte newKey) { cryptoKey = newKey; } }
	public struct ObscuredShort { internal static short cryptoKey; public static void SetNewCryptoKey(short newKey) { cryptoKey = newKey; } }
	public struct ObscuredString { internal static string cryptoKey; public static void SetNewCryptoKey(string newKey) { cryptoKey = newKey; } }
	public struct ObscuredUInt { internal static uint cryptoKey; public static void SetNewCryptoKey(uint newKey) { cryptoKey = newKey; } }
	public struct ObscuredULong { internal static ulong cryptoKey; public static void SetNewCryptoKey(ulong newKey) { cryptoKey = newKey; } }
	public struct ObscuredUShort { internal static ushort cryptoKey; public static void SetNewCryptoKey(ushort newKey) { cryptoKey = newKey; } }
	public struct ObscuredVector2 { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
	public struct ObscuredVector3 { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
}
