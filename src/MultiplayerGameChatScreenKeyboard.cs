/*
 * Chat keyboard for a running multiplayer match that lets the player send to everyone or only to
 * their own team. When enabled it reads the game's send-to-all flag and shows the target-switch
 * button only in a PvP match where the local player has at least one teammate; otherwise it forces
 * send-to-all. Sending, chat history and the per-line team flags all go through the game's single
 * instance, and closing hands control to the session. The two target handlers are coroutines that
 * set the flag on the game, update the pair of checkboxes and close the target window after a
 * short pause.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class MultiplayerGameChatScreenKeyboard : ChatScreenKeyboard
{
    public GameObject buttonSwitchSelectTarget;

    public GameObject selectTargetWindow;

    public CloudSave_Checkbox switchAll;

    public CloudSave_Checkbox switchTeam;

    public MultiplayerGameChatScreenKeyboard()
    {
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // With no game instance the keyboard defaults to sending to everyone.
        bool sendToAll = !MultiplayerGame.instance || MultiplayerGame.instance.GetChatSendToAll();

        // Team chat is offered only in PvP with a teammate: a team count of 2 shows the switch, a
        // count of 1 hides it.
        if (
            MultiplayerGame.instance &&
            MultiplayerGame.instance.GetLocalPlayer() != null &&
            MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvP &&
            MultiplayerGame.instance.CountPlayersInTeam(MultiplayerGame.instance.GetLocalPlayer().team) > 1
        )
        {
            buttonSwitchSelectTarget.SetActive(true);
        }
        else
        {
            if (MultiplayerGame.instance)
            {
                // Without the switch the game's flag is reset to send to everyone, so any
                // team-only setting left on the game is cleared.
                MultiplayerGame.instance.SetChatSendToAll(true);
            }
            buttonSwitchSelectTarget.SetActive(false);
        }

        // The two checkboxes are kept as a pair, each the inverse of the other.
        switchAll.isChecked = sendToAll;
        switchTeam.isChecked = !sendToAll;
        // The target window starts closed on every enable; ShowSelectTarget opens it.
        selectTargetWindow.SetActive(false);
    }

    public override void SendChat(string chatText)
    {
        if (MultiplayerGame.instance)
        {
            // The flag is read at send time, so a target change made after opening applies to the
            // next message.
            MultiplayerGame.instance.SendChat(chatText, !MultiplayerGame.instance.GetChatSendToAll());
        }
    }

    public override System.Collections.Generic.List<string> GetChatLines()
    {
        // Returns null when no game exists, so callers must handle a null list.
        return (!MultiplayerGame.instance) ? null : MultiplayerGame.instance.GetChatLines();
    }

    public override System.Collections.Generic.List<bool> GetChatLinesForTeamOnly()
    {
        return (!MultiplayerGame.instance) ? null : MultiplayerGame.instance.GetChatLinesForTeamOnly();
    }

    public override void CloseChat()
    {
        // Does nothing if no session exists.
        if (MultiplayerSession.instance)
            MultiplayerSession.instance.OnBackFromSessionChat();
    }

    public override void ShowSelectTarget()
    {
        selectTargetWindow.SetActive(!selectTargetWindow.activeSelf);
    }

    public override System.Collections.IEnumerator OnChatTargetAll()
    {
        if (MultiplayerGame.instance)
        {
            bool sendToAll = true;

            MultiplayerGame.instance.SetChatSendToAll(sendToAll);
            switchAll.isChecked = sendToAll;
            switchTeam.isChecked = !sendToAll;
            // The 0.7 s wait keeps the newly ticked checkbox visible before the window closes.
            yield return new WaitForSeconds(0.7f);

            selectTargetWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Like OnChatTargetAll, nothing happens unless the returned enumerator is run, for example by
    /// StartCoroutine.
    /// </summary>
    public override System.Collections.IEnumerator OnChatTargetTeam()
    {
        bool sendToAll = false;

        MultiplayerGame.instance.SetChatSendToAll(sendToAll);
        switchAll.isChecked = sendToAll;
        switchTeam.isChecked = !sendToAll;
        yield return new WaitForSeconds(0.7f);

        selectTargetWindow.SetActive(false);
    }


}
