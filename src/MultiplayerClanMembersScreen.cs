/*
 * Shows a clan's member list a page at a time on a fixed set of text lines. Init must run before
 * the object is enabled, because OnEnable reads clanInfo at once to set the title and the invite
 * button, then blanks the list and asks the server. The reply replaces members, and FillMembers
 * redraws every line from firstVisibleIndex; the scroll handlers move that index by one and
 * redraw. request holds the one call in flight: each callback clears it and hides the info box,
 * OnDisable cancels it, and a remove or invite press is ignored while it is set.
 */
using System;
using UnityEngine;

/// <summary>
/// A clan's members with their points, best first, a line each. The clan's owner may invite
/// players and remove a member, after a question; the removed player is told by a message.
/// </summary>
[Serializable]
public class MultiplayerClanMembersScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh titleText;

	/// <summary>
	/// Walked by the same line index as pointsValues and removeButtons, so those two arrays need at
	/// least this many entries.
	/// </summary>
	public TextMesh[] playerNamesValues;

	public TextMesh[] pointsValues;

	public GameObject[] removeButtons;

	public GameObject inviteButton;

	public GameObject buttonScrollPrev;

	public GameObject buttonScrollNext;

	protected ClanInfo clanInfo;

	protected UIState backToScreen;

	protected MultiplayerWWW request;

	protected int infoBoxId = -1;

	protected LeaderboardScore[] members = new LeaderboardScore[0];

	/// <summary>
	/// Index in members shown on the top line; only OnEnable resets it, so a reload after a removal
	/// keeps the view where it was.
	/// </summary>
	protected int firstVisibleIndex;

	/// <summary>
	/// Kept between the question and its answer, because the confirm callback only receives a bool.
	/// </summary>
	protected uint removeAccountId;

	public virtual void Init(ClanInfo _clanInfo, UIState _backToScreen)
	{
		clanInfo = _clanInfo;
		backToScreen = _backToScreen;
	}

	public virtual bool IsOwner()
	{
		return clanInfo.clan_id == CloudSave_UserSession.logged_clan_id && clanInfo.owner_id == CloudSave_UserSession.logged_account_id;
	}

	public virtual void OnEnable()
	{
		titleText.text = Trl.GetFormat("tNetClanMembersTitle", MultiplayerConfig.ClanTag(clanInfo.tag));
		inviteButton.SetActive(IsOwner());
		members = new LeaderboardScore[0];
		firstVisibleIndex = 0;
		FillMembers();
		RequestMembers();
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

	public virtual void RequestMembers()
	{
		infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
		request = MultiplayerWWW.GetClanMembers(clanInfo.clan_id, GetClanMembersCallbackResult, CallbackError);
	}

	public virtual void FillMembers()
	{
		for (int i = 0; i < playerNamesValues.Length; i++)
		{
			int idx = firstVisibleIndex + i;
			playerNamesValues[i].text = idx < members.Length ? members[idx].playerName : string.Empty;
			pointsValues[i].text = idx < members.Length ? members[idx].points.ToString() : string.Empty;
			// The owner removes others, never itself.
			removeButtons[i].SetActive(idx < members.Length && IsOwner() && members[idx].account_id != CloudSave_UserSession.logged_account_id);
		}
		buttonScrollPrev.SetActive(firstVisibleIndex > 0);
		buttonScrollNext.SetActive(firstVisibleIndex + playerNamesValues.Length < members.Length);
	}

	public virtual void OnScrollPrev()
	{
		if (firstVisibleIndex > 0)
			firstVisibleIndex--;
		FillMembers();
	}

	public virtual void OnScrollNext()
	{
		if (firstVisibleIndex + playerNamesValues.Length < members.Length)
			firstVisibleIndex++;
		FillMembers();
	}

	public virtual void OnRemoveMember(int lineIdx)
	{
		// A blank line or a running request makes the press do nothing.
		if (request || firstVisibleIndex + lineIdx >= members.Length)
			return;
		removeAccountId = members[firstVisibleIndex + lineIdx].account_id;
		session.ShowMessageBox(Trl.GetFormat("tNetRemoveFromClanQuestion", members[firstVisibleIndex + lineIdx].playerName), MultiMessageBoxButtons.Yes_No, new CompilerGenerated.BoolCallable(RemoveMemberConfirmResult));
	}

	public virtual void RemoveMemberConfirmResult(bool ret)
	{
		if (!ret)
			return;
		infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
		request = MultiplayerWWW.RemoveFromClan(removeAccountId, RemoveMemberCallbackResult, CallbackError);
	}

	public virtual void OnInvite()
	{
		if (request)
			return;
		session.ShowInviteToClanScreen(UIState.clanMembersScreen);
	}

	public virtual void OnBack()
	{
		session.ShowClanMainScreen(clanInfo.clan_id, clanInfo, backToScreen);
	}

	public virtual void GetClanMembersCallbackResult(LeaderboardScore[] _members)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		members = _members;
		FillMembers();
	}

	public virtual void RemoveMemberCallbackResult(WWWReplyResult result)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		// On success the list is fetched anew, which shows a new info box and sets request again.
		if (result == WWWReplyResult.OK)
			RequestMembers();
		else
			session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void CallbackError(MultiplayerWWWErrorCode e)
	{
		request = null;
		session.HideInfoBox(infoBoxId);
		Debug.Log("ClanMembers CallbackError: " + e);
		session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}
}
