/*
 * Fills a seven-row pirate roster: each row shows the pirate's name and either its current base
 * location or a dead marker, and its flag's alpha texture is offset to one of four quarter-width
 * frames. GetText resets the shared state field and GetPirateLocation may raise it, so each row's
 * text must be built before its flag offset reads state.
 */
using System;
using UnityEngine;
[Serializable]
public class Pirates : MonoBehaviour
{
	public TextMesh[] text;

	public Renderer[] flag;

	private int state;

	[NonSerialized]
	public static float pirate = 0.01f;

	[NonSerialized]
	public static float smuggler = 0.2f;

	[NonSerialized]
	public static float sailor = 0.4f;

	[NonSerialized]
	public static float merchant = 0.75f;

	[NonSerialized]
	public static float nobleMerchant = 0.93f;

	public virtual void OnEnable()
	{
		PrintOverview();
	}

	public virtual void PrintOverview()
	{
		for (int i = 0; i < 7; i++)
		{
			text[i].text = GetText(i);
			// A state of 0, 1, 2 or 3 shifts the offset by 0, 0.25, 0.5 or 0.75.
			flag[i].material.SetTextureOffset("_AlphaTex", new Vector2((float)state * 0.25f, -0.01f));
		}
	}

	public virtual string GetText(int i)
	{
		string text = Trl.Get("tName_pirate" + (i + 1)) + " - ";
		state = 0;
		if (Party.IsPirateAlive(eParty.pirate1 + i))
		{
			text = text + (Trl.Get("tOperatesFrom") + ": " + Map.GetLocationName(GetPirateLocation(i)));
		}
		else
		{
			text = text + Trl.Get("tDead");
			state = 3;
		}
		return text;
	}

	/// <summary>
	/// Indices 2 to 5 move to later areas once maxBaseArea passes a threshold: index 3 goes to area
	/// 8 at 3 and to area 10 at 8; index 6 maps to area 11, and other indices to their own value.
	/// </summary>
	public virtual int GetPirateLocation(int i)
	{
		int result;
		if (i == 2)
		{
			if (Player.maxBaseArea >= 2)
			{
				state = 1;
				result = 5;
			}
			else
			{
				result = 2;
			}
		}
		else if (i == 3)
		{
			if (Player.maxBaseArea >= 8)
			{
				state = 2;
				result = 10;
			}
			else if (Player.maxBaseArea >= 3)
			{
				state = 1;
				result = 8;
			}
			else
			{
				result = 3;
			}
		}
		else if (i == 4)
		{
			if (Player.maxBaseArea >= 4)
			{
				state = 1;
				result = 6;
			}
			else
			{
				result = 4;
			}
		}
		else if (i == 5)
		{
			if (Player.maxBaseArea >= 7)
			{
				state = 1;
				result = 9;
			}
			else
			{
				result = 7;
			}
		}
		else
		{
			result = ((i == 6) ? 11 : i);
		}
		return result;
	}
}
