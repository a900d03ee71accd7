/*
 * Shows the previous, current or next multiplayer tournament (types -1, 0 and 1) on top of the
 * leaderboard screen. The arrow handlers change the selected type, relabel it and start an
 * asynchronous MultiplayerWWW request. The non-null `request` field marks a reply as pending, and
 * the navigation and more-info handlers ignore input until one of the two callbacks clears it.
 * Each callback stores the reply and calls UpdateTournamentInfo. That method pushes the
 * leaderboard rows through the base class and builds the info text, including prize lines from
 * ParsePrizesInfo when the more-info view is on.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class MultiplayerTournamentsScreen : MultiplayerLeaderboardsScreen
{
	public	GameObject		delimeterLine;
	public	GameObject		labelPlayersName;
	public	GameObject		labelPoints;
	public	GameObject		labelGameCnt;
	public	TextMesh		tournamentNameText;
	public	TextMesh		tournamentInfo;

	/// <summary>
	/// Selected tournament slot, kept within -1..1 by the arrow handlers; it starts at 0, the
	/// current tournament.
	/// </summary>
	protected	int					currentType;
	protected	TournamentInfo		currTournamentInfo;
	/// <summary>
	/// Tells "no reply yet" (show bare labels) apart from "reply received with no tournament" (show
	/// a not-found message).
	/// </summary>
	protected	bool				receivedCurrInfo;
	/// <summary>
	/// Type of the last reply; UpdateTournamentInfo uses it for the not-found message and to decide
	/// whether to add the extra rules text.
	/// </summary>
	protected	int					receivedTournamentType;
	/// <summary>
	/// When true, the leaderboard rows and column headers are hidden and prize and rule text is
	/// shown instead.
	/// </summary>
	protected	bool				showMoreInfo;


	public override void OnEnable()
	{
		base.OnEnable();
		// Redraws from the stored state; before any callback has run, this draws the placeholder
		// branch with labels only.
		UpdateTournamentInfo();		
	}

	public override void RequestCurrLeaderboard()
	{
		// The callbacks set `request` back to null, which unblocks the navigation handlers.
		request = MultiplayerWWW.GetTournamentInfo(currentType, true, CallbackGetTournamentInfo, CallbackGetTournamentInfoError);
	}

	public override void OnNextLeaderboard()
	{
		// Ignoring input while a reply is pending keeps currentType matched to the request in
		// flight.
		if (request)
			return;

		// Wraps around: from 1 the increment gives 2, which becomes -1.
		currentType ++;
		if (currentType > 1)
			currentType = -1;

		UpdateLeaderboardType();
		RequestCurrLeaderboard();
	}

	public override void OnPrevLeaderboard()
	{
		if (request)
			return;

		// Wraps around: from -1 the decrement gives -2, which becomes 1.
		currentType --;
		if (currentType < -1)
			currentType = 1;

		UpdateLeaderboardType();
		RequestCurrLeaderboard();
	}

	public virtual void OnShowMoreInfo()
	{
		if (request)
			return;

		// Only redraws the stored data; no new request is sent.
		showMoreInfo = !showMoreInfo;
		UpdateTournamentInfo();
	}

	public override void UpdateLeaderboardType()
	{
		// The prev button is hidden at -1 and the next button at 1, so the buttons cannot reach
		// the wraparound; any other value leaves the label and buttons unchanged.
		switch (currentType)
		{
				case -1:
					leaderboardTypeText.text = Trl.Get("tNetTournamentTypePrevious");
					scrollPrevButton.SetActive(false);
					scrollNextButton.SetActive(true);
					break;
				case 0:
					leaderboardTypeText.text = Trl.Get("tNetTournamentTypeCurrent");
					scrollPrevButton.SetActive(true);
					scrollNextButton.SetActive(true);
					break;
				case 1:
					leaderboardTypeText.text = Trl.Get("tNetTournamentTypeNext");
					scrollPrevButton.SetActive(true);
					scrollNextButton.SetActive(false);
					break;
		}
	}

	public virtual void UpdateTournamentInfo()
	{
		// Column headers appear only when a leaderboard array exists and the more-info view is
		// off.
		bool hasInfo = currTournamentInfo != null && currTournamentInfo.leaderboard != null;
		delimeterLine.SetActive(hasInfo && !showMoreInfo);
		labelPlayersName.SetActive(hasInfo && !showMoreInfo);
		labelPoints.SetActive(hasInfo && !showMoreInfo);
		labelGameCnt.SetActive(hasInfo && !showMoreInfo);

		// Passing null in the more-info view makes the base class clear the rows.
		CallbackGetScoreLeaderboard(0, currTournamentInfo != null && !showMoreInfo? currTournamentInfo.leaderboard: null);

		string info = string.Empty;

		if (currTournamentInfo != null)
		{
			// official_name can be a translation key or literal text; it is quoted either way.
			if (Trl.Has(currTournamentInfo.official_name))
				tournamentNameText.text = "\"" + Trl.Get(currTournamentInfo.official_name) + "\"";
			else
				tournamentNameText.text = "\"" + currTournamentInfo.official_name + "\"";

			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CurrentCulture;

			// "g" formats each date with the current culture's short date and time pattern.
			info = Trl.Get("tNetTournamentStartDateLabel") + " " + currTournamentInfo.start_date.ToString("g");
			info += "\n" + Trl.Get("tNetTournamentEndDateLabel") + " " + currTournamentInfo.end_date.ToString("g");

			// A wider range prints "min - max". Equal bounds at tierScoreMultiRacing print the
			// racing game type; otherwise the single tier name is printed.
			if (currTournamentInfo.max_type > currTournamentInfo.min_type)
				info += "\n" + Trl.Get("tNetTournamentMinMaxTierLabel") + " " + ShipData.GetTierName(currTournamentInfo.min_type) + " - " + ShipData.GetTierName(currTournamentInfo.max_type);
			else	
				if (currTournamentInfo.max_type == ShipData.tierScoreMultiRacing)
					info += "\n" + Trl.Get("tNetGameTypeLabel") + " " + Trl.Get("tNetGameType_eMultiGameTypeRacing");
				else
					info += "\n" + Trl.Get("tNetTournamentOneTierLabel") + " " + ShipData.GetTierName(currTournamentInfo.min_type);

			if (showMoreInfo)
			{
				// The prizes header is added only if at least one prize string is non-empty, and
				// each non-empty prize gets its own line.
				if (currTournamentInfo.prize_1.Length > 0 ||
					currTournamentInfo.prize_2.Length > 0 ||
					currTournamentInfo.prize_3.Length > 0)
				{
					info += "\n" + Trl.Get("tNetTournamentPrizesInfoLabel");

					if (currTournamentInfo.prize_1.Length > 0)
						info += "\n" + ParsePrizesInfo(currTournamentInfo.prize_1);

					if (currTournamentInfo.prize_2.Length > 0)
						info += "\n" + ParsePrizesInfo(currTournamentInfo.prize_2);

					if (currTournamentInfo.prize_3.Length > 0)
						info += "\n" + ParsePrizesInfo(currTournamentInfo.prize_3);
				}

				// The extra rules text is added only for replies of type 0 or 1, with the minute
				// value taken from the game config.
				if (receivedTournamentType >= 0)
				{
					info += "\n\n" + Trl.Get("tNetTournamentAdditionalInfo");

					info += "\n" + Trl.GetFormat("tNetTournamentAdditionalInfo2", GameConfig.GetConfigValueAsInt("MultiplayerNoTournamentPointsForRecentPlayerTimeMin").ToString());					
				}
			}
		}
		else	
		if (receivedCurrInfo)
		{
			tournamentNameText.text = string.Empty;

			// Reached when a reply has arrived but its info is null, for example after the error
			// callback.
			switch (receivedTournamentType)
			{
				case -1:
					info = Trl.Get("tNetTournamentInfoNoPreviousTournament");
					break;
				case 0:
					info = Trl.Get("tNetTournamentInfoNoCurrentTournament");
					break;
				case 1:
					info = Trl.Get("tNetTournamentInfoNoNextTournament");
					break;
			}
		}
		else
		{
			// No reply yet, so the labels are shown without values.
			tournamentNameText.text = string.Empty;
			info = Trl.Get("tNetTournamentStartDateLabel");
			info += "\n" + Trl.Get("tNetTournamentEndDateLabel");
			info += "\n" + Trl.Get("tNetTournamentMinMaxTierLabel");
		}

		tournamentInfo.text = info;
		// Lets any listener on the text object react to the new text; with DontRequireReceiver, no
		// listener is fine.
		tournamentInfo.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// For example, "1-3|*;rubins=50" gives "1-3. " plus the any-premium-item name, then ", " and
	/// the rubies label with "50". "2-2|…" starts with "2. ". A missing '|' or '-', or a place that
	/// is not a number, returns an empty string.
	/// </summary>
	public virtual string ParsePrizesInfo(string prize)
	{
		// place_min-place_max|*;objecttag=intparam;objecttag=intparam1-intparam2;...
		string[] data = prize.Split(new char[] { "|"[0] });
		if (data.Length < 2)
			return string.Empty;

		string[] places = data[0].Split(new char[] { "-"[0] });
		if (places.Length < 2)
			return string.Empty;

		int placeMin;
		int placeMax;
		if (!int.TryParse(places[0], out placeMin) || !int.TryParse(places[1], out placeMax))
			return string.Empty;

		string str = null;
		if (placeMin == placeMax)
			str = string.Empty + placeMin + ". ";
		else
			str = string.Empty + placeMin + "-" + placeMax + ". ";

		string[] objectTags = data[1].Split(new char[] { ";"[0] });
		if (objectTags.Length == 0)
			return string.Empty;

		for (int n=0;n<objectTags.Length;n++)
		{
			string objectTag = objectTags[n];
			// The separator is added before every tag after the first, even when that tag adds no
			// text of its own.
			if (n > 0)
				str += ", ";

			if (objectTag == "*") // any premium item
			{
				str += Trl.Get("tCloudAnyPremiumItemName");
			}
			else
			if (objectTag.StartsWith("plans=", StringComparison.OrdinalIgnoreCase))
			{
				// Format "plans=shipTag-count". Only exactly two parts are used, and an unknown
				// ship tag adds nothing.
				string[] shipParams = objectTag.Substring("plans=".Length).Split(new char[] { "-"[0] });
				if (shipParams.Length == 2)
				{
					int shipTag = int.Parse(shipParams[0]);
					int plansCount = int.Parse(shipParams[1]);

					ShipDataElement shipEl = ShipData.Get(shipTag);
					if (shipEl)
					{
						string shipTypeName = ShipData.GetTypeName(shipTag);
						int gunsCnt = shipEl.GetTotalGunsCount(true, true);
						// Newlines in the translated blueprint text become spaces so the prize
						// stays on one line.
						str += Trl.GetFormat("tShipBlueprintsFor", "" + plansCount, shipTypeName, "" + gunsCnt).Replace("\n"," ");
					}
				}
			}
			else
			if (objectTag.StartsWith("rubins=", StringComparison.OrdinalIgnoreCase)) 
			{
				string rubinsCountStr = objectTag.Substring("rubins=".Length);
				int rubinsCount;
				if (int.TryParse(rubinsCountStr, out rubinsCount))
					str += Trl.Get("tRubiesLabel") + " " + rubinsCount;
			}
			else
				str += Trl.Get("tName_" + GameIAPShop.GetSkuForTrl(objectTag));
		}

		return str;
	}

	public virtual void CallbackGetTournamentInfo(int type, TournamentInfo info)
	{
		request = null;
		currTournamentInfo = info;
		receivedCurrInfo = true;
		// On success the type comes from the reply.
		receivedTournamentType = type;
		UpdateTournamentInfo();
	}

	public virtual void CallbackGetTournamentInfoError(MultiplayerWWWErrorCode e)
	{
		request = null;
		currTournamentInfo = null;
		receivedCurrInfo = true;
		// On error the selected type is recorded, so the not-found message matches what the user
		// chose.
		receivedTournamentType = currentType;
		UpdateTournamentInfo();

		Debug.Log("CallbackGetTournamentInfoError: " + e);
	}
}
