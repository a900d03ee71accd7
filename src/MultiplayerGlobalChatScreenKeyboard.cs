/*
 * Chat keyboard for the global chat room that forwards sends and history reads to its linked chat
 * object and shows that object's player count. The count is refreshed on every enable and, while
 * the keyboard is active, whenever the chat object reports a change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MultiplayerGlobalChatScreenKeyboard : ChatScreenKeyboard
{
    public MultiplayerGlobalChat globalChat;

    public TextMesh playersCount;

    public MultiplayerGlobalChatScreenKeyboard()
    {
    }

    public override void OnEnable()
    {
        base.OnEnable();
        UpdatePlayersCount();
    }

    public override void SendChat(string chatText)
    {
        globalChat.SendChat(chatText);
    }

    public override List<string> GetChatLines()
    {
        return globalChat.GetChatLines();
    }

    public override List<bool> GetChatLinesForTeamOnly()
    {
        return globalChat.GetChatLinesForTeamOnly();
    }

    public virtual void UpdatePlayersCount()
    {
        playersCount.text = Trl.GetFormat(
            "tNetPlayersOnChatCountFormat",
            globalChat.GetPlayersOnChatCount().ToString()
        );
    }
}
