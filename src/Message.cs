/*
 * Shows one on-screen text message with a background box. Awake stores the last awakened instance
 * in a static field, and the static Show and Hide methods act on that instance. Show fills the
 * text and sets a flag. On the next LateUpdate the background is resized to fit the text and
 * repositioned, and the message hides itself once its deadline passes. ScopeOn and ScopeOff do not
 * check for a missing instance.
 */
using UnityEngine;

[System.Serializable]
public class Message : MonoBehaviour
{
    public TextMesh text;
    public GameObject bkg;
    [System.NonSerialized]
    private static Message inst;
    private float time = 30000;
    private Transform myParent;
    private bool updateBkg = false;

    public void Awake()
    {
        inst = this;
        renderer.enabled = false;
        myParent = transform.parent;
        Hide();
    }

    public static void ScopeOn()
    {
        // Moves up only from the original parent, so calling this again does not climb further.
        if (inst.transform.parent == inst.myParent)
            inst.transform.parent = inst.transform.parent.parent;
    }

    public static void ScopeOff()
    {
        inst.transform.parent = inst.myParent;
    }

    public static void Hide()
    {
        if (!inst) return;
        // Moves the deadline far ahead so LateUpdate does not call Hide every frame.
        inst.time = Time.time + 100000;

        inst.bkg.SetActive(false);
        inst.text.gameObject.SetActive(false);
    }

    public static void Show(string t)
    {
        if (!inst) return;
        Show(t, 10000);
    }

    public static void Show(string t, float delay)
    {
        if (!inst) return;
        // Resets the scale so that UpdateBkg's multiplication does not compound over repeated
        // messages.
        inst.transform.localScale = new Vector3(1, 1, 1);
        inst.time = Time.time + delay;
        inst.text.gameObject.SetActive(true);
        inst.bkg.SetActive(true);
        inst.text.text = t;
        inst.updateBkg = true;
    }

    public void UpdateBkg()
    {
        updateBkg = false;
        var bounds = inst.text.renderer.bounds.size;
        // Pads the box by 0.5 in width and 0.2 in height around the text.
        inst.bkg.transform.localScale = new Vector3(bounds.x + 0.5f, bounds.y + 0.2f, 1);

        if (inst.bkg.activeInHierarchy)
            inst.bkg.SendMessage("Calculate");

        Vector3 localPos = inst.transform.localPosition;
        // Example: text 1 unit tall, scale 1, outside base or town: y = 5.2 - 0.5 = 4.7.
        if (Player.IsInBaseOrTown())
            localPos.y = 4.2f - bounds.y * MUI_data.scale * .5f;
        else localPos.y = 5.2f - bounds.y * MUI_data.scale * .5f;
        inst.transform.localPosition = localPos;

        inst.transform.localScale = inst.transform.localScale * MUI_data.scale;
    }

    public void LateUpdate()
    {
        if (updateBkg)
            UpdateBkg();
        if (time < Time.time)
            Hide();
    }
}
