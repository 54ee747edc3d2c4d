/*
 * Heals the parent entity by 1 on any critical hit raised through Attack's global crit event whose
 * skill category matches parentSkillCategory.
 */
using UnityEngine;

public class HealOnCrit : Item
{
    public static string staticID = "HealOnCrit";
    int healValue = 1;

    public HealOnCrit () : base()
    {
        ID = staticID;
        category = Item.Category.Defense;
    }

    public override void Activate()
    {
        // Unsubscribing before subscribing keeps repeated activations down to a single handler.
        Attack.globalCritEventHandlers -= OnCritEvent;
        Attack.globalCritEventHandlers += OnCritEvent;
    }

    public override void Deactivate()
    {
        Attack.globalCritEventHandlers -= OnCritEvent;
    }

	void OnCritEvent(Collider2D col, AttackInfo attackInfo, Entity attackEntity = null, Entity hurtEntity = null)
    {
        if (parentEntity == null || attackInfo.skillCategory != parentSkillCategory)
        {
            return;
        }

        parentEntity.health.RestoreHealth(healValue);
    }
}
