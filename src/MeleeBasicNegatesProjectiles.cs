/*
 * Item that gives the player's basic melee skills the ability to negate projectiles. On equip it
 * hooks each matching skill's attack-execute event. On every swing it switches on the negate
 * script of the current attack object and tags that script with this item's skill category.
 */
using UnityEngine;

public class MeleeBasicNegatesProjectiles : Item
{
    #region Statics.

    public static string staticID = "MeleeBasicNegatesProjectiles";

    #endregion

    public MeleeBasicNegatesProjectiles()
        : base()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    /// <summary>
    /// Called when there is a change in item equip.
    /// </summary>
    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (SetParentAsPlayer())
            Player.ModifySkills(parentPlayer, IsBasicAndMelee, ApplyEventHandler, givenStatus);
    }

    private bool IsBasicAndMelee(Player.SkillState givenSkill)
    {
        return (givenSkill != null && givenSkill.isBasic && givenSkill.isMeleeSkill);
    }

    private void ApplyEventHandler(Player.SkillState givenSkill, bool givenStatus)
    {
        (givenSkill as Player.MeleeAttackState).executeAttackEventHandler -= OnMeleeExecuteAttack;
        if (givenStatus)
            (givenSkill as Player.MeleeAttackState).executeAttackEventHandler += OnMeleeExecuteAttack;
    }

    private void OnMeleeExecuteAttack(Player.MeleeAttackState meleeAttackState)
    {
        // An attack with no attack object has nothing to enable.
        if (meleeAttackState.currentAttackObject == null)
            return;

        meleeAttackState.currentAttackObject.negateScript.enabled = true;
        meleeAttackState.currentAttackObject.negateScript.skillCategory = parentSkillCategory;
    }
}
