/*
 * Logs the ship mission start, then polls every second while the in-game UI is visible, ending in
 * defeat with no manifests in this area, or victory once ShipsManager.IsEnemyShip reports false
 * for the player party.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Mission_ship : MonoBehaviour
{
	public virtual void Awake() {}

	public virtual void Start()
	{
		//Analytics
		GameAnalytics.LogMissionStarted("ship");

		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle()
	{
		for(;;)
		{
			yield return new WaitForSeconds(1f);

			if(IngameUI.IsVisible())
			{
				// Defeat is tested first, so it wins when both conditions hold; each outcome's
				// yield break stops polling, so results fire once.
				if (Player.GetNumberOfManifestsInThisArea() < 1)
				{
					Mission_UI.Defeat();

					//Analytics
					GameAnalytics.LogMissionDefeat("ship");

					yield break;
				}
				//Nave sconfitta
				if (!ShipsManager.IsEnemyShip(eParty.player))
				{
					Mission_UI.Victory();

					//Analytics
					GameAnalytics.LogMissionVictory("ship");

					yield break;
				}
			}
		}
	}

	public virtual void Main() {}

}
