using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An on-screen keyboard window with its input line and its buttons (the buttons below it call its
/// handlers). While it is open the hideShowWindows are hidden; they come back when it closes.
/// The chat keyboards build on it.
/// </summary>
[System.Serializable]
public abstract class MUI_ScreenKeyboard : MonoBehaviour
{
	public MUI_InputText inputText;

	public GameObject[] hideShowWindows = new GameObject[0];
	// A keyboard that is only an input line has no buttons to miss.
	protected bool errorMissingButtons = true;

	public virtual void Awake()
	{
		if (!inputText) inputText = GetComponentInChildren<MUI_InputText>();
	}

	public virtual void Start()
	{
		if (errorMissingButtons && GetComponentsInChildren<MUI_Button>(true).Length == 0)
			Debug.LogError(name + ": the screen keyboard has no buttons");
	}

	public virtual void OnEnable()
	{
		foreach (GameObject w in hideShowWindows) if (w) w.SetActive(false);
	}

	public virtual void OnDisable()
	{
		foreach (GameObject w in hideShowWindows) if (w) w.SetActive(true);
	}

	/// <summary>
	/// OK: closes the keyboard (a chat keyboard sends the typed line instead).
	/// </summary>
	public virtual void CloseKeyboard()
	{
		CancelKeyboard();
	}

	public virtual void CancelKeyboard()
	{
		gameObject.SetActive(false);
	}

	public virtual void CloseChat()
	{
		CancelKeyboard();
	}

	public static string TrimEndLineCharacters(string s)
	{
		return s.TrimEnd('\n', '\r');
	}

	// What a keyboard does with the chat.
	public abstract void OnSwitchInputOnlyChat();
	public abstract void FillChatLines();
	public abstract void OnReceivedMultiplayerChat();
	public abstract void SendChat(string chatText);
	public abstract List<string> GetChatLines();
	public abstract List<bool> GetChatLinesForTeamOnly();

	// Only some chats choose the players they send to or count them; the others have none.
	public virtual void ShowSelectTarget() { }
	public virtual IEnumerator OnChatTargetAll() { yield break; }
	public virtual IEnumerator OnChatTargetTeam() { yield break; }
	public virtual void UpdatePlayersCount() { }
}
