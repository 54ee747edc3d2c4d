/*
 * Pays out loot when removed from its holder in a game scene. With a value of tierCount*3 +
 * stageCount, it drops value times 20–25 gold, (value-1)*5 platinum and tierCount health at the
 * holder's position. For example, tier 2 and stage 1 give a value of 7, which drops 140–175 gold,
 * 30 platinum and 2 health.
 */
using UnityEngine;

public class PortableTreasure : Item
{
    public static string staticID = "PortableTreasure";

    private Vector2 currentPosition;
    private int currentValue;

    public PortableTreasure()
    {
        ID = staticID;
        category = Item.Category.Misc;
        notForSale = true;
        destroyOnDrop = true;
    }

    public override void Deactivate()
    {
        if(parentEntity == null || !Globals.InGameScene())
        {
            return;
        }

        currentPosition = parentEntity.transform.position;
        currentValue = GameController.tierCount * 3 +
            GameController.stageCount;

        LootManager.DropGold(currentPosition,currentValue *
            Random.Range(20,26));
        LootManager.DropPlat(currentPosition,(currentValue - 1) * 5);
        LootManager.DropHealth(currentPosition,GameController.tierCount);
    }
}
