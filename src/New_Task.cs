using UnityEngine;

[System.Serializable]
public class New_Task : MonoBehaviour
{
    [System.NonSerialized]
    public static int shownTask = -1;
    
    public virtual void OnEnable()
    {
        // The marker stays hidden while the task window is open; Update repeats this every frame.
        renderer.enabled = !TaskManager.windowOpened;
    }
    
    public virtual void Update()
    {
        renderer.enabled = !TaskManager.windowOpened;
    }
}
