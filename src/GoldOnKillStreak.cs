/*
 * Drops 20 bonus gold at the victim's position on every fifth valid kill in a row; actual damage
 * taken by the player resets the streak to zero.
 */
using UnityEngine;

public class GoldOnKillStreak : ModWithKills
{
    public static string staticID = "GoldOnKillStreak";
    private int killStreak = 0;
    private int maxStreak = 5;
    private int goldBonus = 20;

    public GoldOnKillStreak()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    public override void Activate()
    {
        base.Activate();
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        // The handler is always removed first and re-added only when enabling, so activation never
        // doubles it.
        parentPlayer.health.takeDamageActualHandlers -= OnTakeDamageActual;

        if (givenStatus)
            parentEntity.health.takeDamageActualHandlers += OnTakeDamageActual;
    }

    private void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        killStreak = 0;
    }

    public override void HandleKillEvent(Entity givenEntity)
    {
        if (IsValidKill(givenEntity))
        {
            ++killStreak;

            if (killStreak >= maxStreak)
            {
                // Resetting here makes the count start over, so kills 5, 10, 15 and so on each pay
                // out while no damage is taken.
                killStreak = 0;
                LootManager.DropGold(givenEntity.transform.position, goldBonus);
            }
        }
    }
}
