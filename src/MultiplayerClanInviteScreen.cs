/*
 * Screen that invites someone to the logged-in player's clan. Text without "@" that
 * GetAccountIDFromStringUID can convert is sent as a numeric account id; other text is sent as
 * typed. An info box stays up while the request runs, and each reply code maps to its own message.
 * Disabling the screen cancels any pending request and hides the box.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MultiplayerClanInviteScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh titleText;

	public MUI_InputText emailInput;

	protected UIState backToScreen;

	protected MultiplayerWWW request;

	protected int infoBoxId = -1;

	/// <summary>
	/// Last target sent; the same target is not sent again until this is cleared, which happens on
	/// enable or after a request error.
	/// </summary>
	protected string lastSendEmail = string.Empty;

	public virtual void Init(UIState _backToScreen)
	{
		backToScreen = _backToScreen;
	}

	public virtual void OnEnable()
	{
		titleText.text = Trl.GetFormat("tNetInviteToClanTitle", MultiplayerConfig.ClanTag(CloudSave_UserSession.logged_clan_tag));
		titleText.SendMessage("TextChanged");
		emailInput.text = string.Empty;
		lastSendEmail = string.Empty;
	}

	public virtual void OnDisable()
	{
		// A pending request is cancelled so its callbacks do not fire after the screen has closed.
		if (request)
		{
			request.CancelRequest();
			request = null;
		}
		session.HideInfoBox(infoBoxId);
	}

	public virtual void OnBack()
	{
		session.OnBackFromClanInviteScreen(backToScreen);
	}

    public virtual void OnSendInvitation()
    {
        string target = emailInput.text;
        if (target.Length == 0)
        {
            return;
        }
        if (target.IndexOf("@") < 0)
        {
            uint accountId = default(uint);
            // If conversion fails, the raw text is used as the target.
            if (CloudSave_UserSession.GetAccountIDFromStringUID(target, ref accountId))
            {
                target = accountId.ToString();
            }
        }
        // This comparison uses the converted target, so typing the same id in another form still
        // counts as a repeat.
        if (target == lastSendEmail)
        {
            return;
        }
        lastSendEmail = target;
        infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        request = MultiplayerWWW.SendInviteToClan(target, SendInviteCallbackResult, SendInviteCallbackError);
    }

	public virtual void SendInviteCallbackResult(WWWReplyResult result)
	{
		// On any reply, including "not found", lastSendEmail is kept, so that target cannot be
		// resent until the screen is reopened.
		request = null;
		session.HideInfoBox(infoBoxId);
		if (result == WWWReplyResult.OK)
		{
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, null);
		}
		else
		{
			if (result == WWWReplyResult.SendInviteToClan_PlayerNotFound)
			{
				session.ShowMessageBox(Trl.Get("tNetInviteToClanResultPlayerNotFound"), MultiMessageBoxButtons.Close, null);
			}
			else
			{
				if (result == WWWReplyResult.SendInviteToClan_PlayerAlreadyInThisClan)
				{
					session.ShowMessageBox(Trl.Get("tNetInviteToClanResultPlayerAlreadyInThisClan"), MultiMessageBoxButtons.Close, null);
				}
				else
				{
					if (result == WWWReplyResult.SendInviteToClan_PlayerAlreadyInOtherClan)
					{
						session.ShowMessageBox(Trl.Get("tNetInviteToClanResultPlayerAlreadyInOtherClan"), MultiMessageBoxButtons.Close, null);
					}
					else
					{
						if (result == WWWReplyResult.SendInviteToClan_ReachedMaximumNumberOfMembers)
						{
							// The configured member limit is shown in the message.
							session.ShowMessageBox(Trl.GetFormat("tNetMessageCantInviteMaxPlayersReached", MultiplayerConfig.GetMaxClanMembersCount().ToString()), MultiMessageBoxButtons.Close, null);
						}
						else
						{
							session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
						}
					}
				}
			}
		}
	}

	public virtual void SendInviteCallbackError(MultiplayerWWWErrorCode e)
	{
		request = null;
		// The same target may be sent again.
		lastSendEmail = string.Empty;
		session.HideInfoBox(infoBoxId);
		Debug.Log(RuntimeServices.op_Addition("SendInviteCallbackError: ", e));
		session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void Main()
	{
	}
}
