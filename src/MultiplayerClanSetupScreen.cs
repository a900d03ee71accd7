/*
 * Edits a clan's tag, name and two www texts. The inputs start blank on every enable and, when the
 * player already has a clan, are filled from a GetClanInfo reply. OnSave trims the inputs into a
 * new ClanInfo and sends SetClanInfo only when CheckClanInfo returns an empty string; any other
 * string is shown as the message. request holds the one call in flight: OnSave does nothing while
 * it is set, every callback clears it and hides the info box, and OnDisable cancels it. Whether
 * the screen creates or edits follows only from logged_clan_id being zero or not.
 */
using System;
using UnityEngine;

/// <summary>
/// Founds a clan, or lets its owner change it: the tag, the name and the public and private www,
/// each checked for its length, characters and bad words before the server is asked. A tag or
/// name another clan has is refused by the server.
/// </summary>
[Serializable]
public class MultiplayerClanSetupScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh titleText;

	public MUI_InputText tagInput;

	public MUI_InputText nameInput;

	public MUI_InputText publicWWWInput;

	public MUI_InputText privateWWWInput;

	protected MultiplayerWWW request;

	protected int infoBoxId = -1;

	public virtual void OnEnable()
	{
		tagInput.text = string.Empty;
		nameInput.text = string.Empty;
		publicWWWInput.text = string.Empty;
		privateWWWInput.text = string.Empty;
		titleText.text = Trl.Get(CloudSave_UserSession.logged_clan_id == 0 ? "tNetClanSetupTitleNew" : "tNetClanSetupTitleEdit");
		// The owner edits the clan as it is now.
		if (CloudSave_UserSession.logged_clan_id != 0)
		{
			// Leaving and coming back while this loads cancels it in OnDisable and starts a new
			// one.
			infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
			request = MultiplayerWWW.GetClanInfo(CloudSave_UserSession.logged_clan_id, string.Empty, GetClanInfoCallbackResult, CallbackError);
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
		// With a clan, this goes back to the clan's main screen, which is given the start screen
		// as its own way back; without a clan, it goes straight to the start screen.
		if (CloudSave_UserSession.logged_clan_id != 0)
			session.ShowClanMainScreen(CloudSave_UserSession.logged_clan_id, null, UIState.startScreen);
		else
			session.OnBackToStartScreen();
	}

	public virtual void OnShowRules()
	{
		session.OnShowClanRulesScreen();
	}

	public virtual void OnSave()
	{
		if (request)
			return;
		ClanInfo info = new ClanInfo();
		// Trimmed before checking, so the limits count the text without outer spaces: "  AB " is a
		// 2-character tag.
		info.tag = tagInput.text.Trim();
		info.name = nameInput.text.Trim();
		info.public_www = publicWWWInput.text.Trim();
		info.private_www = privateWWWInput.text.Trim();
		string error = CheckClanInfo(info);
		if (error.Length > 0)
		{
			session.ShowMessageBox(error, MultiMessageBoxButtons.Close, null);
			return;
		}
		infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
		request = MultiplayerWWW.SetClanInfo(info, SetClanInfoCallbackResult, CallbackError);
	}

	/// <summary>
	/// What is wrong with the clan's setup, the first fault only; empty when it may be sent.
	/// </summary>
	public virtual string CheckClanInfo(ClanInfo info)
	{
		// A tag of the wrong length reports its length even when its characters are also not
		// allowed, because length is tested first.
		if (info.tag.Length < MultiplayerConfig.clanTagLengthMin || info.tag.Length > MultiplayerConfig.clanTagLengthMax)
			return Trl.GetFormat("tNetClanTagLengthMessageFormat", MultiplayerConfig.clanTagLengthMin.ToString(), MultiplayerConfig.clanTagLengthMax.ToString());
		// The first character missing from allowedClanTagCharacters is appended to the message.
		// The name has no such character list, only its length and the bad-word filter.
		for (int i = 0; i < info.tag.Length; i++)
			if (MultiplayerConfig.allowedClanTagCharacters.IndexOf(info.tag[i]) < 0)
				return Trl.Get("tNetInvalidCharacterInClanTagMessage") + " " + info.tag[i];
		if (info.name.Length < MultiplayerConfig.clanNameLengthMin || info.name.Length > MultiplayerConfig.clanNameLengthMax)
			return Trl.GetFormat("tNetClanNameLengthMessageFormat", MultiplayerConfig.clanNameLengthMin.ToString(), MultiplayerConfig.clanNameLengthMax.ToString());
		// The filters give false for refused text; tag and name share one message.
		if (!MultiplayerSession.FilterBadWordClanTag(info.tag) || !MultiplayerSession.FilterBadWordClanName(info.name))
			return Trl.Get("tNetInaapropriateClanNameMessage");
		// The www texts have only a maximum, so either may be left empty.
		if (info.public_www.Length > MultiplayerConfig.clanWWWLengthMax || info.private_www.Length > MultiplayerConfig.clanWWWLengthMax)
			return Trl.GetFormat("tNetClanWWWTooLongMessageFormat", MultiplayerConfig.clanWWWLengthMax.ToString());
		if (!MultiplayerSession.FilterBadWordClanWWW(info.public_www) || !MultiplayerSession.FilterBadWordClanWWW(info.private_www))
			return Trl.Get("tNetInaapropriateClanWWWMessage");
		return string.Empty;
	}

	public virtual void GetClanInfoCallbackResult(WWWReplyResult result, ClanInfo info)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		// A reply with no info counts as a failure even when the result is OK.
		if (result == WWWReplyResult.OK && info != null)
		{
			tagInput.text = info.tag;
			nameInput.text = info.name;
			publicWWWInput.text = info.public_www;
			privateWWWInput.text = info.private_www;
		}
		else
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void SetClanInfoCallbackResult(WWWReplyResult result, ClanInfo info)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		// The tag and name clashes found by the server get their own messages; any other failure,
		// or OK without info, gets the generic one.
		if (result == WWWReplyResult.OK && info != null)
			session.ShowClanMainScreen(info.clan_id, info, UIState.startScreen);
		else if (result == WWWReplyResult.SetClan_TagAlreadyUsed)
			session.ShowMessageBox(Trl.Get("tNetClanTagAlreadyUsed"), MultiMessageBoxButtons.Close, null);
		else if (result == WWWReplyResult.SetClan_NameAlreadyUsed)
			session.ShowMessageBox(Trl.Get("tNetClanNameAlreadyUsed"), MultiMessageBoxButtons.Close, null);
		else
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void CallbackError(MultiplayerWWWErrorCode e)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		Debug.Log("ClanSetup CallbackError: " + e);
		session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}
}
