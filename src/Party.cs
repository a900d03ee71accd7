/*
 * Static lookup layer over eParty values, backed by one scene instance whose flag materials are
 * indexed by party. Awake registers that instance, clears the per-party player flags and builds
 * the friend table once. The friend table pairs parties both ways, starting with eParty.player and
 * Player.homeParty. Flag and radar lookups go through PartyToFlagIndex, which in a multiplayer
 * game remaps network-player parties to slots relative to the local player and the teams. Other
 * helpers gate nations by game date or progress, track which pirates remain, and pick random
 * nations or pirates.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class Party : MonoBehaviour
{
	public Material[] flag;

	/// <summary>
	/// The ten network-player parties; IsNetPlayer searches all of them, and PartyToFlagIndex uses
	/// the midpoint (index 5) as the first slot for opponents.
	/// </summary>
	[NonSerialized]
	public static eParty[] netPlayers = new eParty[]
	{
		eParty.netPlayer1, eParty.netPlayer2, eParty.netPlayer3, eParty.netPlayer4, eParty.netPlayer5,
		eParty.netPlayer6, eParty.netPlayer7, eParty.netPlayer8, eParty.netPlayer9, eParty.netPlayer10
	};

	/// <summary>
	/// Maps each party index to its paired party; it is null until the first Awake, and GetFriend
	/// returns the party itself while it is null.
	/// </summary>
	[NonSerialized]
	private static eParty[] friend;

	[NonSerialized]
	private static Party instance;

	/// <summary>
	/// Radar color per flag index, read with the integer value of PartyToFlagIndex(p, 1), so its
	/// entries follow eParty order.
	/// </summary>
	[NonSerialized]
	private static eRadarColor[] color = new eRadarColor[]
	{
		eRadarColor.white,
		eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red,
		eRadarColor.green, eRadarColor.green,
		eRadarColor.white, eRadarColor.white,
		eRadarColor.blue,
		eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red,
		eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red,
		eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red,
		eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red, eRadarColor.red
	};

	[NonSerialized]
	public static int netPlayersNum = 4;

	[NonSerialized]
	public static eParty[] netAIparties = new eParty[] { eParty.british, eParty.spain, eParty.french, eParty.denmark, eParty.netherland };

	/// <summary>
	/// One flag per party index, the same 51 slots as friend; SetPlayer sets entries and each Awake
	/// clears them.
	/// </summary>
	[NonSerialized]
	private static bool[] player = new bool[51];

	public virtual void Awake()
	{
		instance = this;
		player = new bool[51];
		int i = 0;
		for (; i < player.Length; i++)
		{
			player[i] = false;
		}
		// The table is built only when absent, so pairings made with SetFriend outlive later Awake
		// calls, unlike the player flags above.
		if (friend == null)
		{
			friend = new eParty[51];
			Party.ResetFriends();
		}
	}

	/// <summary>
	/// Makes every party its own friend, then pairs eParty.player with Player.homeParty; friend
	/// must already be allocated by Awake, otherwise indexing the null array throws.
	/// </summary>
	public static void ResetFriends()
	{
		for (int i = 0; i < 51; i++)
		{
			friend[i] = (eParty)i;
		}
		Party.SetFriend(eParty.player, Player.homeParty);
	}

	/// <summary>
	/// Only these two entries change, so an earlier partner keeps pointing back: after player is
	/// paired with spain, pairing player with french still leaves friend[spain] equal to player.
	/// </summary>
	public static void SetFriend(eParty p1, eParty p2)
	{
		friend[(int)p1] = p2;
		friend[(int)p2] = p1;
	}

	public static eParty GetFriend(eParty p)
	{
		return (friend == null) ? p : friend[(int)p];
	}

	/// <summary>
	/// The party paired with eParty.player shows yellow; every other party takes the color at its
	/// type 1 flag index.
	/// </summary>
	public static eRadarColor GetRadarColor(eParty p)
	{
		return (p == Party.GetFriend(eParty.player)) ? eRadarColor.yellow : color[Party.PartyToFlagIndex(p, 1)];
	}

	public static void SetPlayer(eParty p)
	{
		player[(int)p] = true;
	}

	public static bool IsPlayer(eParty p)
	{
		return player[(int)p];
	}

	/// <summary>
	/// Checks all ten netPlayers entries, whatever netPlayersNum is.
	/// </summary>
	public static bool IsNetPlayer(eParty p)
	{
		int i = 0;
		int length = netPlayers.Length;
		for (; i < length; i++)
		{
			if (p == netPlayers[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns p unchanged outside multiplayer and for non-network parties; type 1 gives a slot
	/// relative to the local player, and any other type gives a slot by team alone.
	/// </summary>
	public static int PartyToFlagIndex(eParty p, int type)
	{
		eParty flagParty = p;
		if (!MultiplayerGame.instance || !Party.IsNetPlayer(p))
		{
			flagParty = p;
		}
		else
		{
			MultiplayerPlayer multiplayerPlayer = MultiplayerGame.instance.FindPlayerByParty(p);
			MultiplayerPlayer localPlayer = MultiplayerGame.instance.GetLocalPlayer();
			// If either player can't be found, the raw party value is kept.
			if (multiplayerPlayer == null || localPlayer == null)
			{
				flagParty = p;
			}
			else if (type == 1)
			{
				if (RuntimeServices.EqualityOperator(multiplayerPlayer, localPlayer))
				{
					flagParty = eParty.netPlayer1;
				}
				else if (multiplayerPlayer.team == localPlayer.team)
				{
					flagParty = eParty.netPlayer2;
				}
				else
				{
					// An opponent's slot is the midpoint plus the number of its teammates listed
					// before it in GetPlayers; with two earlier teammates it gets netPlayers[7],
					// and the Min caps it at netPlayers[9].
					int i = 0;
					int sameTeamCount = 0;
					int count = MultiplayerGame.instance.GetPlayers().Count;
					for (; i < count; i++)
					{
						if (RuntimeServices.EqualityOperator(MultiplayerGame.instance.GetPlayers()[i], multiplayerPlayer))
						{
							flagParty = netPlayers[Mathf.Min(netPlayers.Length / 2 + sameTeamCount, netPlayers.Length - 1)];
							break;
						}
						if (MultiplayerGame.instance.GetPlayers()[i].team == multiplayerPlayer.team)
						{
							sameTeamCount++;
						}
					}
					// Reached when the loop ends without finding the player, so the first opponent
					// slot is used.
					if (i >= MultiplayerGame.instance.GetPlayers().Count)
					{
						flagParty = netPlayers[netPlayers.Length / 2];
					}
				}
			}
			else
			{
				// TeamA maps to netPlayer1 and every other team to netPlayer2, whoever the viewer
				// is.
				flagParty = ((multiplayerPlayer.team != MultiplayerTeam.TeamA) ? eParty.netPlayer2 : eParty.netPlayer1);
			}
		}
		return (int)flagParty;
	}

	/// <summary>
	/// A chosen flag (GetMyFlag above 0) replaces eParty.player as the party whose material is
	/// shown; instance must have been set by Awake.
	/// </summary>
	public static Material GetFlagMaterial(eParty p)
	{
		if (p == eParty.player && Player.GetMyFlag() > 0)
		{
			p = (eParty)Player.GetMyFlag();
		}
		return instance.flag[Party.PartyToFlagIndex(p, 1)];
	}

	public static Material GetFlagMaterial2(eParty p)
	{
		return instance.flag[Party.PartyToFlagIndex(p, 2)];
	}

	/// <summary>
	/// Portugal unlocks by map progress and the newer nations by game date: usa from July 1776,
	/// panama and dominican from December 1821, and any later year also passes; all other parties
	/// are available.
	/// </summary>
	public static bool IsAvailable(eParty p)
	{
		bool result;
		if (p == eParty.portugal)
		{
			result = Player.maxMap >= 11;
		}
		else if (p == eParty.usa)
		{
			result = GameDate.year > 1776 || (GameDate.year == 1776 && GameDate.month >= 7);
		}
		else if (p == eParty.haiti)
		{
			result = GameDate.year >= 1804;
		}
		else if (p == eParty.venezuela)
		{
			result = GameDate.year >= 1811;
		}
		else if (p == eParty.colombia)
		{
			result = GameDate.year >= 1819;
		}
		else if (p == eParty.mexico)
		{
			result = GameDate.year >= 1821;
		}
		else if (p == eParty.panama)
		{
			result = GameDate.year > 1821 || (GameDate.year == 1821 && GameDate.month == 12);
		}
		else if (p == eParty.dominican)
		{
			result = GameDate.year > 1821 || (GameDate.year == 1821 && GameDate.month == 12);
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Picks uniformly from british up to the latest available nation, so the chain tests the
	/// latest-unlocking nation first and the first hit sets the bound; the int Random.Range
	/// excludes its max, hence last + 1.
	/// </summary>
	public static eParty GetRandomParty()
	{
		int first = (int)eParty.british;
		int last = (int)eParty.netherland;
		if (Party.IsAvailable(eParty.dominican))
		{
			last = (int)eParty.dominican;
		}
		else if (Party.IsAvailable(eParty.panama))
		{
			last = (int)eParty.panama;
		}
		else if (Party.IsAvailable(eParty.mexico))
		{
			last = (int)eParty.mexico;
		}
		else if (Party.IsAvailable(eParty.colombia))
		{
			last = (int)eParty.colombia;
		}
		else if (Party.IsAvailable(eParty.venezuela))
		{
			last = (int)eParty.venezuela;
		}
		else if (Party.IsAvailable(eParty.haiti))
		{
			last = (int)eParty.haiti;
		}
		else if (Party.IsAvailable(eParty.usa))
		{
			last = (int)eParty.usa;
		}
		else if (Party.IsAvailable(eParty.portugal))
		{
			last = (int)eParty.portugal;
		}
		return (eParty)UnityEngine.Random.Range(first, last + 1);
	}

	/// <summary>
	/// Redraws until the result differs from Player.homeParty.
	/// </summary>
	public static eParty GetRandomEnemyParty()
	{
		eParty enemy = Player.homeParty;
		while (enemy == Player.homeParty)
		{
			enemy = Party.GetRandomParty();
		}
		return enemy;
	}

	/// <summary>
	/// Pirates from pirate8 to pirate_end die once their bit in pirateFlags is set; pirates 1 to 7
	/// die when maxBaseArea reaches 0, 1, 5, 10, 6, 9 and 11 respectively; other parties count as
	/// alive.
	/// </summary>
	public static bool IsPirateAlive(eParty p)
	{
		bool result;
		if (p >= eParty.pirate8 && p <= eParty.pirate_end)
		{
			result = !Player.pirateFlags.HasFlag((int)p);
		}
		else if (p == eParty.pirate1 && Player.maxBaseArea >= 0)
		{
			result = false;
		}
		else if (p == eParty.pirate2 && Player.maxBaseArea >= 1)
		{
			result = false;
		}
		else if (p == eParty.pirate3 && Player.maxBaseArea >= 5)
		{
			result = false;
		}
		else if (p == eParty.pirate4 && Player.maxBaseArea >= 10)
		{
			result = false;
		}
		else if (p == eParty.pirate5 && Player.maxBaseArea >= 6)
		{
			result = false;
		}
		else if (p == eParty.pirate6 && Player.maxBaseArea >= 9)
		{
			result = false;
		}
		else if (p == eParty.pirate7 && Player.maxBaseArea >= 11)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	public static bool IsPirate(eParty p)
	{
		return p >= eParty.pirate1 && p <= eParty.pirate_end;
	}

	public static bool IsNation(eParty p)
	{
		return p > eParty.player && p <= eParty.dominican;
	}

	/// <summary>
	/// When pirateFlags.Count() is 23 it picks among pirate8 to pirate_end without checking them;
	/// otherwise it starts at a random pirate and steps forward, wrapping to pirate1, until one is
	/// alive, and after 45 failed steps it returns the current one even if dead.
	/// </summary>
	public static eParty GetRandomPirateParty()
	{
		int result;
		if (Player.pirateFlags.Count() == 23)
		{
			result = UnityEngine.Random.Range((int)eParty.pirate8, (int)eParty.pirate_end + 1);
		}
		else
		{
			int pirate = UnityEngine.Random.Range((int)eParty.pirate1, (int)eParty.pirate_end + 1);
			int tries = 0;
			while (!Party.IsPirateAlive((eParty)pirate))
			{
				pirate++;
				if (pirate > (int)eParty.pirate_end)
				{
					pirate = (int)eParty.pirate1;
				}
				tries++;
				if (tries > 44)
				{
					break;
				}
			}
			result = pirate;
		}
		return (eParty)result;
	}

	/// <summary>
	/// The key is "tParty_" plus the enum name, such as tParty_british.
	/// </summary>
	public static string GetName(eParty p)
	{
		return Trl.Get("tParty_" + p);
	}
}
