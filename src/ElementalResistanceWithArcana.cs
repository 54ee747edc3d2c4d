/*
 * Gives the player a per-element resistance modifier that grows by -0.05 for each assigned or
 * stocked skill of that element. It only applies once it reaches -0.09 or lower, which means two
 * or more such skills. Skill pickup, drop and slot assignment each trigger a full recount and
 * reapply, and the item bar shows Active whenever at least one element qualifies.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementalResistanceWithArcana : Item {

    #region ITEM_VARIABLES
    public static string staticID = "ElementalResistanceWithArcana";

    float resPerCount = -0.05f;
    float minResValue = -0.09f;
    bool modStatus = false;
    bool itemStatus = false;
    /// <summary>
    /// Entries are created the first time an element is seen and never removed. Each recount first
    /// zeros them all, so elements no longer present fall to 0 and are withdrawn.
    /// </summary>
    Dictionary<ElementType, NumVarStatMod> eleModDict = new Dictionary<ElementType, NumVarStatMod>();
    #endregion

    public ElementalResistanceWithArcana() {
        ID = staticID;
        category = Category.Defense;
    }

    public override void Activate() {
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        SetEventHandlers(true);
    }

    public override void Deactivate() {
        SetEventHandlers(false);
        RemoveFromItemBar();
    }

    private void SetEventHandlers(bool givenStatus) {
        if(!SetParentAsPlayer()) {
            return;
        }

        // Applied before the handlers are swapped. On deactivation, false skips the recount and
        // withdraws every modifier.
        SetModStatus(givenStatus);
        parentPlayer.skillPickUpEventHandlers -= OnSkillChange;
        parentPlayer.skillDropEventHandlers -= OnSkillChange;
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
        if(givenStatus) {
            parentPlayer.skillPickUpEventHandlers += OnSkillChange;
            parentPlayer.skillDropEventHandlers += OnSkillChange;
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
        }
    }

    private void OnSkillChange(Player.SkillState givenSkill) {
        SetModStatus(true);
    }

    private void OnSkillAssign(Player.SkillState givenSkill, int givenSlot) {
        SetModStatus(true);
    }

    private void SetModStatus(bool givenStatus) {
        if(parentPlayer == null) {
            return;
        }

        if(givenStatus) {
            CalculateModValues();
        }

        ApplyMod(givenStatus);
    }

    private void CalculateModValues() {
        foreach(NumVarStatMod statMod in eleModDict.Values) {
            statMod.modValue =  0f;
        }

        // Example: two assigned Fire skills give Fire -0.10, which passes the -0.09 threshold. One
        // Fire skill gives -0.05 and is withdrawn.
        for(int i = 0; i < parentPlayer.assignedSkills.Length; i++) {
            if(parentPlayer.assignedSkills[i] != null) {
                UpdateModDict(parentPlayer.assignedSkills[i].element);
            }
        }

        if(parentPlayer.stockSkill != null) {
            UpdateModDict(parentPlayer.stockSkill.element);
        }
    }

    private void ApplyMod(bool givenStatus) {
        itemStatus = false;
        foreach(KeyValuePair<ElementType, NumVarStatMod> kvp in eleModDict) {
            // itemStatus latches to true once any element is applied.
            modStatus = givenStatus && ModIsValid(kvp.Value);
            parentPlayer.health.elemModDict[kvp.Key].Modify(kvp.Value, modStatus);
            if(!itemStatus) {
                itemStatus = modStatus;
            }
        }

        UpdateItemBar(itemStatus ? ItemStatusBar.ItemState.Active : ItemStatusBar.ItemState.Disabled);
    }

    private void UpdateModDict(ElementType givenElement) {
        if(!eleModDict.ContainsKey(givenElement)) {
            eleModDict[givenElement] = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false, false);
        }

        eleModDict[givenElement].modValue += resPerCount;
    }

    private bool ModIsValid(NumVarStatMod givenMod) {
        // The test is at or below because the values are negative.
        return givenMod != null && givenMod.modValue <= minResValue;
    }
}
