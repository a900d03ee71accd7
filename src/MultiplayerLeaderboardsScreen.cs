/*
 * Leaderboard screen showing one page of rows for a chosen score type, either for players or for
 * clans. Enabling blanks the rows, sets the labels and sends a request; the success callback fills
 * as many rows as there are text meshes and blanks the rest, and the error callback reuses it with
 * an empty result. One request is held at a time: while it is pending, type switches, the
 * players/clans switch and row clicks are ignored, and disabling cancels it. The type index cycles
 * from 0 to the highest score type, and the clan board skips the racing type.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class MultiplayerLeaderboardsScreen : MonoBehaviour
{
    public MultiplayerSession session;

    public TextMesh leaderboardTypeText;

    public TextMesh leaderboardSwitchButtonText;

    public TextMesh playerNameColumLabelText;

    public GameObject scrollPrevButton;

    public GameObject scrollNextButton;

    public TextMesh[] positionsValues;

    public TextMesh[] playerNamesValues;

    public TextMesh[] pointsValues;

    public TextMesh[] gamesCntValues;

    /// <summary>
    /// Colour and style for the row of the logged-in player or their clan.
    /// </summary>
    public Color ourScoreFontColor = new Color(1f, 0f, 0f, 1f);

    public FontStyle ourScoreFontStyle = FontStyle.Bold;

    protected MultiplayerWWW request;

    /// <summary>
    /// 0 shows the total board, ShipData.tierScoreMultiRacing the racing board, and other values a
    /// tier board.
    /// </summary>
    protected int currLeaderboardType;

    protected bool currPlayersLeaderboard = true;

    protected Color normalFontColor;

    protected FontStyle normalFontStyle;

    /// <summary>
    /// Set once so the font is read only on the first enable.
    /// </summary>
    protected bool normalFontInitialized;

    /// <summary>
    /// Ids of the shown rows, index for index; on the clan board they are clan ids, used when a row
    /// is clicked.
    /// </summary>
    protected uint[] currAccountsIds;

    public virtual void OnEnable()
    {
        // Reading the font only once matters because on a later enable row 0 may still carry the
        // highlight style.
        if (!normalFontInitialized)
        {
            normalFontInitialized = true;
            normalFontColor = positionsValues[0].color;
            normalFontStyle = positionsValues[0].fontStyle;
        }
        // The four row arrays are indexed together, so each must be at least as long as
        // positionsValues.
        for (int i = 0; i < positionsValues.Length; i++)
        {
            positionsValues[i].text = string.Empty;
            playerNamesValues[i].text = string.Empty;
            pointsValues[i].text = string.Empty;
            gamesCntValues[i].text = string.Empty;
        }
        UpdateLeaderboardType();
        RequestCurrLeaderboard();
    }

    public virtual void OnDisable()
    {
        // Cancelling and dropping the request unblocks the switch handlers for the next enable.
        if (request)
        {
            request.CancelRequest();
            request = null;
        }
    }

    public virtual void OnBack()
    {
        session.OnBackToStartScreen();
    }

    public virtual void RequestCurrLeaderboard()
    {
        // Both boards report to the same success and error callbacks.
        if (currPlayersLeaderboard)
            request = MultiplayerWWW.GetScoreLeaderboard(currLeaderboardType, true, CallbackGetScoreLeaderboard, CallbackGetScoreLeaderboardError);
        else
            request = MultiplayerWWW.GetScoreClanLeaderboard(currLeaderboardType, true, CallbackGetScoreLeaderboard, CallbackGetScoreLeaderboardError);
    }

    public virtual void OnNextLeaderboard()
    {
        // Ignored while a request is pending, so replies can't arrive out of order.
        if (request)
            return;
        currLeaderboardType++;
        // Wraps around: with a highest type of 5, going next from 5 gives 0.
        if (currLeaderboardType > ShipData.GetMaxScoreType())
            currLeaderboardType = 0;
        // The clan board has no racing type, so the recursive call steps past it to the following
        // index.
        if (!currPlayersLeaderboard && currLeaderboardType == ShipData.tierScoreMultiRacing)
        {
            OnNextLeaderboard();
        }
        else
        {
            UpdateLeaderboardType();
            RequestCurrLeaderboard();
        }
    }

    public virtual void OnPrevLeaderboard()
    {
        if (request)
            return;
        currLeaderboardType--;
        // Wraps the other way: going back from 0 gives the highest type.
        if (currLeaderboardType < 0)
            currLeaderboardType = ShipData.GetMaxScoreType();
        if (!currPlayersLeaderboard && currLeaderboardType == ShipData.tierScoreMultiRacing)
        {
            OnPrevLeaderboard();
        }
        else
        {
            UpdateLeaderboardType();
            RequestCurrLeaderboard();
        }
    }

    public virtual void OnSwitchPlayersClans()
    {
        if (request)
            return;
        currPlayersLeaderboard = !currPlayersLeaderboard;
        // Switching to clans while racing is shown moves on to the next type; switching to players
        // keeps the type.
        if (!currPlayersLeaderboard && currLeaderboardType == ShipData.tierScoreMultiRacing)
        {
            OnNextLeaderboard();
        }
        else
        {
            UpdateLeaderboardType();
            RequestCurrLeaderboard();
        }
    }

    public virtual void OnClickScoreLine(int idx)
    {
        if (request)
            return;
        if (currPlayersLeaderboard)
            return;
        // Only clan rows open a screen; the bounds check drops clicks on rows with no result.
        if (currAccountsIds == null || idx < 0 || idx >= currAccountsIds.Length)
            return;
        session.ShowClanMainScreen(currAccountsIds[idx], null, UIState.leaderboardsScreen);
    }

    public virtual void UpdateLeaderboardType()
    {
        if (currLeaderboardType == 0)
        {
            leaderboardTypeText.text = Trl.Get("tNetLeaderboardNameTotal");
        }
        else if (currLeaderboardType == ShipData.tierScoreMultiRacing)
        {
            leaderboardTypeText.text = Trl.Get("tNetLeaderboardNameRacing");
        }
        else
        {
            leaderboardTypeText.text = Trl.GetFormat("tNetLeaderboardNameTierFormat", ShipData.GetTierName(currLeaderboardType));
        }
        // Each TextChanged here requires a handler, unlike the info screen's call.
        leaderboardTypeText.gameObject.SendMessage("TextChanged");
        // Both labels are optional and are skipped when unset.
        if (leaderboardSwitchButtonText)
        {
            if (currPlayersLeaderboard)
                leaderboardSwitchButtonText.text = Trl.Get("tNetSwitchToClansLeaderboard");
            else
                leaderboardSwitchButtonText.text = Trl.Get("tNetSwitchToPlayersLeaderboard");
            leaderboardSwitchButtonText.gameObject.SendMessage("TextChanged");
        }
        if (playerNameColumLabelText)
        {
            if (currPlayersLeaderboard)
                playerNameColumLabelText.text = Trl.Get("tNetLabelPlayerName");
            else
                playerNameColumLabelText.text = Trl.Get("tNetLabelClan");
            playerNameColumLabelText.gameObject.SendMessage("TextChanged");
        }
    }

    public virtual void CallbackGetScoreLeaderboard(int type, LeaderboardScore[] leaderboard)
    {
        // Cleared first, so the switch handlers work again once a reply arrives.
        request = null;
        // A null result counts as empty, which is how the error path blanks the board.
        int cnt = ((leaderboard == null) ? 0 : leaderboard.Length);
        // Sized to the full result, but only entries for shown rows get ids: 30 results on 10 rows
        // leave ids 10 to 29 at 0.
        currAccountsIds = new uint[cnt];
        int i = 0;
        while (i < cnt)
        {
            // Results beyond the last row are not shown.
            if (i >= positionsValues.Length)
            {
                break;
            }
            currAccountsIds[i] = leaderboard[i].account_id;
            // On the clan board the name column shows the clan tag taken from the name field.
            if (currPlayersLeaderboard)
                playerNamesValues[i].text = leaderboard[i].playerName;
            else
                playerNamesValues[i].text = MultiplayerConfig.ClanTag(leaderboard[i].playerName);
            playerNamesValues[i].gameObject.SendMessage("TextChanged");
            // Position 0 means not ranked, so all three number columns show the none mark.
            if (leaderboard[i].position == 0)
            {
                positionsValues[i].text = Trl.Get("tNetScoreNoneMark");
                pointsValues[i].text = Trl.Get("tNetScoreNoneMark");
                gamesCntValues[i].text = Trl.Get("tNetScoreNoneMark");
            }
            else
            {
                positionsValues[i].text = Trl.GetFormat("tNetPositionValueFormat", leaderboard[i].position.ToString());
                pointsValues[i].text = leaderboard[i].points.ToString();
                gamesCntValues[i].text = leaderboard[i].gamesCnt.ToString();
            }
            // Compares with the clan id on the clan board and the account id on the player board;
            // every filled row gets its style set, so a highlight from an earlier board doesn't
            // stay.
            if (!currPlayersLeaderboard ? leaderboard[i].account_id == CloudSave_UserSession.logged_clan_id : leaderboard[i].account_id == CloudSave_UserSession.logged_account_id)
            {
                positionsValues[i].color = ourScoreFontColor;
                playerNamesValues[i].color = ourScoreFontColor;
                pointsValues[i].color = ourScoreFontColor;
                gamesCntValues[i].color = ourScoreFontColor;
                positionsValues[i].fontStyle = ourScoreFontStyle;
                playerNamesValues[i].fontStyle = ourScoreFontStyle;
                pointsValues[i].fontStyle = ourScoreFontStyle;
                gamesCntValues[i].fontStyle = ourScoreFontStyle;
            }
            else
            {
                positionsValues[i].color = normalFontColor;
                playerNamesValues[i].color = normalFontColor;
                pointsValues[i].color = normalFontColor;
                gamesCntValues[i].color = normalFontColor;
                positionsValues[i].fontStyle = normalFontStyle;
                playerNamesValues[i].fontStyle = normalFontStyle;
                pointsValues[i].fontStyle = normalFontStyle;
                gamesCntValues[i].fontStyle = normalFontStyle;
            }
            i++;
        }
        // Continues from where the fill loop stopped: 3 results on 10 rows blank rows 3 to 9.
        for (; i < positionsValues.Length; i++)
        {
            positionsValues[i].text = string.Empty;
            playerNamesValues[i].text = string.Empty;
            pointsValues[i].text = string.Empty;
            gamesCntValues[i].text = string.Empty;
        }
    }

    public virtual void CallbackGetScoreLeaderboardError(MultiplayerWWWErrorCode e)
    {
        // The request is cleared even on error so that switching works again; the rows of the board
        // shown before are cleared as an empty result would.
        request = null;
        // The type argument is not used by the success callback, so passing the current type only
        // fills the parameter.
        UnityEngine.Debug.Log("CallbackGetScoreLeaderboardError: " + e);
        CallbackGetScoreLeaderboard(currLeaderboardType, null);
    }

    public virtual void Main()
    {
    }
}
