/*
 * Runs a siege battle. After a short delay it checks once a second, and when the UI is visible and
 * the player has no enemy ships left, it records a siege victory, shows it and enables the map.
 */
using UnityEngine;
using System.Collections;
 
[System.Serializable]
public class Mission_Siege : MonoBehaviour
{
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		Party.ResetFriends();
		StartCoroutine_Auto(Idle());
	}

	public virtual IEnumerator Idle()
	{
		yield return new WaitForSeconds(0.4f);
		while (true)
		{
			yield return new WaitForSeconds(1);
			if (IngameUI.IsVisible())
			{
				if (!ShipsManager.IsEnemyShip(eParty.player))
				{
					Message.Hide();
					Player.VictorySiege();
					Mission_UI.Victory();
					Mission_UI.EnableMap();
					yield break;
				}
			}
		}
	}

	public virtual void  Main (){}
}
