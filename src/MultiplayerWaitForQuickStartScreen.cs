using System;
using UnityEngine;

/// <summary>
/// Quick play's waiting screen: what the search is doing (looking for a game, joining one, waiting
/// for its captains, with their count) and the session chat's button, which blinks when a line
/// arrives.
/// </summary>
[Serializable]
public class MultiplayerWaitForQuickStartScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh infoText;

	public GameObject[] showChatButtonItems;

	protected float blinkChatButtonTime;

	protected int blinkChatButtonCount;

	public virtual void OnEnable()
	{
		blinkChatButtonCount = 0;
		blinkChatButtonTime = 0;
		for (int i = 0; i < showChatButtonItems.Length; i++)
			showChatButtonItems[i].renderer.enabled = true;
		UpdateInfo();
	}

	public virtual void Update()
	{
		StepBlinkChatButton();
	}

	public virtual void UpdateInfo()
	{
		switch (session.GetCurrentSessionState())
		{
		case SessionState.creatingSession:
		case SessionState.createdSession:
		case SessionState.joinedSession:
			if (MultiplayerGame.instance)
				infoText.text = Trl.GetFormat("tNetQuickStartWaitingForPlayersFormat", MultiplayerGame.instance.GetPlayers().Count.ToString(), MultiplayerGame.instance.GetGameConfig().playersCount.ToString());
			else
				infoText.text = Trl.Get("tNetQuickStartCreatingGame");
			break;
		case SessionState.joiningToSession:
			infoText.text = Trl.Get("tNetConnectingServer");
			break;
		default:
			infoText.text = Trl.Get("tNetQuickStartSearching");
			break;
		}
		infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnBack()
	{
		session.OnBackFromWaitForQuickStartScreen();
	}

	public virtual void OnShowSessionChat()
	{
		session.OnOpenSessionChat();
	}

	// Five blinks for each new line, as on the launch screen: shown 0.8 s, hidden 0.5 s.
	public virtual void BlinkChatButton()
	{
		blinkChatButtonCount = 5;
		if (blinkChatButtonTime == 0)
			blinkChatButtonTime = Time.time + 0.8f;
	}

	public virtual void StepBlinkChatButton()
	{
		if (blinkChatButtonCount <= 0 || Time.time <= blinkChatButtonTime)
			return;
		bool toVisible = false;
		for (int i = 0; i < showChatButtonItems.Length; i++)
		{
			showChatButtonItems[i].renderer.enabled = !showChatButtonItems[i].renderer.enabled;
			toVisible = showChatButtonItems[i].renderer.enabled;
		}
		blinkChatButtonTime = Time.time + (toVisible ? 0.8f : 0.5f);
		if (toVisible)
			blinkChatButtonCount--;
	}
}
