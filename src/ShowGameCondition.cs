using UnityEngine;

/// <summary>
/// Shows its object only while a game condition holds: the target's method "GameCondition_" +
/// condition gets a GameConditionResult and sets it true. Checked when the object is enabled and
/// when code calls UpdateShow after a change.
/// </summary>
[System.Serializable]
public class ShowGameCondition : MonoBehaviour
{
	public GameObject target;
	public string condition = "";

	public virtual void OnEnable()
	{
		UpdateShow(true);
	}

	/// <summary>
	/// fromOnEnable: the object is already showing, so only a failed condition changes it.
	/// </summary>
	public virtual void UpdateShow(bool fromOnEnable)
	{
		GameConditionResult r = new GameConditionResult();
		if (target) target.SendMessage("GameCondition_" + condition, r, SendMessageOptions.DontRequireReceiver);
		if (!r.result) gameObject.SetActive(false);
		else if (!fromOnEnable) gameObject.SetActive(true);
	}
}
