/*
 * Lets the player change their multiplayer name, clear the banned-player list and toggle the
 * all-ports ship option. OnChangePlayerName trims the name and checks it locally before sending a
 * single change request. The request's callbacks either leave the screen through OnBack or show a
 * message. A rejected name is kept in nameBeforeInfo so the next OnEnable puts it back into the
 * input field instead of the logged-in name. With a session, navigation and messages go through
 * it; without one, the screen toggles itself and ingameBackWindow directly.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiplayerSettingsScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public MUI_InputText playerNameInput;

	public GameObject resetBannedPlayersButton;

	public GameObject ingameBackWindow;

	public CloudSave_Checkbox shipsFromAllPorts;

	/// <summary>
	/// Holds the typed name when a message box interrupts editing; the next OnEnable consumes it
	/// and resets it to empty.
	/// </summary>
	protected string nameBeforeInfo = string.Empty;

	/// <summary>
	/// Outstanding name-change request; while it is set, OnChangePlayerName ignores new submits.
	/// </summary>
	protected MultiplayerWWW request;

	public virtual void OnEnable()
	{
		// A stored rejected name wins over the logged-in name, so the player can correct what they
		// typed.
		if (nameBeforeInfo.Length > 0)
		{
			playerNameInput.text = nameBeforeInfo;
			nameBeforeInfo = string.Empty;
		}
		else
		{
			playerNameInput.text = CloudSave_UserSession.logged_player_name;
		}
		if (resetBannedPlayersButton)
		{
			// A null array counts as no banned players, so the button is hidden.
			if (Player.netBannedPlayersIDs != null && Player.netBannedPlayersIDs.Length > 0)
			{
				resetBannedPlayersButton.SetActive(value: true);
			}
			else
			{
				resetBannedPlayersButton.SetActive(value: false);
			}
		}
		if (shipsFromAllPorts)
		{
			shipsFromAllPorts.isChecked = MUI_data.Get(eCheck.netAllShips);
		}
	}

	public virtual void OnDisable()
	{
		// Cancels a pending change when the screen goes away and clears the field, so a later
		// submit is not blocked.
		if (request)
		{
			request.CancelRequest();
			request = null;
		}
	}

	public virtual void OnBack()
	{
		if (session)
		{
			// An empty logged-in name, or one containing either clan tag marker, takes the
			// no-player-name route back.
			if (CloudSave_UserSession.logged_player_name.Length == 0 || CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkBeg) >= 0 || CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkEnd) >= 0)
			{
				session.OnBackFromSettingsNoPlayerName();
			}
			else
			{
				session.OnBackToStartScreen();
			}
			return;
		}
		// Without a session, Back just swaps this window for ingameBackWindow.
		base.gameObject.SetActive(value: false);
		ingameBackWindow.SetActive(value: true);
	}

	public virtual void ShowInfoPlayerNameMessage(string msg)
	{
		if (session)
		{
			session.ShowInfoPlayerNameMessage(msg);
			return;
		}
		// Hides itself while the box is open; the close callback re-enables it, which runs
		// OnEnable and restores nameBeforeInfo.
		base.gameObject.SetActive(value: false);
		Mission_UI.MessageBoxNoTranslate(msg, false, new CompilerGenerated.BoolCallable(OnCloseIngameInfoPlayerNameMessage));
	}

	public virtual void OnCloseIngameInfoPlayerNameMessage(bool ret)
	{
		base.gameObject.SetActive(value: true);
	}

	public virtual void OnChangePlayerName()
	{
		if (request)
		{
			return;
		}
		playerNameInput.text = playerNameInput.text.Trim();
		// An unchanged, non-empty name needs no server call.
		if (playerNameInput.text.Length > 0 && playerNameInput.text == CloudSave_UserSession.logged_player_name)
		{
			OnBack();
			return;
		}
		// Checks run in this order (bad characters, too short, too long, bad words), and only the
		// first failure is reported.
		string invalidLetters = CheckValidNameLetters(playerNameInput.text);
		if (invalidLetters.Length > 0)
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.Get("tNetInvalidCharacterInPlayerNameMessage") + " " + invalidLetters);
		}
		else if (playerNameInput.text.Length < MultiplayerConfig.minNameLength)
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.GetFormat("tNetTooShortPlayerNameMessageFormat", MultiplayerConfig.minNameLength));
		}
		else if (playerNameInput.text.Length > MultiplayerConfig.maxNameLength)
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.GetFormat("tNetTooLongPlayerNameMessageFormat", MultiplayerConfig.maxNameLength));
		}
		else if (!MultiplayerSession.FilterBadWordPlayerName(playerNameInput.text))
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.Get("tNetInaapropriatePlayerNameMessage"));
		}
		else
		{
			// Only a name that passes every local check reaches the server.
			request = MultiplayerWWW.ChangePlayerName(playerNameInput.text, CallbackChangePlayerName, CallbackChangePlayerNameError);
		}
	}

	public virtual void CallbackChangePlayerName(bool changed)
	{
		// Cleared first so that the next submit is accepted.
		request = null;
		if (changed)
		{
			OnBack();
			return;
		}
		// A false result is reported as the name being already used.
		nameBeforeInfo = playerNameInput.text;
		ShowInfoPlayerNameMessage(Trl.Get("tNetPlayerNameAlreadyUsed"));
	}

	public virtual void CallbackChangePlayerNameError(MultiplayerWWWErrorCode e)
	{
		request = null;
		Debug.Log("CallbackGetScoreLeaderboardError: " + e);
		nameBeforeInfo = playerNameInput.text;
		ShowInfoPlayerNameMessage(Trl.Get("tNetWWWRequestResultGenericError"));
	}

	public virtual string CheckValidNameLetters(string name)
	{
		string invalidLetters = string.Empty;
		for (int i = 0; i < name.Length; i++)
		{
			// A character passes if it is an ASCII letter or digit or appears in
			// allowedCharactersInNames; every other occurrence is appended, repeats included, so
			// "a#b#" returns "##" unless '#' is in that list.
			if ((name[i] < 'a' || name[i] > 'z') && (name[i] < 'A' || name[i] > 'Z') && (name[i] < '0' || name[i] > '9') && MultiplayerConfig.allowedCharactersInNames.IndexOf(name[i]) < 0)
			{
				invalidLetters += name[i];
			}
		}
		return invalidLetters;
	}

	public virtual void OnResetBannedPlayers()
	{
		// writeToPrefs: true makes the cleared list persist.
		Player.ClearNetBannedPlayersIDs(writeToPrefs: true);
		if (resetBannedPlayersButton)
		{
			resetBannedPlayersButton.SetActive(value: false);
		}
	}

	public virtual void OnSwitchShipsFromAllPorts(bool on)
	{
		// Saves right after Set so the choice persists at once.
		MUI_data.Set(eCheck.netAllShips, on);
		MUI_data.Save();
	}
}
