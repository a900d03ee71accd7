/*
 * Rules screen that fills its text once, on Start, with a localized rules string whose
 * placeholders take five config values in the order listed. It then notifies the text object, and
 * its back handler returns to the session's start screen.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class MultiplayerGameRulesScreen : MonoBehaviour
{
    public MultiplayerSession session;

    public TextMesh infoText;

    public MultiplayerGameRulesScreen()
    {
    }

    public virtual void Start()
    {
        infoText.text = Trl.GetFormat(
            "tNetGameRules",
            GameConfig.GetConfigValue("MultiplayerNoTournamentPointsForRecentPlayerTimeMin"),
            GameConfig.GetConfigValue("MultiplayerFairnessRatingMaxVal"),
            GameConfig.GetConfigValue("MultiplayerFairnessRatingMinVal"),
            GameConfig.GetConfigValue("MultiplayerFairnessRatingLowLimit"),
            GameConfig.GetConfigValue("MultiplayerFairnessRatingRaiseLowLimitTimeMin")
        );
        // Without DontRequireReceiver, Unity logs an error if nothing on the text object handles
        // TextChanged.
        infoText.gameObject.SendMessage("TextChanged");
    }

    public virtual void OnBack()
    {
        session.OnBackToStartScreen();
    }

    public virtual void Main()
    {
    }
}
