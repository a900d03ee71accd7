// Stands in for the Crosstales bad word filter: MultiManager.Contains and ReplaceAll, checking a
// text against a small word list of its own and against excessive punctuation.
using System.Text.RegularExpressions;

/// <summary>
/// Which checks a call runs.
/// </summary>
[System.Flags]
public enum ManagerMask
{
	None = 0,
	BadWord = 1,
	Punctuation = 2,
	All = 3
}

namespace Crosstales.BadWord
{
	public static class MultiManager
	{
		// Whole words, with the usual endings.
		static readonly Regex badWords = new Regex(@"\b(arse|ass|asshole|bastard|bitch|bollocks|cock|crap|cunt|dick|fuck|motherfucker|piss|prick|shit|slut|twat|wanker|whore)(s|es|er|ers|ing|ed|y)?\b", RegexOptions.IgnoreCase);
		// Three or more punctuation marks in a row.
		static readonly Regex punctuation = new Regex(@"[\p{P}\p{S}]{3,}");

		// The sources name the word lists to use; the stand-in has one list, used for any.
		public static bool Contains(string text, ManagerMask mask, string[] sources)
		{
			return ((mask & ManagerMask.BadWord) != 0 && badWords.IsMatch(text)) || ((mask & ManagerMask.Punctuation) != 0 && punctuation.IsMatch(text));
		}

		// Each bad word is replaced by as many '*' (the game filters chat for bad words only).
		public static string ReplaceAll(string text, ManagerMask mask, string[] sources)
		{
			return (mask & ManagerMask.BadWord) != 0 ? badWords.Replace(text, m => new string('*', m.Length)) : text;
		}
	}
}
