/*
 * Headgear item that shows the horse mask. While held by a player, it applies a 0.08 mod to move
 * speed and a -0.6 mod to the run speedup stat.
 */
using UnityEngine;

public class HorseMaskItem : HeadgearItem
{
    public static string staticID = "HorseMaskItem";
    static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/HorseMask.prefab");
            }

            return _prefab;
        }
    }

    NumVarStatMod speedMod, delayMod;

    public HorseMaskItem () : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        // The prefab loads on first construction and is shared by every instance.
        // HeadgearItem.Activate spawns it.
        headgearPrefab = Prefab;

        speedMod = new NumVarStatMod(ID, 0.08f);
        delayMod = new NumVarStatMod(ID, -0.6f);
    }

    public override void Activate()
    {
        base.Activate();
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        // The mask is hidden and destroyed before the stat mods are removed.
        base.Deactivate();
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }

        parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
        parentPlayer.runSpeedupStat.Modify(delayMod, givenStatus);
    }
}
