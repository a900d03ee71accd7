/*
 * A skill-tree button that labels itself with its translated skill name when enabled. It picks one
 * of three materials from the player's owned skills and free skill points. A click hands its skill
 * to the Ship_UI_Skills panel five parents up.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Ship_UI_SkillButton : MonoBehaviour
{
    public eSkill id;
    public eSkill previous;
    public int price = 100;
    public Material materialReady;
    public Material materialOK;
    public Material materialDisabled;
    private TextMesh title;

    public virtual void OnEnable()
    {
        title = (TextMesh) transform.Find("Text").GetComponent(typeof(TextMesh));
        title.alignment = TextAlignment.Center;
        title.text = Trl.Get(RuntimeServices.op_Addition("tSkill", (int) id));
        if (!Player.upgrade.Has((int) id))
        {
            // An unowned skill shows as ready only when its prerequisite is owned and at least one
            // point is free; otherwise it shows as disabled.
            if (!Player.upgrade.Has((int) previous) || (Player.GetSkillPoints() < 1))
                renderer.material = materialDisabled;
            else
                renderer.material = materialReady;
        }
        else
            renderer.material = materialOK;
    }

    /// <summary>
    /// The price sent is fixed at 1. The current material is passed too, so the description icon
    /// matches this button's state.
    /// </summary>
    public virtual void Click()
    {
        ((Ship_UI_Skills) transform.parent.parent.parent.parent.parent.GetComponent(typeof(Ship_UI_Skills))).OpenDescripion((int) id, (int) previous, 1, renderer.material);
    }

    public virtual void Main()
    {
    }

}
