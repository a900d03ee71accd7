/*
 * Keeps fifteen integer slots of player specials as EncodedInt values and turns them into and out
 * of a pipe-separated string. Every public method except Init runs Init first when the array is
 * null, so any of them may be called first. A flag counts as set when its slot is above zero, and
 * the repair-kit slot in slot 0 is clamped to at least zero.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class Special
{
	/// <summary>
	/// Indexed by slot 0 to 14 and null until Init runs.
	/// </summary>
	private EncodedInt[] values;
	public virtual void Init()
	{
		values = new EncodedInt[15];
		for (int i = 0; i < 15; i++)
		{
			SetVal(i, 0);
		}
		// Slot 5 starts at -1, not 0, so GetBaseUnderSiege reads -1 right after Init.
		ClearBaseUnderSiege();
	}
	public virtual bool Has(eSpecial i)
	{
		if (values == null)
		{
			Init();
		}
		// The enum value is used as the slot index, and any positive stored value counts as set.
		return GetVal((int)i) > 0;
	}
	protected virtual int GetVal(int i)
	{
		return values[i].getValue();
	}
	protected virtual void SetVal(int i, int val)
	{
		values[i] = (EncodedInt)val;
	}
	public virtual string GetSaveString()
	{
		if (values == null)
		{
			Init();
		}
		string text = string.Empty;
		for (int i = 0; i < 15; i++)
		{
			// Each slot's string form is followed by a pipe, the last one included, so the result
			// ends with '|'.
			text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition((object)values[i], "|"));
		}
		return text;
	}
	public virtual void LoadFromString(string str)
	{
		if (values == null)
		{
			Init();
		}
		string[] array = str.Split(new char[]{ '|' });
		// The trailing pipe leaves an empty last piece, and a string with fewer pieces leaves the
		// later slots unchanged.
		for (int i = 0; i < 15 && i < array.Length; i++)
		{
			// Empty pieces keep the current value, and non-numeric text makes Int32.Parse throw.
			if (array[i].Length > 0)
			{
				SetVal(i, Int32.Parse(array[i]));
			}
		}
		// This runs after every piece is parsed, so the ad-removal slot holds the loaded value.
		if (HasRemovedAds())
		{
			GameAdsController.OnHasRemovedAds();
		}
		// A negative saved repair-kit count is clamped to zero, the same as in AddRepairKit and
		// SetRepairKitCount.
		if (GetVal(0) < 0)
		{
			SetVal(0, 0);
		}
	}
	/// <summary>
	/// Clears slots 0 to 3, 8 to 11, 13 and 14, while slots 4 to 7 and 12 keep their values.
	/// </summary>
	public virtual void TestResetPremiumSpecials()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(0, 0);
		SetVal(1, 0);
		SetVal(2, 0);
		SetVal(3, 0);
		SetVal(8, 0);
		SetVal(9, 0);
		SetVal(10, 0);
		SetVal(11, 0);
		SetVal(13, 0);
		SetVal(14, 0);
	}
	public virtual void AddRepairKit(int i)
	{
		if (values == null)
		{
			Init();
		}
		// A negative i subtracts: a count of 2 plus -5 gives -3, which is then clamped to 0.
		SetVal(0, GetVal(0) + i);
		if (GetVal(0) < 0)
		{
			SetVal(0, 0);
		}
	}
	public virtual void SetRepairKitCount(int cnt)
	{
		if (values == null)
		{
			Init();
		}
		SetVal(0, cnt);
		if (GetVal(0) < 0)
		{
			SetVal(0, 0);
		}
	}
	public virtual int GetRepairKitCount()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(0);
	}
	public virtual void SetPremiumTowns()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(1, 1);
	}
	public virtual bool HasPremiumTowns()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(1) > 0;
	}
	public virtual void SetPremiumHouses()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(2, 1);
	}
	public virtual bool HasPremiumHouses()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(2) > 0;
	}
	public virtual void SetBaseFort()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(8, 1);
	}
	public virtual bool HasBaseFort()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(8) > 0;
	}
	public virtual void SetPremiumCustomization()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(9, 1);
	}
	public virtual bool HasPremiumCustomization()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(9) > 0;
	}
	public virtual void SetPremiumGiftGiver()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(10, 1);
	}
	public virtual bool HasPremiumGiftGiver()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(10) > 0;
	}
	public virtual void SetPremiumClanLeader()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(11, 1);
	}
	public virtual bool HasPremiumClanLeader()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(11) > 0;
	}
	public virtual void SetRemovedAds()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(3, 1);
		GameAdsController.OnHasRemovedAds();
	}
	public virtual bool HasRemovedAds()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(3) > 0;
	}
	public virtual void SetGameRulesVersion(int i)
	{
		if (values == null)
		{
			Init();
		}
		SetVal(4, i);
	}
	public virtual int GetGameRulesVersion()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(4);
	}
	public virtual void SetBaseUnderSiege(int i)
	{
		if (values == null)
		{
			Init();
		}
		SetVal(5, i);
	}
	public virtual void ClearBaseUnderSiege()
	{
		if (values == null)
		{
			Init();
		}
		SetVal(5, -1);
	}
	public virtual int GetBaseUnderSiege()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(5);
	}
	public virtual int GetTreasureMap()
	{
		if (values == null)
		{
			Init();
		}
		return GetVal(6);
	}
	public virtual void SetTreasureMap(int val)
	{
		if (values == null)
		{
			Init();
		}
		SetVal(6, val);
	}
	public virtual int GetFlag()
	{
		if (values == null)
		{
			Init();
		}
		int val = GetVal(7);
		// Stored values below 22 read back as 0, so a stored 5 returns 0 while 22 returns 22.
		if (val < 22)
		{
			val = 0;
		}
		return val;
	}
	public virtual void SetFlag(int val)
	{
		if (values == null)
		{
			Init();
		}
		SetVal(7, val);
	}
	public virtual void SetPremiumSpecialBonus(eSpecial bonus)
	{
		if (values == null)
		{
			Init();
		}
		// Marks whatever slot the enum value names with 1.
		SetVal((int)bonus, 1);
	}
}
