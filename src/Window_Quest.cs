/*
 * Runs a quest dialog that shows text with an optional character icon and name, then passes the
 * player's answer to a callback. The text may hold several speakers: each line starting with '#'
 * opens a new entry, its tag picks the icon and name, and the following lines form that entry's
 * text. ShowText parses the text and shows either the first entry or the plain text, and Next
 * steps through the entries. UpdateButtons hides the answer buttons while the next-line button is
 * active.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Window_Quest : MonoBehaviour
{
	public TextMesh dialogText;
	public TextMesh dialogTextFullWidth;
	public TextMesh characterName;

	public GameObject icon;
	public GameObject buttonYes;
	public GameObject buttonNo;
	public GameObject buttonClose;
	public GameObject buttonCloseSingle;
	public GameObject buttonResign;
	public GameObject buttonNextLine;
	public GameObject[] customChoiceButtons;

	protected bool showYesNo;
	protected bool showResign;
	protected string[] customChoiceTexts;
	protected Boo.Lang.ICallable resultCallback;
	
	protected List<string> multiCharacterTags;
	protected List<string> multiCharacterTexts;
	protected int currMultiCharacterIndex;
	protected bool showNextTextMultiCharacter;
	
	/// <summary>
	/// Both lists end up null when no line starts with '#'; otherwise they hold one tag and one
	/// text per tag line, matched by index. Example: lines "#a", "Hi", "", "Bye", "#b", "Ok" give
	/// tags a and b with texts "Hi\n\nBye" and "Ok".
	/// </summary>
	public void ReadMulticharacter(string text)
	{
		multiCharacterTags = null;
		multiCharacterTexts = null;
		currMultiCharacterIndex = -1;
		
		string[] splitText = text.Replace("\r\n", "\n").Split('\n');
		foreach (string line in splitText)
		{
			//is not a tag line - bear in mind tag line may be empty (no tag)
			if (line.Length == 0 || line[0] != '#')
			{
				//not the first char of the text - add new line
				if (multiCharacterTexts != null)
				{
					// Line breaks are added only after existing content, so blank lines at the
					// start of an entry are dropped.
					if (multiCharacterTexts[multiCharacterTexts.Count-1].Length > 0)
						multiCharacterTexts[multiCharacterTexts.Count-1] += "\n";
					multiCharacterTexts[multiCharacterTexts.Count-1] += line;
				}
				// Lines before the first tag line are discarded, because the lists are still null
				// then.
				continue;
			}
			
			//create lists if needed
			if (multiCharacterTags == null)
			{
				multiCharacterTags = new List<string>();
				multiCharacterTexts = new List<string>();
			}
				
			// The tag is the rest of the line, trimmed, so a lone '#' yields an empty tag.
			multiCharacterTags.Add(line.Substring(1).Trim());
			multiCharacterTexts.Add("");
		}
	}
	
	public void ShowText(string _text, string _name, Material mat, bool yesno, bool resign, Boo.Lang.ICallable callback)
	{
		ShowText(_text, null, _name, mat, yesno, resign, callback);
	}
	
	public void ShowText(string _text, string[] _customChoiceTexts, string _name, Material mat, bool yesno, bool resign, Boo.Lang.ICallable callback)
	{
		// The ingame UI hidden here is shown again by every answer handler, with the same
		// TreasureIsland.instance check.
		if (!TreasureIsland.instance) IngameUI.Hide();
		
		//activate this parent, because the child text windows must wait to Update() to prepareText()
		gameObject.SetActive(true);
		
		showYesNo = yesno;
		showResign = resign;
		// These values stay until the next ShowText call, and UpdateButtons reads them on every
		// refresh.
		customChoiceTexts = _customChoiceTexts;
		resultCallback = callback;
		
		ReadMulticharacter(_text);
		
		//the first text
		if (multiCharacterTags != null)
		{
			// Index 0 starts the conversation; -1 marks plain text, so Next never tries to advance
			// entries.
			currMultiCharacterIndex = 0;
			ShowCurrMulticharacter();
		}
		else
		{
			currMultiCharacterIndex = -1;
			showNextTextMultiCharacter = false;
			
			if (characterName.gameObject.activeSelf)
			{
				characterName.text = _name;
				characterName.gameObject.SendMessage("BreakNow");
			}
			
			if (mat) //multicharacter - material becomes null and icon is null too (timal orbital shuttle)
			{
				icon.renderer.material = mat;
				icon.SetActive(true);
			}
			else icon.SetActive(false);
			
			if (icon.activeSelf) //has a small icon at left - show less width text
			{
				dialogTextFullWidth.gameObject.SetActive(false);
				dialogText.gameObject.SetActive(true);
				dialogText.gameObject.SendMessage("PrepareText", _text);
			}
			else
			{
				dialogText.gameObject.SetActive(false);
				dialogTextFullWidth.gameObject.SetActive(true);
				dialogTextFullWidth.gameObject.SendMessage("PrepareText", _text);
			}
			
			UpdateButtons();
		}
	}
	
	public void ShowCurrMulticharacter()
	{
		// Tag "null" means no icon; any other tag loads Quests/icon_<tag> from Resources, and a
		// missing resource also hides the icon.
		Material character = null; //for null tag should remain null
		if (multiCharacterTags[currMultiCharacterIndex] != "null")
			character = (Material)Resources.Load("Quests/icon_"+multiCharacterTags[currMultiCharacterIndex]);
		
		if (character) //multicharacter - material becomes null and icon is null too (timal orbital shuttle)
		{
			icon.renderer.material = character;
			icon.SetActive(true);
		}
		else icon.SetActive(false);
		
		if (icon.activeSelf) //has a small icon at left - show less width text
		{
			dialogTextFullWidth.gameObject.SetActive(false);
			dialogText.gameObject.SetActive(true);
			dialogText.gameObject.SendMessage("PrepareText", multiCharacterTexts[currMultiCharacterIndex]);
		}
		else
		{
			dialogText.gameObject.SetActive(false);
			dialogTextFullWidth.gameObject.SetActive(true);
			dialogTextFullWidth.gameObject.SendMessage("PrepareText", multiCharacterTexts[currMultiCharacterIndex]);
		}
		
		if (characterName.gameObject.activeSelf)
		{
			// The name comes from the translation key tQuestCharName_<tag>; if that key is
			// missing, the name is cleared.
			if (multiCharacterTags[currMultiCharacterIndex] != "null" && Trl.Has("tQuestCharName_"+multiCharacterTags[currMultiCharacterIndex]))
				characterName.text = Trl.Get("tQuestCharName_"+multiCharacterTags[currMultiCharacterIndex]);
			else characterName.text = "";
			characterName.gameObject.SendMessage("BreakNow");
		}
		
		// The next-line button appears only while a later entry exists, and the flag tells the
		// next Next call to advance.
		if (!buttonNextLine.activeSelf && currMultiCharacterIndex+1 < multiCharacterTexts.Count)
		{
			buttonNextLine.SetActive(true);
			showNextTextMultiCharacter = true;
		}
		else showNextTextMultiCharacter = false;
		
		UpdateButtons();
	}
	
	/// <summary>
	/// OnYes and OnClose pass true, OnNo and OnResign pass false, and OnCustomChoice passes the
	/// button index.
	/// </summary>
	public void OnYes()
	{
		gameObject.SetActive(false);
		if (!TreasureIsland.instance) IngameUI.Show();
		if (resultCallback != null) resultCallback.Call(new object[] { true });
	}
	
	public void OnNo()
	{
		gameObject.SetActive(false);
		if (!TreasureIsland.instance) IngameUI.Show();
		if (resultCallback != null) resultCallback.Call(new object[] { false });
	}
	
	public void OnClose()
	{
		gameObject.SetActive(false);
		if (!TreasureIsland.instance) IngameUI.Show();
		if (resultCallback != null) resultCallback.Call(new object[] { true });
	}
	
	public void OnResign()
	{
		gameObject.SetActive(false);
		if (!TreasureIsland.instance) IngameUI.Show();
		if (resultCallback != null) resultCallback.Call(new object[] { false });
	}
	
	public void OnCustomChoice(int idx)
	{
		gameObject.SetActive(false);
		if (!TreasureIsland.instance) IngameUI.Show();
		if (resultCallback != null) resultCallback.Call(new object[] { idx });
	}
	
	public void Next()
	{
		// The visible text object gets Next first; DontRequireReceiver avoids an error when it has
		// no such handler.
		if (dialogTextFullWidth.gameObject.activeSelf) dialogTextFullWidth.gameObject.SendMessage("Next", SendMessageOptions.DontRequireReceiver);
		else dialogText.gameObject.SendMessage("Next", SendMessageOptions.DontRequireReceiver);
		
		//conversation is waiting, show next line
		if (showNextTextMultiCharacter && currMultiCharacterIndex+1 < multiCharacterTexts.Count)
		{
			currMultiCharacterIndex++;
			ShowCurrMulticharacter();
		}
		//show current text, but next is possible
		else if (!buttonNextLine.activeSelf && currMultiCharacterIndex >= 0 && currMultiCharacterIndex+1 < multiCharacterTexts.Count)
		{
			// The next-line button is brought back here if it was hidden while later entries
			// remain.
			buttonNextLine.SetActive(true);
			showNextTextMultiCharacter = true;
		}
		
		UpdateButtons();
	}
	
	/// <summary>
	/// Works in three exclusive modes: an active next-line button hides every answer button; custom
	/// choices replace the standard buttons; otherwise showYesNo and showResign pick the standard
	/// set.
	/// </summary>
	public void UpdateButtons()
	{
		if (buttonNextLine.activeSelf)
		{
			buttonYes.SetActive(false);
			buttonNo.SetActive(false);
			buttonClose.SetActive(false);
			buttonCloseSingle.SetActive(false);
			buttonResign.SetActive(false);
			
			//Old custom buttons deactivation
			for (int i = 0; i<customChoiceButtons.Length; i++)
				customChoiceButtons[i].SetActive(false);
		}
		else if (customChoiceTexts != null && customChoiceTexts.Length > 0)
		{
			buttonYes.SetActive(false);
			buttonNo.SetActive(false);
			buttonClose.SetActive(false);
			buttonCloseSingle.SetActive(false);
			buttonResign.SetActive(false);
			
			int i;
			for (i = 0; i<customChoiceTexts.Length; i++)
			{
				// Choices beyond the number of custom buttons are not shown; e.g. 5 texts with 3
				// buttons show only the first 3.
				if (i >= customChoiceButtons.Length)
					break;
				customChoiceButtons[i].SetActive(true);
				TextMesh txt = customChoiceButtons[i].GetComponentInChildren<TextMesh>();
				txt.text = customChoiceTexts[i];
				txt.gameObject.SendMessage("TextChanged");
			}
			
			//deactivate rest of the buttons
			for (; i<customChoiceButtons.Length; i++)
				customChoiceButtons[i].SetActive(false);
		}
		else
		{
			// Yes/no shows Yes and No, plus Resign if resign is set; resign alone shows Close and
			// Resign; neither shows only the single Close button.
			buttonYes.SetActive(showYesNo);
			buttonNo.SetActive(showYesNo);
			buttonClose.SetActive(!showYesNo && showResign);
			buttonCloseSingle.SetActive(!showYesNo && !showResign);
			buttonResign.SetActive(showResign);
			
			//Old custom buttons deactivation
			for (int i = 0; i<customChoiceButtons.Length; i++)
				customChoiceButtons[i].SetActive(false);
		}
	}
}
