/*
 * A resurrection item shown as headgear on its holder. Activate attaches a Corsair headgear to the
 * head position, or to the holder's transform when there is none, and clears resurrectUsed. On
 * Deactivate the headgear is hidden, and in a game scene health pickups drop at the holder. Five
 * drop normally, or 3 once ResurrectPlayer has run.
 */
using UnityEngine;

public class PotionPack : ResurrectItem
{
    public static string staticID = "PotionPack";

    /// <summary>
    /// Loaded by the first constructor and shared by all instances.
    /// </summary>
    private static GameObject headgearPrefab;
    public Headgear curHeadgear;

    private bool resurrectUsed;
    private int spawnCount = 5;

    public PotionPack()
    {
        ID = staticID;
        category = Item.Category.Defense;
        destroyOnDrop = true;
        resHealthValue = 0.05f;

        if(headgearPrefab == null)
        {
            headgearPrefab = ChaosBundle.Get(
                "Assets/Prefabs/Headgear/Corsair.prefab");
        }
    }

    public override void Activate()
    {
        if(parentEntity == null)
        {
            return;
        }

        curHeadgear = Globals.ChaosInst<Headgear>(headgearPrefab,
            parentEntity.headPosition == null ? parentEntity.transform :
            parentEntity.headPosition.transform);
        curHeadgear.Initialize(parentEntity,ID);
        resurrectUsed = false;
    }

    public override void Deactivate()
    {
        // curHeadgear is only set when Activate had a parent; this line checks it.
        if(curHeadgear != null)
        {
            curHeadgear.Hide(true);
        }
        if(resurrectUsed)
        {
            // The lowered count is never restored for this instance.
            spawnCount = 3;
        }

        if(parentEntity != null && Globals.InGameScene())
        {
            LootManager.DropHealth(parentEntity.transform.position,spawnCount);
        }
    }

    public override void ResurrectPlayer()
    {
        // The flag is set before the base resurrection runs.
        resurrectUsed = true;
        base.ResurrectPlayer();
    }
}
