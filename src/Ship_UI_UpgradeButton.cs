/*
 * A ship-upgrade button that reads the current ship's manifest when enabled. If the ship type
 * blocks this upgrade, it hides its renderer and collider. Otherwise it shows the translated name,
 * plus the price if the upgrade is unowned. It then chooses an owned, ready or disabled material.
 * A click passes the computed price to the Ship_UI_Upgrades panel four parents up.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Ship_UI_UpgradeButton : MonoBehaviour
{
    public eUpgrade id;
    public eUpgrade previous;
    public int price = 100;
    public Material materialReady;
    public Material materialOK;
    public Material materialDisabled;
    private TextMesh title;
    private Manifest m;
    private BoxCollider box;

    public virtual void OnEnable()
    {
        // The collider is fetched once and cached; the null checks let the button work without
        // one.
        if (!box)
            box = (BoxCollider) GetComponent(typeof(BoxCollider));
        title = (TextMesh) transform.Find("Text").GetComponent(typeof(TextMesh));
        m = ShipControl.GetShip().manifest;
        title.alignment = TextAlignment.Center;
        title.text = string.Empty;
        if (ShipData.Get(m.typeID).HasBlockedUpgrade(id))
        {
            renderer.enabled = false;
            if (box)
                box.enabled = false;
        }
        else
        {
            renderer.enabled = true;
            if (box)
                box.enabled = true;
            if (!m.upgrade.Has((int) id))
            {
                title.alignment = TextAlignment.Center;
                title.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get(RuntimeServices.op_Addition("tUpgrade", (int) id)), "\n"), Price());
                // Ready requires the prerequisite on this ship and gold of at least Price().
                if (!m.upgrade.Has((int) previous) || (Player.GetGold() < Price()))
                    renderer.material = materialDisabled;
                else
                    renderer.material = materialReady;
            }
            else
            {
                title.text = Trl.Get(RuntimeServices.op_Addition("tUpgrade", (int) id));
                renderer.material = materialOK;
            }
        }
    }

    public virtual int Price()
    {
        // Relies on m being set by OnEnable. For example, price 100 with a ship multiplier of 1.5
        // and skill 22 owned gives 100*1.5*0.8 = 120, and the int cast drops any fraction.
        float priceMul = 1f;
        // Checks the player's skills, not the ship's upgrades.
        if (Player.upgrade.Has(22))
            priceMul = 0.8f;
        return (int) (price * m.GetUpgradePriceMul() * priceMul);
    }

    public virtual void Click()
    {
        ((Ship_UI_Upgrades) transform.parent.parent.parent.parent.GetComponent(typeof(Ship_UI_Upgrades))).OpenDescripion((int) id, (int) previous, Price(), renderer.material);
    }

    public virtual void Main()
    {
    }

}
