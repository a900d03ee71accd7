using System;
using UnityEngine;

/// <summary>
/// The cargo of a ship or a warehouse: a count for each cargo type within a size given in weight.
/// A warehouse also keeps, for each type, whether the merchant guild sells its production at once.
/// </summary>
[Serializable]
public class CargoHold
{
	public int size;
	public int[] count = new int[(int)eCargo.num];
	public bool[] merchantAuto = new bool[(int)eCargo.num];

	/// <summary>
	/// A new hold comes stocked with cannon balls for a tenth of its size.
	/// </summary>
	public virtual void Init(int s)
	{
		size = s;
		Clear();
		Add(eCargo.ball, s / 10);
	}

	public virtual void Clear()
	{
		count = new int[(int)eCargo.num];
	}

	public virtual void ExpandBy(int s)
	{
		size += s;
	}

	public virtual int GetSize()
	{
		return size;
	}

	public virtual int GetCount(eCargo c)
	{
		return count[(int)c];
	}

	/// <summary>
	/// Adds (or, with a negative amount, takes) cargo; the count never drops below zero.
	/// </summary>
	public virtual void Add(eCargo c, int amount)
	{
		count[(int)c] = Mathf.Max(0, count[(int)c] + amount);
	}

	public virtual void ClearCargo(eCargo c)
	{
		count[(int)c] = 0;
	}

	public virtual int GetTotalWeight()
	{
		int w = 0;
		for (int i = 0; i < count.Length; i++)
			w += Cargo.GetWeight((eCargo)i, count[i]);
		return w;
	}

	public virtual int GetFreeSpace()
	{
		return Mathf.Max(0, size - GetTotalWeight());
	}

	/// <summary>
	/// How many more of this cargo fit.
	/// </summary>
	public virtual int GetFreeSpaceFor(eCargo c)
	{
		int w = Cargo.GetWeight(c, 1);
		return w > 0 ? GetFreeSpace() / w : int.MaxValue;
	}

	public virtual int GetTotalSellCargoValue()
	{
		int v = 0;
		for (int i = 0; i < count.Length; i++)
			v += Cargo.SellPrice(i) * count[i];
		return v;
	}

	public virtual bool GetMerchantAuto(int c)
	{
		return merchantAuto[c];
	}

	public virtual string GetSaveString()
	{
		string s = size.ToString();
		for (int i = 0; i < count.Length; i++)
			s += "," + count[i] + (merchantAuto[i] ? "a" : string.Empty);
		return s;
	}

	public virtual void LoadFromString(string s)
	{
		string[] f = s.Split(',');
		size = int.Parse(f[0]);
		Clear();
		merchantAuto = new bool[(int)eCargo.num];
		for (int i = 1; i < f.Length && i <= count.Length; i++)
		{
			merchantAuto[i - 1] = f[i].EndsWith("a");
			count[i - 1] = int.Parse(f[i].TrimEnd('a'));
		}
	}
}
