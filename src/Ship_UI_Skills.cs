/*
 * Drives the skill panel. On enable it shows the button grid, hides the description window, and
 * fills the level, experience, skill-point and progress-bar displays. A button click calls
 * OpenDescripion, which stores the chosen skill id and price, fills the window, and replaces the
 * grid with it. UpgradeNow and CancelUpgrade act on that stored id, so OpenDescripion must run
 * first. Both change points and the owned set, raise the player's change counter, and refresh the
 * labels.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Ship_UI_Skills : MonoBehaviour
{
    public TextMesh title;
    public TextMesh skillPoints;
    public GameObject buttons;
    public GameObject descriptionWindow;
    public TextMesh descriptionTitle;
    public TextMesh descriptionText;
    public GameObject upgradeButton;
    public GameObject[] buySPButton;
    public Renderer icon;
    public Renderer progress;
    private int uid;
    private int uprice;

    public virtual void OnEnable()
    {
        buttons.SetActive(true);
        descriptionWindow.SetActive(false);
        UpdateText();
        progress.material.SetFloat("_progress", Player.ExpProgress());
    }

    public virtual void UpdateText()
    {
        title.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tLevel"), ": "), Player.GetLevel());
        // The second line shows current experience against the threshold of the next level, so at
        // level 3 it divides by ExpPerLevel(4).
        title.text = RuntimeServices.op_Addition(title.text, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n", Trl.Get("tExp")), ": "), Player.GetExperience()), " / "), Player.ExpPerLevel(Player.GetLevel() + 1)));
        skillPoints.text = RuntimeServices.op_Addition(string.Empty, Player.GetSkillPoints());
    }

    public virtual void OpenDescripion(int i, int prev, int price, Material mat)
    {
        int index = 0;
        GameObject[] gameObjects = buySPButton;
        int count = gameObjects.Length;
        while (index < count)
        {
            GameObject ui = gameObjects[index];
            // Buy-point buttons appear only when the player has no points and IsInBaseOrTown is
            // true. This is re-evaluated each time the window opens.
            ui.SetActive(Player.GetSkillPoints() < 1 && Player.IsInBaseOrTown());
            index++;
        }
        uid = i;
        uprice = price;
        icon.material = mat;
        descriptionWindow.SetActive(true);
        descriptionTitle.text = Trl.Get(RuntimeServices.op_Addition("tSkill", i));
        descriptionText.text = RuntimeServices.op_Addition(Trl.Get(RuntimeServices.op_Addition("tSkillD", i)), "\n\n");
        // A reason is appended only for unowned skills. A missing prerequisite is reported first,
        // and the points message appears only when the prerequisite is held.
        if (!Player.upgrade.Has(i))
        {
            if (!Player.upgrade.Has(prev))
                descriptionText.text = RuntimeServices.op_Addition(descriptionText.text, RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tNeedSkill"), " "), Trl.Get(RuntimeServices.op_Addition("tSkill", prev))));
            else if (Player.GetSkillPoints() < 1)
                descriptionText.text = RuntimeServices.op_Addition(descriptionText.text, Trl.Get("tNotEnoughSkillPoints"));
        }
        // SendMessage invokes BreakNow on the description text object's components after the full
        // text has been assembled.
        descriptionText.gameObject.SendMessage("BreakNow");
        // Mirrors the button's ready condition: the skill is unowned, its prerequisite is owned,
        // and at least one point is free.
        upgradeButton.SetActive(!Player.upgrade.Has(i) && Player.upgrade.Has(prev) && Player.GetSkillPoints() > 0);
        buttons.SetActive(false);
    }

    /// <summary>
    /// Takes exactly one point, matching the price of 1 passed by Ship_UI_SkillButton.Click; the
    /// skill is then owned, so its button goes.
    /// </summary>
    public virtual void UpgradeNow()
    {
        upgradeButton.SetActive(false);
        Player.AddSkillPoints(-1);
        Player.upgrade.Add(uid);
        Player.RaiseChangesCounter();
        UpdateText();
    }

    public virtual void CancelUpgrade()
    {
        // Reverses UpgradeNow for the stored uid by refunding one point and removing the skill.
        Player.AddSkillPoints(1);
        Player.upgrade.Remove(uid);
        Player.RaiseChangesCounter();
        UpdateText();
    }

    public virtual void Main()
    {
    }

}
