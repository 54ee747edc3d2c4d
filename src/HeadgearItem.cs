/*
 * Activating spawns the item's headgear prefab under the parent's head position, or under the
 * parent itself when there is none, and initializes it with this item's ID. Deactivating hides and
 * destroys that headgear.
 */
using UnityEngine;
using Chaos;

public class HeadgearItem : Item {

    protected GameObject headgearPrefab;
    public Headgear curHeadgear;

    public override void Activate()
    {
        curHeadgear = Globals.ChaosInst<Headgear>(headgearPrefab, (parentEntity.headPosition ? parentEntity.headPosition.transform : parentEntity.transform));
        curHeadgear.Initialize(parentEntity, ID);
    }

    public override void Deactivate()
    {
        curHeadgear.Hide(true);
    }
}
