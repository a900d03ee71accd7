using UnityEngine;

[System.Serializable]
public class New_Task : MonoBehaviour
{
    [System.NonSerialized]
    public static int shownTask = -1;
    
    public virtual void OnEnable()
    {
        // The marker shows until the task window has been opened; Update repeats this every frame.
        renderer.enabled = !TaskManager.windowOpened;
    }
    
    public virtual void Update()
    {
        renderer.enabled = !TaskManager.windowOpened;
    }
}
