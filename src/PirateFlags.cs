using System;
using System.Collections.Generic;

/// <summary>
/// The pirate flags the player has won, by the pirate's party number; a flag can be flown as the
/// player's own.
/// </summary>
[Serializable]
public class PirateFlags
{
	public List<int> flags = new List<int>();

	public virtual bool HasFlag(int party)
	{
		return flags.Contains(party);
	}

	public virtual void AddFlag(int party)
	{
		if (!HasFlag(party))
			flags.Add(party);
	}

	public virtual int Count()
	{
		return flags.Count;
	}

	public virtual string GetSaveString()
	{
		return string.Join(".", flags);
	}

	public virtual void LoadFromString(string s)
	{
		flags.Clear();
		foreach (string f in s.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
			flags.Add(int.Parse(f));
	}
}
