using UnityEngine;

/// <summary>
/// A check box: a click switches it and sends its function, with the new state, to its target.
/// The check mark shows while it is checked.
/// </summary>
[System.Serializable]
public class CloudSave_Checkbox : MUI_Button
{
	public GameObject checkMark;

	[SerializeField] protected bool m_Checked;

	public bool isChecked
	{
		get { return m_Checked; }
		set
		{
			m_Checked = value;
			if (checkMark) checkMark.SetActive(value);
		}
	}

	public virtual void Awake()
	{
		isChecked = m_Checked;
	}

	public override void Click()
	{
		if (disabled) return;
		isChecked = !isChecked;
		if (function.Length > 0) Send(isChecked);
	}
}
