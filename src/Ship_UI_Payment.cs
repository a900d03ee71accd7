using UnityEngine;

/// <summary>
/// The crews' wages in port: a week's wages (Player.GetCrewPayment) fall due every seven days.
/// While any are owed a payment is required, and the fleet is not shown the way out to sea.
/// </summary>
[System.Serializable]
public class Ship_UI_Payment : MonoBehaviour
{
	public TextMesh infoText;
	public GameObject buttonPay;

	public virtual void OnEnable()
	{
		infoText.text = Trl.Get("tCrewPaymentPerWeek") + " " + Player.GetCrewPayment() + "\n" + Trl.Get("tCrewPaymentDue") + " " + Player.GetCrewPaymentDue();
		buttonPay.SendMessage("SetEnabled", IsPaymentRequired() && Player.GetGold() >= Player.GetCrewPaymentDue());
	}

	public virtual bool IsPaymentRequired()
	{
		return Player.GetCrewPaymentDue() > 0;
	}

	public virtual void OnPay()
	{
		if (Player.GetGold() < Player.GetCrewPaymentDue())
			return;
		Player.PayCrew();
		OnEnable();
	}
}
