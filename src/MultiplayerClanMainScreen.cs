/*
 * Screen showing one clan's tag, name and web links, with buttons for leaving, managing and
 * listing members. Init must run before the object is enabled, because OnEnable reads the clan id
 * and any supplied ClanInfo. OnEnable clears all fields and fills them at once when ClanInfo was
 * given; otherwise it starts a GetClanInfo request whose callback fills them. The request field
 * doubles as a busy flag: manage, leave and members-list actions do nothing while a request is
 * pending. Each callback clears it, and OnDisable cancels it.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MultiplayerClanMainScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh tagValue;

	public TextMesh nameValue;

	public TextMesh publicWWWValue;

	public TextMesh publicWWWUnderscore;

	public TextMesh privateWWWValue;

	public TextMesh privateWWWUnderscore;

	public TextMesh privateWWWLabel;

	public GameObject leaveClanButton;

	public GameObject manageClanButton;

	public GameObject clanMembersButton;

	protected uint clan_id;

	protected UIState backToScreen;

	protected MultiplayerWWW request;

	protected int infoBoxId = -1;

	protected ClanInfo clanInfo;

	public virtual void Init(uint clanId, ClanInfo _clanInfo, UIState _backToScreen)
	{
		clan_id = clanId;
		clanInfo = _clanInfo;
		backToScreen = _backToScreen;
	}

    public virtual void OnEnable()
    {
        // Leave and private-link widgets appear only for the player's own clan; FillClanInfo fills
        // the private link only when it is shown.
        if (clan_id == CloudSave_UserSession.logged_clan_id)
        {
            leaveClanButton.SetActive(true);
            privateWWWValue.gameObject.SetActive(true);
            privateWWWLabel.gameObject.SetActive(true);
        }
        else
        {
            leaveClanButton.SetActive(false);
            privateWWWValue.gameObject.SetActive(false);
            privateWWWLabel.gameObject.SetActive(false);
        }
        // Hidden until FillClanInfo confirms that the logged-in account owns the clan.
        manageClanButton.gameObject.SetActive(false);
        clanMembersButton.gameObject.SetActive(true);
        tagValue.text = string.Empty;
        nameValue.text = string.Empty;
        publicWWWValue.text = string.Empty;
        publicWWWUnderscore.text = string.Empty;
        privateWWWValue.text = string.Empty;
        privateWWWUnderscore.text = string.Empty;
        if (clanInfo != null)
        {
            FillClanInfo(clanInfo);
        }
        else
        {
            infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
            // If this fetch fails, clanInfo stays null, and the members list and link clicks then
            // do nothing.
            request = MultiplayerWWW.GetClanInfo(clan_id, string.Empty, GetClanInfoCallbackResult, GetClanInfoCallbackError);
        }
    }

	public virtual void OnDisable()
	{
		if (request)
		{
			request.CancelRequest();
			request = null;
		}
		session.HideInfoBox(infoBoxId);
	}

	public virtual void OnBack()
	{
		session.OnBackFromClanMainScreen(backToScreen);
	}

	public virtual void OnManageClan()
	{
		if (request)
		{
			return;
		}
		session.OnShowSetupClanScreen();
	}

	public virtual void OnLeaveClan()
	{
		if (request)
		{
			return;
		}
		// Leaving happens only after the player confirms with Yes in LeaveClanConfirmResult.
		session.ShowMessageBox(Trl.Get("tNetLeaveClanQuestion"), MultiMessageBoxButtons.Yes_No, new CompilerGenerated.BoolCallable(LeaveClanConfirmResult));
	}

	public virtual void LeaveClanConfirmResult(bool ret)
	{
		if (!ret)
		{
			return;
		}
		infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
		request = MultiplayerWWW.LeaveClan(LeaveClanCallbackResult, LeaveClanCallbackError);
	}

    public virtual void OnClickPublicWWW()
    {
        if (clanInfo != null && clanInfo.public_www.Length > 0)
        {
            // Linux standalone builds running on Steam never open the link.
            if (Platform.linuxStandalone && Platform.steam)
            {
                return;
            }
            Application.OpenURL(clanInfo.public_www);
        }
    }

    public virtual void OnClickPrivateWWW()
    {
        if (clanInfo != null && clanInfo.private_www.Length > 0)
        {
            if (Platform.linuxStandalone && Platform.steam)
            {
                return;
            }
            Application.OpenURL(clanInfo.private_www);
        }
    }

	public virtual void OnShowMembersList()
	{
		if (request || clanInfo == null)
		{
			return;
		}
		session.ShowClanMembersListScreen(clanInfo, backToScreen);
	}

    /// <summary>
    /// Builds an underscore line under a link by appending one "_" at a time until its rendered
    /// width reaches the text's width. It is capped at three underscores per character, so "abc"
    /// gets at most 9. It does nothing when the underscore is missing or inactive, and leaves it
    /// empty for empty text.
    /// </summary>
    public virtual void FillUnderscore(TextMesh text, TextMesh underscore)
    {
        if (underscore && underscore.gameObject.activeSelf)
        {
            underscore.text = string.Empty;
            if (text.text.Length > 0)
            {
                int count = 0;
                while (!(underscore.renderer.bounds.size.x >= text.renderer.bounds.size.x) && count < (text.text.Length*3))
                {
                    underscore.text = RuntimeServices.op_Addition(underscore.text, "_");
                    count++;
                }
            }
        }
    }

	public virtual void FillClanInfo(ClanInfo _clanInfo)
	{
		clanInfo = _clanInfo;
		tagValue.text = MultiplayerConfig.ClanTag(clanInfo.tag);
		nameValue.text = clanInfo.name;
		publicWWWValue.text = clanInfo.public_www;
		// TextChanged is sent before measuring, so the underscore is sized against the refreshed
		// text.
		publicWWWValue.gameObject.SendMessage("TextChanged");
		FillUnderscore(publicWWWValue, publicWWWUnderscore);
		if (privateWWWValue.gameObject.activeSelf)
		{
			privateWWWValue.text = clanInfo.private_www;
			privateWWWValue.gameObject.SendMessage("TextChanged");
			FillUnderscore(privateWWWValue, privateWWWUnderscore);
		}
		// The manage button shows only when the clan owner's id matches the logged-in account.
		manageClanButton.gameObject.SetActive(clanInfo.owner_id == CloudSave_UserSession.logged_account_id);
	}

	public virtual void GetClanInfoCallbackResult(WWWReplyResult result, ClanInfo _clanInfo)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		// A successful reply without ClanInfo is treated as an error.
		if (result == WWWReplyResult.OK && _clanInfo != null)
		{
			FillClanInfo(_clanInfo);
		}
		else
		{
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
		}
	}

	public virtual void GetClanInfoCallbackError(MultiplayerWWWErrorCode e)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		Debug.Log(RuntimeServices.op_Addition("GetClanInfoCallbackError: ", e));
		session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void LeaveClanCallbackResult(WWWReplyResult result)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		if (result == WWWReplyResult.OK)
		{
			// After leaving, the session returns to the start screen before the confirmation
			// message is shown.
			session.OnBackToStartScreen();
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, null);
		}
		else
		{
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
		}
	}

	public virtual void LeaveClanCallbackError(MultiplayerWWWErrorCode e)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		Debug.Log(RuntimeServices.op_Addition("LeaveClanCallbackError: ", e));
		session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void Main()
	{
	}
}
