/// <summary>
/// Guide tree node: ID, text, depth, parent and child links, and display flags.
/// </summary>
[System.Serializable]
public class GuideTextItem
{
	public GuideTextItem parent = null;

	public string tID;
	public string tText;

	public int depth;

	public System.Collections.Generic.List<GuideTextItem> childs = null;

	public bool fullText;
	
	public bool childsOpen;

	public bool currCutText;
}
