using UnityEngine;

/// <summary>
/// The shipyard's upgrades screen for the selected ship: its Ship_UI_UpgradeButton buttons open the
/// description of an upgrade, where it is bought for gold.
/// </summary>
[System.Serializable]
public class Ship_UI_Upgrades : MonoBehaviour
{
	public TextMesh title;
	public GameObject buttons;
	public GameObject descriptionWindow;
	public TextMesh descriptionTitle;
	public TextMesh descriptionText;
	public GameObject upgradeButton;
	public Renderer icon;

	private Manifest m;
	private int uid;
	private int uprice;

	public virtual void OnEnable()
	{
		m = ShipControl.GetShip().manifest;
		title.text = ShipData.GetTypeName(m.typeID) + "  " + m.myName + "\n" + Trl.Get("tGold") + ": " + Player.GetGold();
		descriptionWindow.SetActive(false);
		buttons.SetActive(true);
	}

	/// <summary>
	/// At most one reason is added: a missing previous upgrade before a lack of gold.
	/// </summary>
	public virtual void OpenDescripion(int i, int prev, int price, Material mat)
	{
		uid = i;
		uprice = price;
		icon.material = mat;
		descriptionWindow.SetActive(true);
		descriptionTitle.text = Trl.Get("tUpgrade" + i);
		descriptionText.text = Trl.Get("tPrice") + ": " + price + "\n\n";
		if (!m.upgrade.Has(i))
		{
			if (!m.upgrade.Has(prev))
				descriptionText.text += Trl.Get("tNeedSkill") + " " + Trl.Get("tUpgrade" + prev);
			else if (Player.GetGold() < price)
				descriptionText.text += Trl.Get("tRenameShipGoldMissing");
		}
		descriptionText.gameObject.SendMessage("BreakNow", SendMessageOptions.DontRequireReceiver);
		upgradeButton.SetActive(!m.upgrade.Has(i) && m.upgrade.Has(prev) && Player.GetGold() >= price);
		buttons.SetActive(false);
	}

	/// <summary>
	/// Pays the price shown and fits the upgrade; the buttons come back showing it owned.
	/// </summary>
	public virtual void UpgradeNow()
	{
		if (m.upgrade.Has(uid) || Player.GetGold() < uprice)
			return;
		Player.AddGold(-uprice);
		m.upgrade.Add(uid);
		Player.RaiseChangesCounter();
		OnEnable();
	}
}
