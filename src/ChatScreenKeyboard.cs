/*
 * Shows recent chat in a fixed set of TextMesh rows and sends filtered chat typed into the input
 * line. OnEnable stores the first row's colour once as the normal colour, then FillChatLines wraps
 * the messages newest-first through the first row and fills the rows top-down, colouring team-only
 * lines. GetChatLines, GetChatLinesForTeamOnly and SendChat return null or do nothing here, so
 * every row stays blank and nothing is sent unless they are overridden.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class ChatScreenKeyboard : MUI_ScreenKeyboard
{
	public TextMesh[] chatLines;

	public bool inputLineOnly;

	public ChatScreenKeyboard switchToKeyboard;

	[NonSerialized]
	public static bool showInputOnlyKeyboard;

	public Color textColorTeam;

	protected bool textColorNormalInitialized;

	protected Color textColorNormal;

	public override void Awake()
	{
		base.Awake();
        int index = 0;
		for (; index < chatLines.Length; index++)
		{
			chatLines[index].text = string.Empty;
		}
		if (inputLineOnly)
		{
			errorMissingButtons = false;
		}
	}

    public override void CloseKeyboard()
    {
        // Text that is empty after trimming sends nothing, but the input is still cleared below.
        string s = TrimEndLineCharacters(inputText.text);
        if (s.Length > 0)
        {
            s = MultiplayerSession.FilterBadWordChat(s);
            SendChat(s);
        }
        inputText.SetText(string.Empty, 0);
    }

	public override void OnEnable()
	{
		base.OnEnable();
		if (inputLineOnly)
		{
			inputText.SetAllowInputInScreenKeyboard();
		}
		// Keyboard input is left inactive only for the input-line-only variant on devices that
		// support a touch keyboard.
		if (!inputLineOnly || !TouchScreenKeyboard.isSupported)
		{
			inputText.SetKeyboardInputActive(true);
		}
		if (chatLines.Length > 0 && !textColorNormalInitialized)
		{
			textColorNormalInitialized = true;
			textColorNormal = chatLines[0].color;
		}
		FillChatLines();
	}

	public override void OnSwitchInputOnlyChat()
	{
		gameObject.SetActive(false);
		switchToKeyboard.gameObject.SetActive(true);
		// The static flag records which variant is now showing, for all instances.
		showInputOnlyKeyboard = switchToKeyboard.inputLineOnly;
	}

	public static void PrepareWrappedChatLines(TextMesh textLB, int maxLines, List<string> chatLines, List<bool> chatLinesForTeamOnly, List<string> wrappedLines, List<bool> wrappedLinesForTeamOnly)
	{
		int lineIndex;
		int partIndex;
		string originalText = null;
		wrappedLines.Clear();
		wrappedLinesForTeamOnly.Clear();
		originalText = textLB.text;
		// Walks the messages newest-first and inserts each row at the front, so the result keeps
		// chronological order and holds only the last maxLines rows. For example, with maxLines 3,
		// message A in one part and B wrapped into B1 and B2, the list grows as [" B2"], [B1, "
		// B2"], then [A, B1, " B2"].
		lineIndex = chatLines.Count - 1;
		for (; lineIndex >= 0 && wrappedLines.Count < maxLines; lineIndex--)
		{
			textLB.text = chatLines[lineIndex];
			// The split below depends on the text read back after TextChanged, which is where any
			// line breaks come from.
			textLB.gameObject.SendMessage("TextChanged");
			string[] parts = textLB.text.Split(new char[]
			{
				"\n"[0]
			});
			partIndex = parts.Length - 1;
			for (; partIndex >= 0 && wrappedLines.Count < maxLines; partIndex--)
			{
				// Continuation rows of a wrapped message get a leading space, while the first row
				// is left as it is.
				if (partIndex > 0)
				{
					wrappedLines.Insert(0, RuntimeServices.op_Addition(" ", parts[partIndex]));
					wrappedLinesForTeamOnly.Insert(0, chatLinesForTeamOnly[lineIndex]);
				}
				else
				{
					wrappedLines.Insert(0, parts[partIndex]);
					wrappedLinesForTeamOnly.Insert(0, chatLinesForTeamOnly[lineIndex]);
				}
			}
		}
		// The first row's own text is put back and refreshed, because it was only borrowed for
		// measuring.
		textLB.text = originalText;
		textLB.gameObject.SendMessage("TextChanged");
	}

    public override void FillChatLines()
    {
        // With no rows there is nothing to fill, and chatLines[0] below would fail.
        if (chatLines.Length == 0)
        {
            return;
        }
        int index;
        List<string> lines = GetChatLines();
        List<bool> linesForTeamOnly = GetChatLinesForTeamOnly();
        var wrappedLines = new List<string>();
        var wrappedLinesForTeamOnly = new List<bool>();
        index = 0;
        if (lines != null)
        {
            PrepareWrappedChatLines(this.chatLines[0], this.chatLines.Length, lines, linesForTeamOnly, wrappedLines, wrappedLinesForTeamOnly);
            while (index < wrappedLines.Count && index < this.chatLines.Length)
            {
                this.chatLines[index].text = wrappedLines[index];
                this.chatLines[index].color = !wrappedLinesForTeamOnly[index] ? textColorNormal : textColorTeam;
                index++;
            }
        }
        // Any rows left over are blanked and reset to the normal colour.
        while (index < this.chatLines.Length)
        {
            this.chatLines[index].text = string.Empty;
            this.chatLines[index].color = textColorNormal;
            index++;
        }
    }

	public override void OnReceivedMultiplayerChat()
	{
		FillChatLines();
	}

	public override void SendChat(string chatText)
	{
	}

	public override List<string> GetChatLines()
	{
		return null;
	}

	public override List<bool> GetChatLinesForTeamOnly()
	{
		return null;
	}
}
