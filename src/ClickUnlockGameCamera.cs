/*
 * Holds the game-input unlock and the scroll block while a press that began on this object lasts,
 * and releases both once no touch, left mouse button or MUI_Input.drag remains, or when the object
 * is disabled.
 */
using UnityEngine;

[System.Serializable]
public class ClickUnlockGameCamera : MonoBehaviour 
{
	public virtual void Down()	
	{
		// The down flag keeps Down and ReleaseDown paired, so repeated calls send each change only
		// once.
		if (!down)
		{
			down = true;
			LockGameInput.SetUnlockedByClick(true);

			if (disableScroll)
				disableScroll.DisableScroll(true);
		}
	}
	
	public virtual void ReleaseDown() 
	{
		if (down)
		{
			down = false;
			LockGameInput.SetUnlockedByClick(false);
			
			if (disableScroll)
				disableScroll.DisableScroll(false);
		}
	}

	public virtual void OnDisable() 
	{
		ReleaseDown();
	}
	
	public virtual void Update() 
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0) || MUI_Input.drag)
			return;
		
		ReleaseDown();
	}
	
	bool down = false;
	public MUI_Scroll disableScroll;
}
