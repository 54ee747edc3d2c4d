/*
 * While held by a player, each hit that player lands with a basic skill schedules a second hit on
 * the same target 0.125 seconds later, for a quarter of the damage and with no knockback. A static
 * take-damage event feeds HandleDoubleAttack, which filters the hit and starts the
 * ExecuteDoubleAttack coroutine on the player.
 */
using System.Collections;
using UnityEngine;

public class DoubleAttackChance : Item {
    #region ITEM_VARIABLES
    public static string staticID = "DoubleAttackChance";

    string itemAtkID = string.Empty;
    float dmgMultiplier = 0.25f;
    /// <summary>
    /// One cached wait object is reused for every echo hit instead of allocating a new one each
    /// time.
    /// </summary>
    WaitForSeconds waitForDelay = new WaitForSeconds(0.125f);
    #endregion

    public DoubleAttackChance() {
        ID = staticID;
        category = Category.Offense;
    }

    public override void Activate() {
        SetEventHandlers(true);
    }

    public override void Deactivate() {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus) {
        if(!SetParentAsPlayer()) {
            return;
        }

        // The echo hit is tagged with this ID, built from the skill category plus the item ID.
        itemAtkID = parentSkillCategory + staticID;
        Health.globalTakeDamageEnterHandlers -= HandleDoubleAttack;
        if(givenStatus) {
            Health.globalTakeDamageEnterHandlers += HandleDoubleAttack;
        }
    }

    // Double attack on hit when using a basic skill
    private void HandleDoubleAttack(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity) {
        // Rejecting hits whose attacker tag equals itemAtkID stops an echo hit from triggering yet
        // another echo. The skill must also exist in skillsDict and be basic.
        if(parentPlayer == null || hurtEntity == null || atkEntity != parentPlayer || givenInfo.attacker == itemAtkID
           || !parentPlayer.skillsDict.ContainsKey(givenInfo.skillID) || !parentPlayer.skillsDict[givenInfo.skillID].isBasic) {
            return;
        }

        parentPlayer.StartCoroutine(ExecuteDoubleAttack(givenInfo, hurtEntity));
    }

    // Executes the second attack after a short delay
    private IEnumerator ExecuteDoubleAttack(AttackInfo givenInfo, Entity hurtEntity) {
        yield return waitForDelay;

        // The target is checked again because it may be gone after the delay.
        if(hurtEntity != null) {
            AttackInfo atkCopy = new AttackInfo(givenInfo);
            // Example: 10 damage becomes ceil(2.5) = 3.
            atkCopy.damage = Mathf.CeilToInt(atkCopy.damage * dmgMultiplier);
            atkCopy.knockbackMultiplier = 0f;
            atkCopy.attacker = itemAtkID;
            hurtEntity.health.TakeDamage(atkCopy, parentEntity);
        }
    }
}
