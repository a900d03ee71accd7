/*
 * Turns the ordered guide IDs from Trl into a collapsible GuideTextItem tree and lays its visible
 * items out as TextMesh rows in a scrolling window. Start measures the initial layout once, loads
 * the tree, opens the top two levels and calls FillTextItems. Each FillTextItems call destroys all
 * earlier clones, walks the tree depth-first cloning a line plus buttons or a bullet per visible
 * item, then resizes the background and scroller. Click handlers find an item by its row index,
 * toggle a flag and rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Window_BeginnersGuide : MonoBehaviour
{
	public GameObject bkg;
	
	public MUI_Scroll scroller;
	public TextMesh textPrefab;
	public TextMesh textPrefabLast;
	
	public UnityEngine.GameObject showButtonPrefab;
	public UnityEngine.GameObject hideButtonPrefab;
	public UnityEngine.GameObject bulletOnTextPrefab;
	public UnityEngine.GameObject bulletOffTextPrefab;
	
	private GuideTextItem rootItem;
	
	/// <summary>
	/// -1 means the initial layout has not been measured yet.
	/// </summary>
	private float initBkgTextSize = -1f;
	private float initTextLineSize;
	private Vector3 initBkgPos;
	private Vector3 initBkgScale = new Vector3(-1,-1,-1);
	
	private float currFillDy;
	
	/// <summary>
	/// Items drawn by the last layout, in on-screen order; a row's index here is the parameter its
	/// line and buttons receive.
	/// </summary>
	private List<GuideTextItem> currItems = new System.Collections.Generic.List<GuideTextItem>();
	
	private List<UnityEngine.GameObject> createdObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();

	private UnityEngine.GameObject currFirstTextItem;
	private UnityEngine.GameObject currLastTextItem;
	
	/// <summary>
	/// Depth is the number of characters after the last underscore minus one: "x_12" gives 4-1-2 =
	/// 1, an ID with no underscore gives 0, and a trailing underscore gives -1.
	/// </summary>
	public virtual int GetDepthFromID(string tID)
	{
		int tmp = tID.LastIndexOf("_");
		return tmp>=0? tID.Length-tmp-1-1 : 0;
	}
	
	/// <summary>
	/// Each item's parent comes from the previous item: with depths 0,1,1,0 the first goes under
	/// root, the second under the first, the third beside the second, and the fourth climbs back to
	/// root.
	/// </summary>
	public virtual void LoadTextItems()
	{
		rootItem = new GuideTextItem();
		
		GuideTextItem tmp_parentItem = null;
		int tmp_prevDepth = 0;
		
		for (int i = 0; i < Trl.GetGuide_order().Count; i++)
		{
			GuideTextItem tmp = new GuideTextItem();
			
			tmp.tID = Trl.GetGuide_order()[i];
			tmp.tText = Trl.Get(tmp.tID);
			
			tmp.depth = this.GetDepthFromID(tmp.tID);
			
			tmp.childs = null;
			
			tmp.fullText = false;
			tmp.childsOpen = false;
			
			// The first item goes under root whatever its depth.
			if (tmp_parentItem == null)
				tmp.parent = rootItem;
			else if (tmp.depth == tmp_prevDepth)
				tmp.parent = tmp_parentItem.parent;
			else if (tmp.depth > tmp_prevDepth)
			{
				// A jump of more than one level is only logged; the item still goes under the
				// previous one.
				if ( tmp.depth != tmp_prevDepth+1 ) UnityEngine.Debug.LogError("Wrong child depth (1) - " + tmp.tID);
				tmp.parent = tmp_parentItem;
			}
			else
			{
				int dd = tmp_prevDepth - tmp.depth;
				tmp.parent = tmp_parentItem.parent;
				
				for ( ; dd > 0 && tmp.parent != null; dd--)
					tmp.parent = tmp.parent.parent;
				
				if ( tmp.parent == null ) UnityEngine.Debug.LogError("Wrong child depth (2) - "+tmp.tID);
			}
			
			// A null childs list marks a leaf.
			if (tmp.parent.childs == null) tmp.parent.childs = new System.Collections.Generic.List<GuideTextItem>();
			tmp.parent.childs.Add(tmp);
			
			tmp_parentItem = tmp;
			tmp_prevDepth = tmp.depth;
		}
	}
	
	public virtual string DebugLogItem(GuideTextItem item, int depth)
	{
		string tmp = string.Empty;
		
		for(int i = 0; i < depth; i++)
			tmp += " ";
		
		tmp += item.tID;
		
		if (item.childs != null)
		{
			for(int i = 0; i < item.childs.Count; i++)
				tmp += "\n" + DebugLogItem(item.childs[i], depth+1);
		}
		
		return tmp;
	}
	
	public virtual void Start()
	{
		if (this.initBkgTextSize < 0)
		{
			// Measured from the bottom of the first template line to the top of the last.
			this.initBkgTextSize = this.textPrefabLast.renderer.bounds.max.y - this.textPrefab.renderer.bounds.min.y;
			this.initTextLineSize = this.textPrefab.renderer.bounds.size.y;
			this.initBkgPos = this.bkg.transform.localPosition;
			this.initBkgScale = this.bkg.transform.localScale;
		}
		
		this.LoadTextItems();
		
		textPrefab.gameObject.SetActive(false);
		textPrefabLast.gameObject.SetActive(false);
		showButtonPrefab.gameObject.SetActive(false);
		hideButtonPrefab.gameObject.SetActive(false);
		bulletOnTextPrefab.gameObject.SetActive(false);
		bulletOffTextPrefab.gameObject.SetActive(false);
		
		// With no guide IDs Start stops here, before any layout.
		if (this.rootItem == null || this.rootItem.childs == null) return;
		
		this.rootItem.childsOpen = true;
		
		for (int i = 0; i < this.rootItem.childs.Count; i++)
			rootItem.childs[i].childsOpen = true;
		
		this.FillTextItems();
	}
	
	public virtual void FillTextItems()
	{
		this.currItems.Clear();
		
		for (int i = 0; i < this.createdObjects.Count; i++)
			Destroy(this.createdObjects[i]);
		
		this.createdObjects.Clear();
		
		this.currFillDy = 0;
		this.currFirstTextItem = null;
		this.currLastTextItem = null;
		
		this.FillTextItems(this.rootItem);
		
		if (this.currFirstTextItem && this.currLastTextItem)
		{
			// Initial scale plus the gap from the last template line down to the last row's
			// bottom, padded by three lines, floored at zero, and converted by the grandparent's y
			// scale.
			float bkgDH = this.initBkgScale.y + Mathf.Max((this.textPrefabLast.transform.localPosition.y - (this.currLastTextItem.transform.localPosition.y - this.currLastTextItem.renderer.bounds.size.y)) + initTextLineSize * 3,0) / this.bkg.transform.parent.parent.localScale.y;
			
			Vector3 newBkgScale = this.bkg.transform.localScale;
			newBkgScale.y = bkgDH;
			
			this.bkg.transform.localScale = newBkgScale;
			
			this.bkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);

			// Lowered by half the added scale: a scale of 1 growing to 3 lowers it by 1.
			float newBkgPosY = this.initBkgPos.y - (this.bkg.transform.localScale.y - this.initBkgScale.y) / 2;
			
			Vector3 newBkgPos = this.bkg.transform.localPosition;
			newBkgPos.y = newBkgPosY;
			
			this.bkg.transform.localPosition = newBkgPos;
		}
		else
		{
			this.bkg.transform.localScale = this.initBkgScale; 
			
			this.bkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
			
			this.bkg.transform.localPosition = this.initBkgPos;
		}
		
		Vector2 tmpSize = Vector2.zero;
		
		// Same gap without the padding, converted by the parent's y scale and doubled when passed.
		tmpSize.y = Mathf.Max((this.textPrefabLast.transform.localPosition.y - (this.currLastTextItem.transform.localPosition.y - this.currLastTextItem.renderer.bounds.size.y)),0) / this.bkg.transform.parent.transform.localScale.y;
		
		this.scroller.SetSize(tmpSize * 2);
		
		this.scroller.SetSizeMinY(0);
	}
	
	public virtual void FillTextItems(GuideTextItem item)
	{
		// A null or empty ID is the root container: it gets no row and its children are drawn
		// directly.
		if (item.tID == null || item.tID.Length == 0)
		{
			for (int i = 0; i < item.childs.Count; i++)
				this.FillTextItems(item.childs[i]);
		}
		else
		{		
			// Added first so that Count-1 is this row's index for MUI_SetParam.
			this.currItems.Add(item);
			
			// Indent is 1.5 bullet widths per level: depth 2 with a width of 0.2 gives 0.6.
			float dx = item.depth * this.bulletOnTextPrefab.renderer.bounds.size.x * 1.5f;
			
			// Placed in world space at the template position plus indent and running offset;
			// setting the parent afterwards keeps that position.
			TextMesh textLine = (TextMesh)((GameObject)Object.Instantiate(this.textPrefab.gameObject, this.textPrefab.gameObject.transform.position + new Vector3(dx,this.currFillDy,0), this.textPrefab.gameObject.transform.rotation)).GetComponent(typeof(TextMesh));
			
			this.createdObjects.Add(textLine.gameObject);
			
			if (!this.currFirstTextItem) this.currFirstTextItem = textLine.gameObject;
			this.currLastTextItem = textLine.gameObject;
			
			textLine.gameObject.SetActive(true);
			textLine.transform.parent = this.textPrefab.transform.parent;
			
			// The line-break width below shrinks by the indent in scroller units, so deeper rows
			// wrap narrower.
			textLine.transform.localScale = this.textPrefab.transform.localScale;
			
			((MUI_setup_LineBreak)textLine.GetComponent(typeof(MUI_setup_LineBreak))).wantedWidth = ((MUI_setup_LineBreak)textLine.GetComponent(typeof(MUI_setup_LineBreak))).wantedWidth - dx / this.scroller.gameObject.transform.localScale.x;
			
			textLine.gameObject.SendMessage("MUI_SetParam", this.currItems.Count-1);
			
			textLine.text = item.tText;
			textLine.gameObject.SendMessage("BreakNow");
			
			item.currCutText = false;
			
			float roundSizeX = this.scroller.gameObject.transform.localScale.x * textLine.gameObject.transform.localScale.x;
			float roundSizeY = this.scroller.gameObject.transform.localScale.y * textLine.gameObject.transform.localScale.y;
			
			BoxCollider cBC = (BoxCollider) textLine.gameObject.GetComponent(typeof(BoxCollider));
			
			float newCSX = cBC.size.x - dx / roundSizeX;
			
			Vector3 newCS = cBC.size;
			newCS.x = newCSX;
			
			cBC.size = newCS;
			
			// Collapsed leaves keep only their first wrapped line plus "..." and a template-height
			// collider; currCutText selects the off bullet.
			if (item.childs == null && !item.fullText)
			{
				int idxClear = textLine.text.IndexOf('\n');
				if (idxClear >= 0)
				{
					textLine.text = textLine.text.Substring(0,idxClear) + "...";
					item.currCutText = true;
				}
			}
			else
			{
				// The collider spans the full text height and its centre drops by half the growth
				// to keep its top in place: height 1 growing to 3 moves it down by 1.
				float newCSY = textLine.renderer.bounds.size.y / roundSizeY;
				float newCCY = cBC.center.y - (newCSY - cBC.size.y) / 2;

				Vector3 newCC = cBC.center;
				newCC.y = newCCY;
				
				cBC.center = newCC;
				
				Vector3 newCSize = cBC.size;
				newCSize.y = newCSY;
				
				cBC.size = newCSize;
			}
			
			// Both buttons are created; childsOpen leaves only one of them active.
			if (item.childs != null)
			{
				GameObject showButton = (GameObject)Object.Instantiate(this.showButtonPrefab, this.showButtonPrefab.transform.position + new Vector3(dx,this.currFillDy,0), this.showButtonPrefab.transform.rotation);
				this.createdObjects.Add(showButton);
				showButton.SetActive(true);
				showButton.transform.parent = this.showButtonPrefab.transform.parent;
				showButton.transform.localScale = this.showButtonPrefab.transform.localScale;
				showButton.gameObject.SendMessage("MUI_SetParam", this.currItems.Count-1);
				
				showButton.SetActive(!item.childsOpen);
				
				GameObject hideButton = (GameObject)Object.Instantiate(this.hideButtonPrefab, this.hideButtonPrefab.transform.position + new Vector3(dx,this.currFillDy,0), this.hideButtonPrefab.transform.rotation);
				this.createdObjects.Add(hideButton);
				hideButton.SetActive(true);
				hideButton.transform.parent = this.hideButtonPrefab.transform.parent;
				hideButton.transform.localScale = this.hideButtonPrefab.transform.localScale;
				hideButton.gameObject.SendMessage("MUI_SetParam", this.currItems.Count-1);
				
				hideButton.SetActive(item.childsOpen);
			}
			else
			{
				GameObject bulletText = item.currCutText? this.bulletOffTextPrefab : this.bulletOnTextPrefab;
				
				GameObject currBulletText = (GameObject)Object.Instantiate(bulletText, bulletText.transform.position + new Vector3(dx,this.currFillDy,0), bulletText.transform.rotation);
				this.createdObjects.Add(currBulletText);
				currBulletText.SetActive(true);
				currBulletText.transform.parent = bulletText.transform.parent;
				currBulletText.transform.localScale = bulletText.transform.localScale;
				currBulletText.gameObject.SendMessage("MUI_SetParam", this.currItems.Count-1);
			}
			
			// Measured after any cut, so a collapsed leaf advances by one line.
			this.currFillDy -= textLine.renderer.bounds.size.y;
			
			// Open children are drawn depth-first right after their parent, matching the currItems
			// order.
			if (item.childsOpen && item.childs != null)
			{
				for (int i = 0; i < item.childs.Count; i++)
					this.FillTextItems(item.childs[i]);
			}
		}
	}
	
	/// <summary>
	/// Invalid indices are ignored; rebuilding also renumbers currItems.
	/// </summary>
	public virtual void OnClickSwitchShowChilds(int idx)
	{
		if (idx >= 0 && idx < this.currItems.Count)
		{
			this.currItems[idx].childsOpen = !this.currItems[idx].childsOpen;
			
			this.FillTextItems();
		}
	}
	
	public virtual void OnClickSwitchShowFullText(int idx)
	{
		if (idx >= 0 && idx < this.currItems.Count)
		{
			// Items with children toggle expansion; leaves toggle between cut and full text.
			if (this.currItems[idx].childs != null) this.currItems[idx].childsOpen = !this.currItems[idx].childsOpen;
			else this.currItems[idx].fullText = !this.currItems[idx].fullText;
			
			this.FillTextItems();
		}
	}
}
