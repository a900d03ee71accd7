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

	// The hold shown as buttons (see Show).
	[NonSerialized]
	private GameObject buttons;
	[NonSerialized]
	private Vector3 buttonsPos;
	[NonSerialized]
	private GameObject target;
	[NonSerialized]
	private string message;
	[NonSerialized]
	private bool showAll;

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

	// Filling the holds of the ships at sea ---------------------------------------------------

	/// <summary>
	/// A merchant carries two to four of the changing wares, filling most of her hold.
	/// </summary>
	public virtual void FillMerchant()
	{
		FillWares(UnityEngine.Random.Range(2, 5), 0.7f);
	}

	/// <summary>
	/// A merchant under escort sails half laden with one or two wares.
	/// </summary>
	public virtual void FillEscortedMerchant()
	{
		FillWares(UnityEngine.Random.Range(1, 3), 0.5f);
	}

	/// <summary>
	/// A tax ship carries the ware that is dear everywhere now.
	/// </summary>
	public virtual void FillTaxShip()
	{
		eCargo c = Cargo.GetEventExpensiveCargo();
		Add(c, GetFreeSpaceFor(c) * 4 / 5);
	}

	/// <summary>
	/// A warship carries shot of both kinds and wood and sailcloth for repairs.
	/// </summary>
	public virtual void FillMilitary()
	{
		Add(eCargo.ball, size / 5);
		Add(eCargo.chainball, size / 10);
		Add(eCargo.wood, size / 20);
		Add(eCargo.sailCloth, size / 20);
	}

	private void FillWares(int kinds, float part)
	{
		for (int i = 0; i < kinds; i++)
		{
			eCargo c = Cargo.GetRandomCivilCargo();
			Add(c, (int)(GetFreeSpaceFor(c) * part / (kinds - i)));
		}
	}

	// The hold as buttons -------------------------------------------------------------------

	/// <summary>
	/// Shows the hold as a row of buttons from pos, one for each cargo aboard (with all, each
	/// cargo): its icon and count. A click on one sends the message with the cargo type to the
	/// target. Gives the object that holds the buttons.
	/// </summary>
	public virtual GameObject Show(Vector3 pos, GameObject t, string m, bool all)
	{
		buttonsPos = pos;
		target = t;
		message = m;
		showAll = all;
		return ResetButtons();
	}

	/// <summary>
	/// Shows the shown hold's buttons anew, as the counts now are.
	/// </summary>
	public virtual GameObject ResetButtons()
	{
		if (!target)
			return null;
		Hide();
		buttons = new GameObject("Hold");
		buttons.transform.position = buttonsPos;
		int n = 0;
		for (int i = 0; i < count.Length; i++)
		{
			if (count[i] < 1 && !showAll)
				continue;
			GameObject b = new GameObject("Cargo" + i);
			b.transform.parent = buttons.transform;
			b.transform.localPosition = new Vector3(n++ * 1.2f, 0, 0);
			b.AddComponent<MeshRenderer>().material = Cargo.GetIcon((eCargo)i);
			b.AddComponent<BoxCollider>();
			b.AddComponent<TextMesh>().text = count[i].ToString();
			Button button = b.AddComponent<Button>();
			button.target = target;
			button.message = message;
			button.cargo = i;
		}
		return buttons;
	}

	public virtual void Hide()
	{
		if (buttons)
			UnityEngine.Object.Destroy(buttons);
		buttons = null;
	}

	/// <summary>
	/// A cargo button of a shown hold.
	/// </summary>
	[Serializable]
	public class Button : MonoBehaviour
	{
		public GameObject target;
		public string message;
		public int cargo;

		public virtual void Click()
		{
			target.SendMessage(message, cargo);
		}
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
