using System;
using UnityEngine;

/// <summary>
/// The rules of clans, from the setup screen: who may found one, the tag's and the name's
/// lengths, the tag's characters and how many members a clan takes.
/// </summary>
[Serializable]
public class MultiplayerClanRulesScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public TextMesh infoText;

	public virtual void OnEnable()
	{
		infoText.text = Trl.GetFormat("tNetClanRules", MultiplayerConfig.freeCreateClanExpLevel.ToString(), MultiplayerConfig.clanTagLengthMin.ToString(), MultiplayerConfig.clanTagLengthMax.ToString(),
			MultiplayerConfig.clanNameLengthMin.ToString(), MultiplayerConfig.clanNameLengthMax.ToString(), MultiplayerConfig.GetMaxClanMembersCount().ToString());
		infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnBack()
	{
		session.OnShowSetupClanScreen();
	}
}
