/*
 * Shows and enables this object's renderer and box collider only while the player is in town and
 * has upgrade 18. It starts hidden and rechecks about once a second rather than every frame.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class DicePokerButton : MonoBehaviour
{
    private BoxCollider box;

    private float time;

    public virtual void Start()
    {
        box = (BoxCollider) GetComponent(typeof (BoxCollider));
        renderer.enabled = false;
        box.enabled = false;
        time = Time.time + 1f;
    }

    public virtual void Update()
    {
        if (time >= Time.time) return;
        time = Time.time + 1f;
        var visible = Player.IsInTown();
        if (visible)
        {
            // The upgrade is checked only when in town, so both conditions must hold.
            visible = Player.upgrade.Has(18);
        }

        renderer.enabled = visible;
        box.enabled = visible;
    }

    public virtual void Main()
    {
    }
}
