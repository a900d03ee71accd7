using System;
using UnityEngine;

/// <summary>
/// The player's own score as the server holds it: the name with the clan, then for the total,
/// each tier and racing the place, points and games.
/// </summary>
[Serializable]
public class MultiplayerPlayerScoreScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh playerNameText;

	public TextMesh scoreText;

	protected MultiplayerWWW request;

	public virtual void OnEnable()
	{
		playerNameText.text = MultiplayerConfig.AddClanToName(CloudSave_UserSession.logged_player_name, CloudSave_UserSession.logged_clan_tag);
		scoreText.text = string.Empty;
		request = MultiplayerWWW.GetPlayerScore(CallbackGetPlayerScore, CallbackGetPlayerScoreError);
	}

	public virtual void OnDisable()
	{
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

	public virtual void CallbackGetPlayerScore(LeaderboardScore[] scores)
	{
		request = null;
		string text = string.Empty;
		for (int type = 0; type < scores.Length; type++)
		{
			if (type > 0)
				text += "\n";
			if (type == 0)
				text += Trl.Get("tNetLeaderboardNameTotal");
			else if (type == ShipData.tierScoreMultiRacing)
				text += Trl.Get("tNetLeaderboardNameRacing");
			else
				text += Trl.GetFormat("tNetLeaderboardNameTierFormat", ShipData.GetTierName(type));
			// Position 0: no score of that type yet.
			if (scores[type].position == 0)
				text += ": " + Trl.Get("tNetScoreNoneMark");
			else
				text += ": " + Trl.GetFormat("tNetPlayerScoreFormat", scores[type].position.ToString(), scores[type].points.ToString(), scores[type].gamesCnt.ToString());
		}
		scoreText.text = text;
		scoreText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void CallbackGetPlayerScoreError(MultiplayerWWWErrorCode e)
	{
		request = null;
		Debug.Log("CallbackGetPlayerScoreError: " + e);
	}
}
