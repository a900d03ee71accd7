using UnityEngine;

/// <summary>
/// Sends the selected ship of the fleet in port on an independent mission (eIndependentMissionType):
/// she leaves the port and earns each week (Player.GetIndependentMissionEarningsWeekly) until the
/// map calls her back. The text tells what each mission earns her; the last ship in port stays.
/// </summary>
[System.Serializable]
public class Window_IndependentMission : MonoBehaviour
{
	public TextMesh infoText;

	public virtual void OnEnable()
	{
		Manifest m = ShipControl.GetShip().manifest;
		infoText.text = ShipData.GetTypeName(m.typeID) + "  " + m.myName;
		for (eIndependentMissionType t = eIndependentMissionType.safeTrade; t <= eIndependentMissionType.piracy; t++)
			infoText.text += "\n" + Trl.GetFormat("tIndependentMission_" + t, Player.GetIndependentMissionEarningsWeekly(m, t, false).ToString(), Player.GetIndependentMissionEarningsWeekly(m, t, true).ToString());
	}

	public virtual void OnSendShip(int type)
	{
		Ship ship = ShipControl.GetShip();
		if (Player.GetNumberOfShipsInArea(Player.area) < 2)
		{
			infoText.text += "\n" + Trl.Get("tIndependentMissionLastShip");
			return;
		}
		Player.independentMissionShips.Add(new IndependentMissionShip { shipUID = ship.manifest.uid, missionType = (eIndependentMissionType)type,
			startDay = Player.day, lastEarningsDay = Player.day, nextEarningsDay = Player.day + 7, returnToArea = Player.area });
		ship.manifest.area = Player.areaShipOnIndependentMission;
		Destroy(ship.gameObject);
		Player.RaiseChangesCounter();
		gameObject.SetActive(false);
	}
}
