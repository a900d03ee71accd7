using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Breaks its TextMesh's text into lines no wider than wantedWidth (in its parent's units) at the
/// spaces, when the text changes ("TextChanged", "PrepareText") or on "BreakNow" and "Calculate".
/// A character is taken as half its characterSize wide.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(TextMesh))]
public class MUI_setup_LineBreak : MonoBehaviour
{
	public float wantedWidth = 10;

	public virtual void TextChanged()
	{
		BreakNow();
	}

	public virtual void Calculate()
	{
		BreakNow();
	}

	public virtual void PrepareText(string s)
	{
		GetComponent<TextMesh>().text = s;
		BreakNow();
	}

	public virtual void BreakNow()
	{
		TextMesh tm = GetComponent<TextMesh>();
		int max = Mathf.Max(1, (int)(wantedWidth / (tm.characterSize * 0.5f * transform.localScale.x)));
		List<string> lines = new List<string>();
		foreach (string paragraph in tm.text.Split('\n'))
		{
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length > max)
				{
					lines.Add(line);
					line = word;
				}
				else line = line.Length > 0 ? line + " " + word : word;
			}
			lines.Add(line);
		}
		tm.text = string.Join("\n", lines.ToArray());
	}
}
