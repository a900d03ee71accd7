using System;
using System.Collections.Generic;
using HomeNet;
using UnityEngine;

/// <summary>
/// The games the master server lists for joining by hand, one line each: the host with its clan,
/// the game type and tier, the captains and the settings. Picking a line joins that game; past
/// the last line the list scrolls, and more games are asked for while the server has more.
/// </summary>
[Serializable]
public class MultiplayerManualSessionsListScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public MultiplayerManualSessionLine[] lines;

	public TextMesh infoText;

	public GameObject buttonScrollPrev;

	public GameObject buttonScrollNext;

	protected int firstVisibleIndex;

	// What the lines show, to fill them again when the list or the search changes.
	protected int shownCount = -1;

	protected bool shownGetting;

	// As many games as there are lines are asked for at a time.
	public virtual int getMaxSessionsCount
	{
		get { return lines.Length; }
	}

	public virtual void OnEnable()
	{
		firstVisibleIndex = 0;
		UpdateLines();
	}

	public virtual void Update()
	{
		List<NetSessionInfo> list = session.GetListHostsFromMaster();
		if ((list != null ? list.Count : 0) != shownCount || session.IsGettingHostsFromMaster() != shownGetting)
			UpdateLines();
	}

	public virtual void UpdateLines()
	{
		List<NetSessionInfo> list = session.GetListHostsFromMaster();
		shownCount = list != null ? list.Count : 0;
		shownGetting = session.IsGettingHostsFromMaster();
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i].gameObject.SetActive(firstVisibleIndex + i < shownCount);
			if (firstVisibleIndex + i < shownCount)
				FillLine(lines[i], list[firstVisibleIndex + i]);
		}
		if (shownGetting)
			infoText.text = Trl.Get("tNetConnectingToMasterServer");
		else if (shownCount == 0)
			infoText.text = Trl.Get("tNetNoSessionsFound");
		else
			infoText.text = string.Empty;
		buttonScrollPrev.SetActive(firstVisibleIndex > 0);
		buttonScrollNext.SetActive(firstVisibleIndex + lines.Length < shownCount || session.HaveMoreHostsFromMaster());
	}

	public virtual void FillLine(MultiplayerManualSessionLine line, NetSessionInfo info)
	{
		MultiplayerGameConfig config = MultiplayerSession.GetSessionConfigFromCustomParams(info.customParams.Length > 1 ? info.customParams[1] : string.Empty);
		line.line1.text = MultiplayerConfig.AddClanToName(info.customParams.Length > 0 ? info.customParams[0] : string.Empty, config.localPlayerClanTag);
		line.line2.text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), config.gameType));
		if (ShipData.Get(config.localPlayerShip.id))
		{
			line.line2.text += " - " + Trl.GetFormat("tNetTierInfoFormat", ShipData.GetTierName(ShipData.GetTierFromTypeID(config.localPlayerShip.id)));
			if (MultiplayerSession.IsCivilTier(config.localPlayerShip.id))
				line.line2.text += " " + Trl.Get("tNetCivilShipLabel");
		}
		line.line3.text = Trl.Get("tNetPlayersCountLabel") + " " + info.playersCount + "/" + info.maxPlayersCount + " - " + Trl.Get("tNetTimeLimitShortLabel") + " "
			+ (config.timeLimit <= 0 ? Trl.Get("tNetTimeLimitNone") : Trl.GetFormat("tNetTimeLimitFormat", config.timeLimit.ToString()))
			+ (config.reservedGame ? ", " + Trl.Get("tNetHostReservedLabel") : string.Empty)
			+ (config.clansOnlyGame ? ", " + Trl.Get("tNetHostClansOnlyLabel") : string.Empty);
	}

	public virtual void OnSelectSession(int lineIdx)
	{
		List<NetSessionInfo> list = session.GetListHostsFromMaster();
		if (list != null && firstVisibleIndex + lineIdx < list.Count)
			session.OnSelectedManualHost(list[firstVisibleIndex + lineIdx].localUID);
	}

	public virtual void OnScrollPrev()
	{
		if (firstVisibleIndex > 0)
			firstVisibleIndex--;
		UpdateLines();
	}

	public virtual void OnScrollNext()
	{
		if (firstVisibleIndex + lines.Length < shownCount)
			firstVisibleIndex++;
		else if (session.HaveMoreHostsFromMaster() && !session.IsGettingHostsFromMaster())
			session.RequestMoreManualHostsFromMaster();
		UpdateLines();
	}

	public virtual void OnBack()
	{
		session.OnBackFromManualSessionListScreen();
	}
}
