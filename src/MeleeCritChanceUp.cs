/*
 * Item that applies a late-multiplicative 2.0 mod to the criticalHitChance of every melee skill
 * the player has. The item-bar entry shows Active only while at least one assigned skill is melee.
 * The entry is refreshed whenever a skill slot is assigned.
 */
using UnityEngine;

public class MeleeCritChanceUp : Item
{
    #region Statics.

    public static string staticID = "MeleeCritChanceUp";

    #endregion

    private NumVarStatMod critMod;
    /// <summary>
    /// Read by SetItemBarStatus so that an unequip removes the bar entry instead of refreshing it.
    /// </summary>
    private bool itemHeld = false;

    public MeleeCritChanceUp()
        : base()
    {
        ID = staticID;
        category = Item.Category.Offense;

        critMod = new NumVarStatMod(ID, 2.0f, 10, VarStatModType.LateMultiplicative, false, false);
    }

    /// <summary>
    /// Called when there is a change in item equip.
    /// </summary>
    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        // Set before the bar refresh, which reads it.
        itemHeld = givenStatus;
        SetItemBarStatus();

        //Apply the mod.
        SetModStatus(givenStatus);

        // Removed before adding so repeated Activate calls keep a single subscription.
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;
        if (givenStatus)
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
    }

    private void SetItemBarStatus()
    {
        if (!itemHeld)
        {
            RemoveFromItemBar();
            return;
        }

        // Only the bar state depends on current skills; the crit mod is applied through
        // ModifySkills with the melee filter.
        if (HasMeleeSkill())
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    }

    private bool HasMeleeSkill()
    {
        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            // Empty slots are skipped; the first melee skill found is enough.
            if (parentPlayer.assignedSkills[i] != null && parentPlayer.assignedSkills[i].isMeleeSkill)
                return true;
        }
        return false;
    }

    private void SetModStatus(bool givenStatus)
    {
        Player.ModifySkills(critMod, parentPlayer, "criticalHitChance", MeleeConditional, givenStatus);
    }

    private bool MeleeConditional(Player.SkillState givenSkill)
    {
        return (givenSkill != null && givenSkill.isMeleeSkill);
    }

    private void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot)
    {
        // A newly assigned skill can add or remove the last melee skill, so the bar is recomputed.
        SetItemBarStatus();
    }
}
