using UnityEngine;

/// <summary>
/// The base's warehouse beside the selected ship's hold, a line a cargo type. ToWarehouse(cargo)
/// and ToShip(cargo) open the CargoHelper for as much as the receiving hold has room for; its OK
/// moves that amount (CargoHelperEnd), which the tutorial's task waits for.
/// </summary>
[System.Serializable]
public class Window_Warehouse : MonoBehaviour
{
	public TextMesh namesText;
	public TextMesh shipText;
	public TextMesh warehouseText;
	public CargoHelper helper;

	private CargoHold from;
	private CargoHold to;
	private eCargo cargo;

	public virtual void OnEnable()
	{
		UpdateTexts();
	}

	private CargoHold ShipHold()
	{
		return ShipControl.GetShip().manifest.hold;
	}

	private CargoHold WarehouseHold()
	{
		return Player.GetWarehouseManifestInThisBase().hold;
	}

	public virtual void UpdateTexts()
	{
		namesText.text = shipText.text = warehouseText.text = string.Empty;
		for (eCargo c = eCargo.wood; c < eCargo.num; c++)
		{
			namesText.text += Cargo.GetName(c) + "\n";
			shipText.text += ShipHold().GetCount(c) + "\n";
			warehouseText.text += WarehouseHold().GetCount(c) + "\n";
		}
		shipText.text += ShipHold().GetTotalWeight() + "/" + ShipHold().GetSize();
		warehouseText.text += WarehouseHold().GetTotalWeight() + "/" + WarehouseHold().GetSize();
	}

	public virtual void ToWarehouse(int c)
	{
		Move(ShipHold(), WarehouseHold(), (eCargo)c);
	}

	public virtual void ToShip(int c)
	{
		Move(WarehouseHold(), ShipHold(), (eCargo)c);
	}

	private void Move(CargoHold f, CargoHold t, eCargo c)
	{
		from = f;
		to = t;
		cargo = c;
		helper.StartHelper(Mathf.Min(t.GetFreeSpaceFor(c), f.GetCount(c)) - 1, Cargo.GetWeight(c, 1), Cargo.GetName(c), Cargo.GetIcon(c), gameObject);
	}

	public virtual void CargoHelperEnd(int amount)
	{
		from.Add(cargo, -amount);
		to.Add(cargo, amount);
		TaskManager.MoveCargo();
		Player.RaiseChangesCounter();
		UpdateTexts();
	}
}
