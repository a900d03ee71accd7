using UnityEngine;

/// <summary>
/// The amount picker of the boarding screen. StartHelper opens it for up to max + 1 units of a
/// cargo (or crew, or guns), each of that weight; it starts at all of them, the Less and More
/// buttons change the amount, OK sends CargoHelperEnd(amount) to the caller and Cancel closes it.
/// With nothing to move it stays closed.
/// </summary>
[System.Serializable]
public class CargoHelper : MonoBehaviour
{
	public TextMesh text;
	public Renderer icon;

	private int max, amount, weight;
	private string cargoName;
	private GameObject target;

	public virtual void StartHelper(int maxIndex, int unitWeight, string name, Material mat, GameObject caller)
	{
		max = maxIndex + 1;
		amount = max;
		weight = unitWeight;
		cargoName = name;
		target = caller;
		icon.material = mat;
		gameObject.SetActive(max > 0);
		UpdateText();
	}

	public virtual void Less()
	{
		amount = Mathf.Max(1, amount - 1);
		UpdateText();
	}

	public virtual void More()
	{
		amount = Mathf.Min(max, amount + 1);
		UpdateText();
	}

	public virtual void OK()
	{
		gameObject.SetActive(false);
		target.SendMessage("CargoHelperEnd", amount);
	}

	public virtual void Cancel()
	{
		gameObject.SetActive(false);
	}

	private void UpdateText()
	{
		text.text = cargoName + ": " + amount + (weight > 0 ? " (" + amount * weight + ")" : string.Empty);
	}
}
