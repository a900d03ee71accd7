/*
 * Global chat room shared by two keyboards. Opening clears the history, shows one keyboard chosen
 * by a static input-only flag, has the session create networking and connects to the room with the
 * logged-in account and clan-tagged name. Networking then reports player-count changes and
 * incoming lines through the two callbacks; these ignore other ports, store the data here and
 * notify whichever keyboard is active. Keyboards read the history through the getters, which hand
 * out these same list objects. Closing cancels any active keyboard, disconnects from the same port
 * and returns to the session.
 */
using System;
using System.Collections.Generic;
using HomeNet;
using UnityEngine;

[Serializable]
public class MultiplayerGlobalChat : MonoBehaviour
{
    public MultiplayerSession session;

    public MultiplayerGlobalChatScreenKeyboard chatKeyboard;

    public MultiplayerGlobalChatScreenKeyboard chatInputKeyboard;

    protected int currentRoomPort;

    protected List<string> chatLines;

    protected List<bool> chatLinesForTeamOnly;

    protected int playersOnChatCount;

    public MultiplayerGlobalChat()
    {
        chatLines = new List<string>();
        chatLinesForTeamOnly = new List<bool>();
    }

    public virtual void Start()
    {
        // No code here changes the port afterwards, so connect, send and disconnect all use the
        // first configured room.
        currentRoomPort = NetConfig.chatRoomPorts[0];
    }

    public virtual void OpenChat()
    {
        // History is reset before connecting so lines from an earlier visit don't show.
        chatLines.Clear();
        chatLinesForTeamOnly.Clear();
        playersOnChatCount = 0;

        MultiplayerGlobalChatScreenKeyboard currentKeyboard = (!ChatScreenKeyboard.showInputOnlyKeyboard) ? chatKeyboard : chatInputKeyboard;

        currentKeyboard.gameObject.SetActive(true);
        // Called before Networking.Instance is used on the next statement.
        session.CreateNetworking();

        Networking.Instance.ConnectToChatRoom(
            currentRoomPort,
            CloudSave_UserSession.logged_account_id,
            MultiplayerConfig.AddClanToName(CloudSave_UserSession.logged_player_name, CloudSave_UserSession.logged_clan_tag),
            ChangedPlayersCallback,
            ChatCallback
        );
    }

    public virtual void CloseChat()
    {
        if (chatKeyboard.gameObject.activeInHierarchy)
        {
            chatKeyboard.CancelKeyboard();
        }

        if (chatInputKeyboard.gameObject.activeInHierarchy)
        {
            chatInputKeyboard.CancelKeyboard();
        }

        Networking.Instance.DisconnectFromChat(currentRoomPort);
        session.OnBackFromGlobalChat();
    }

    public virtual void SendChat(string chatText)
    {
        Networking.Instance.SendTextToChatRoom(currentRoomPort, chatText);
    }

    public virtual List<string> GetChatLines()
    {
        return chatLines;
    }

    public virtual List<bool> GetChatLinesForTeamOnly()
    {
        return chatLinesForTeamOnly;
    }

    public virtual int GetPlayersOnChatCount()
    {
        return playersOnChatCount;
    }

    public virtual void ChangedPlayersCallback(int port, int playersCnt)
    {
        // Reports for any other room port are ignored.
        if (port == currentRoomPort)
        {
            playersOnChatCount = playersCnt;
            // Only active keyboards are refreshed; an inactive one picks up the count in its own
            // OnEnable.
            if (chatKeyboard.gameObject.activeInHierarchy)
            {

                chatKeyboard.UpdatePlayersCount();
            }
            if (chatInputKeyboard.gameObject.activeInHierarchy)
            {
                chatInputKeyboard.UpdatePlayersCount();
            }
        }
    }

    public virtual void ChatCallback(int port, uint playerId, string playerName, string chatText)
    {
        if (port == currentRoomPort)
        {
            chatLines.Add(playerName + ": " + chatText);
            // Global lines are never team-only; adding false keeps both lists the same length,
            // entry for entry.
            chatLinesForTeamOnly.Add(false);
            if (chatKeyboard.gameObject.activeInHierarchy)
            {
                chatKeyboard.OnReceivedMultiplayerChat();
            }
            if (chatInputKeyboard.gameObject.activeInHierarchy)
            {
                chatInputKeyboard.OnReceivedMultiplayerChat();
            }
        }
    }

    public virtual void Main()
    {
    }
}
