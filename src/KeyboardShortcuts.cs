using UnityEngine;

/// <summary>
/// The keys of the keyboard shortcuts. A shortcut does not fire while a window locks the input
/// keys (LockGameInput).
/// </summary>
public static class KeyboardShortcuts
{
	// One key for each KbdShortcut, in its order.
	private static readonly KeyCode[] keys = { KeyCode.A, KeyCode.D, KeyCode.T, KeyCode.P, KeyCode.F1 };

	public static bool GetKeyDown(KbdShortcut s)
	{
		return !LockGameInput.IsLockedInputKeys() && Input.GetKeyDown(keys[(int)s]);
	}

	public static string GetKeyName(KbdShortcut s)
	{
		return keys[(int)s].ToString();
	}
}
