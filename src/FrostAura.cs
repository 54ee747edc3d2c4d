/*
 * Spawns a FrostField under the player on activation and destroys it on deactivation. The field is
 * configured with the player's health, skill category and this item's ID, plus a 0.2 freeze chance
 * with a 0.4 delay.
 */
using UnityEngine;

public class FrostAura : Item
{
    public static string staticID = "FrostAura";

    private FrostField currentFF;

    public FrostAura()
    {
        ID = staticID;
        category = Category.Offense;
    }

    public override void Activate()
    {
        if (!SetParentAsPlayer())
            return;

        // Parented to the player's transform, so the field moves with the player.
        currentFF = Globals.ChaosInst<FrostField>(FrostField.Prefab, parentPlayer.transform, parentPlayer.transform.position);

        currentFF.parentEntity = parentPlayer;
        currentFF.parentHealth = parentPlayer.health;
        currentFF.doNotTargetList = parentPlayer.playerSummonsList;
        currentFF.skillCategory = parentSkillCategory;
        currentFF.skillID = ID;
        currentFF.skillLevel = 1;
        currentFF.freezeChance = 0.2f;
        currentFF.freezeDelay = 0.4f;
    }

    public override void Deactivate()
    {
        if (currentFF != null && currentFF.gameObject != null)
            Object.Destroy(currentFF.gameObject);
    }
}
