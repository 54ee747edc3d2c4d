/*
 * Drops gold at the holder's position when actual damage is taken, worth a random 25% to 50% of
 * that damage.
 */
using UnityEngine;

public class GoldOnTakeDamage : OnTakeDamageItem
{
    public static string staticID = "GoldOnTakeDamage";

    private int goldDropAmount;
    private float minRatio = 0.25f;
    private float maxRatio = 0.5f;

    public GoldOnTakeDamage()
    {
        ID = staticID;
        category = Category.Misc;

        activateOnActual = true;
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        if (parentEntity == null || givenAtkInfo == null)
            return;

        // The cast truncates: 30 damage at 0.4 gives 12, while 3 damage at 0.25 gives 0 and drops
        // nothing.
        goldDropAmount = (int)(givenAtkInfo.damage * Random.Range(minRatio, maxRatio));

        if (goldDropAmount > 0)
            LootManager.DropGold(parentEntity.transform.position, goldDropAmount);
    }
}
