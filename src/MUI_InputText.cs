using UnityEngine;

/// <summary>
/// A text field shown in its TextMesh. A click lets it take the typed keys (unless it belongs to a
/// screen keyboard that types for it): characters go in at the caret, backspace takes one out,
/// Enter sends "CloseKeyboard" up.
/// </summary>
[System.Serializable]
public class MUI_InputText : MonoBehaviour
{
	public TextMesh textMesh;
	public int maxLength = 40;

	protected string m_Text = "";
	protected int caret;
	protected bool keyboardInputActive;
	protected bool allowInputInScreenKeyboard;

	public string text
	{
		get { return m_Text; }
		set { SetText(value, value.Length); }
	}

	public virtual void SetText(string s, int caretPos)
	{
		m_Text = s.Length > maxLength ? s.Substring(0, maxLength) : s;
		caret = Mathf.Clamp(caretPos, 0, m_Text.Length);
		if (textMesh) textMesh.text = m_Text;
	}

	public virtual void SetAllowInputInScreenKeyboard()
	{
		allowInputInScreenKeyboard = true;
	}

	public virtual void SetKeyboardInputActive(bool on)
	{
		keyboardInputActive = on;
	}

	public virtual void Click()
	{
		if (allowInputInScreenKeyboard || !GetComponentInParent<MUI_ScreenKeyboard>())
			SetKeyboardInputActive(true);
	}

	public virtual void OnDisable()
	{
		keyboardInputActive = false;
	}

	public virtual void Update()
	{
		if (!keyboardInputActive) return;
		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (caret > 0) SetText(m_Text.Remove(caret - 1, 1), caret - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				SendMessageUpwards("CloseKeyboard", SendMessageOptions.DontRequireReceiver);
				return;
			}
			else if (m_Text.Length < maxLength)
				SetText(m_Text.Insert(caret, c.ToString()), caret + 1);
		}
	}
}
