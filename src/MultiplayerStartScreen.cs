/*
 * Forwards each start-menu button to the matching MultiplayerSession handler and holds no state of
 * its own.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiplayerStartScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public virtual void Start()
	{
	}

	public virtual void OnBack()
	{
		// The session's back handler is an enumerator run as a coroutine on this component, so it
		// stops if this object is deactivated.
		StartCoroutine(session.OnBackFromStartScreen());
	}

	public virtual void OnQuickPlayGame()
	{
		session.OnQuickPlayGameFromStartScreen();
	}

	public virtual void OnCreateSession()
	{
		session.OnCreateSessionFromStartScreen();
	}

	public virtual void OnJoinSession()
	{
		session.OnJoinSessionFromStartScreen();
	}

	public virtual void OnShowPlayerScore()
	{
		session.OnShowPlayerScoreScreen();
	}

	public virtual void OnShowLeaderboards()
	{
		session.OnShowLeaderboardsScreen();
	}

	public virtual void OnShowTournaments()
	{
		session.OnShowTournamentsScreen();
	}

	public virtual void OnShowSettings()
	{
		session.OnShowSettingsScreen();
	}

	public virtual void OnOpenGlobalChat()
	{
		session.OnOpenGlobalChat();
	}

	public virtual void OnShowGameRulesScreen()
	{
		session.OnShowGameRulesScreen();
	}

	public virtual void OnShowClan()
	{
		session.OnShowClanScreen();
	}
}
