/*
 * Configures its base class with a greater-than-or-equal comparison against a health threshold of
 * 1. When ActivatePowerup or DeactivatePowerup is invoked, it toggles empowerment on every skill
 * in skillsDict with one shared modifier, updates the item bar and refreshes the cooldown UI.
 * Skill event handlers empower newly picked-up or assigned skills while activated, and strip
 * empowerment from dropped or removed ones.
 */
using UnityEngine;

public class EmpowerAllArcanaAtMaxHealth : ModWithHP {

    #region ITEM_VARIABLES
    public static string staticID = "EmpowerAllArcanaAtMaxHealth";

    private BoolVarStatMod boolStatMod;
    #endregion

    public EmpowerAllArcanaAtMaxHealth() {
        ID = staticID;
        category = Item.Category.Offense;
        comparisonType = IntComparisonType.GreaterThanEquals;
        HPThreshold = 1f;
        // One instance is shared by every skill, so SetEmpowered(false, ...) removes exactly what
        // was added.
        boolStatMod = new BoolVarStatMod(staticID, true, 40);
    }

    public override void Activate() {
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        // Handlers attach before base.Activate runs and detach only after base.Deactivate.
        parentPlayer.skillDropEventHandlers += OnSkillDrop;
        parentPlayer.removeSkillEventHandlers += OnSkillDrop;
        parentPlayer.skillPickUpEventHandlers += OnSkillPickUp;
        parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
        base.Activate();
    }

    public override void Deactivate() {
        base.Deactivate();
        parentPlayer.skillDropEventHandlers -= OnSkillDrop;
        parentPlayer.removeSkillEventHandlers -= OnSkillDrop;
        parentPlayer.skillPickUpEventHandlers -= OnSkillPickUp;
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
        RemoveFromItemBar();
    }

    public override void ActivatePowerup() {
        base.ActivatePowerup();
        UpdateItemBar(ItemStatusBar.ItemState.Active);
        EmpowerSkills();
        // The cooldown UI is refreshed after every skill has changed.
        GameUI.RefreshCDUI();
    }

    public override void DeactivatePowerup() {
        base.DeactivatePowerup();
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        EmpowerSkills(false);
        GameUI.RefreshCDUI();
    }

    private void OnSkillAssign(Player.SkillState newSkill, int skillSlot) {
        // New skills are empowered only while the powerup is activated.
        if(activated && newSkill != null) {
            newSkill.SetEmpowered(true, boolStatMod);
        }
    }

    private void OnSkillPickUp(Player.SkillState pickUpSkill) {
        if(activated && pickUpSkill != null) {
            pickUpSkill.SetEmpowered(true, boolStatMod);
        }
    }

    private void OnSkillDrop(Player.SkillState droppedSkill) {
        // This runs regardless of activated, for both drop and remove events.
        droppedSkill.SetEmpowered(false, boolStatMod);
    }

    private void EmpowerSkills(bool empower = true) {
        foreach(Player.SkillState skill in parentPlayer.skillsDict.Values) {
            skill.SetEmpowered(empower, boolStatMod);
        }
    }
}
