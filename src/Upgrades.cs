using System;
using System.Collections.Generic;

/// <summary>
/// A set of upgrade ids: the player's skills (Player.upgrade, eSkill ids) or a ship's upgrades
/// (Manifest.upgrade, eUpgrade ids).
/// </summary>
[Serializable]
public class Upgrades
{
	public List<int> ids = new List<int>();

	public virtual bool Has(int id)
	{
		return ids.Contains(id);
	}

	public virtual bool Has(UpgradeType id)
	{
		return Has((int)id);
	}

	public virtual void Add(int id)
	{
		if (!Has(id))
			ids.Add(id);
	}

	public virtual void Remove(int id)
	{
		ids.Remove(id);
	}

	public virtual string GetSaveString()
	{
		return string.Join(".", ids);
	}

	public virtual void LoadFromString(string s)
	{
		ids.Clear();
		foreach (string id in s.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
			ids.Add(int.Parse(id));
	}
}
