/// <summary>
/// Serializable record linking a rig element to a uid, path, priority and auto-paint flag.
/// </summary>
[System.Serializable]
public class SailElementInfo
{
    public RigElement rig;
    public int        uid;
    public bool       canAutoPaint;
    public string     path;
    public int        prior;
}
