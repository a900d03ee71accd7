/*
 * On Awake, makes one copy of its object under the same parent, mirrored on x by negating the
 * copy's x scale, and renames the copy's direct children "-". The static flag is cleared during
 * Instantiate, so the copy's own MirrorX does not clone again. Each instance then removes its own
 * component.
 */
using UnityEngine;

[System.Serializable]
public class MirrorX : MonoBehaviour
{
    [System.NonSerialized]
    public static bool clone = true;

    public MirrorX()
    {
    }

    public void Awake()
    {
        if (clone)
        {
            clone = false;
            var new_part = Instantiate(gameObject, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            new_part.transform.parent = gameObject.transform.parent;
            Vector3 scale = new_part.transform.localScale;
            scale.x = scale.x * -1;
            new_part.transform.localScale = scale;
            foreach (Transform trans in new_part.transform)
                trans.name = "-";

            clone = true;
        }

        // Only the component is removed; both objects remain.
        Destroy(this);        
    }
}
