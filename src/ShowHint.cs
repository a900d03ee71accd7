/// <summary>
/// The loading hints: texts "tHint0", "tHint1"… in the language file.
/// </summary>
public static class ShowHint
{
	/// <summary>
	/// The text of hint number hint, counting round when it passes the last one.
	/// </summary>
	public static string GetHintText(int hint)
	{
		int n = 0;
		while (Trl.Has("tHint" + n)) n++;
		return n == 0 ? "" : Trl.Get("tHint" + hint % n);
	}
}
