/*
 * Grows the player's defense from damage taken, tracked per player and per run. Each real hit adds
 * its damage to a running total kept in a static dictionary keyed by playerID, capped at 1001. The
 * defense mod's value is that total times 0.005, truncated to an int. The dictionary outlives item
 * instances and is cleared only on run reset, so dropping and re-taking the item keeps the total.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaperDefense : OnTakeDamageItem
{
    public static string staticID = "PaperDefense";
    private static Dictionary<int,int> idDefenseDict =
        new Dictionary<int, int>();
    
    private NumVarStatMod defenseMod;

    private int maxDamageValue = 1001;
    private int parentID = -1;
    private int DefenseModValue
    {
        get
        {
            return idDefenseDict.ContainsKey(parentID) ?
                idDefenseDict[parentID] : 0;
        }
        set
        {
            idDefenseDict[parentID] = value;
            // Setting the total also refreshes the mod value: a total of 450 gives (int)2.25 = 2,
            // and the cap of 1001 gives 5.
            defenseMod.modValue = (int)(value * 0.005f);
        }
    }

    public PaperDefense()
    {
        ID = staticID;
        category = Item.Category.Defense;
        activateOnActual = true;
        // Removing before adding keeps the static handler subscribed once, even though every
        // instance's constructor runs these lines.
        GameController.runResetEventHandlers -= OnRunReset;
        GameController.runResetEventHandlers += OnRunReset;
        defenseMod = new NumVarStatMod(ID,0f,10,VarStatModType.Additive,
            false,false);
    }

    private static void OnRunReset()
    {
        idDefenseDict.Clear();
    }

    public override void Activate()
    {
        base.Activate();
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        SetModStatus(false);
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // Once the total reaches the cap, further hits are ignored.
        if(parentPlayer == null || givenAtkInfo == null
            || givenAtkInfo.damage <= 0 || DefenseModValue >= maxDamageValue)
        {
            return;
        }
        ApplyDefenseMod(true,givenAtkInfo.damage);
    }

    private void SetModStatus(bool givenStatus)
    {
        if(!SetParentAsPlayer())
        {
            return;
        }

        parentID = parentPlayer.playerID;
        // A zero increment reapplies the stored total, so re-taking the item restores the earlier
        // defense.
        ApplyDefenseMod(givenStatus,0);
    }

    private void ApplyDefenseMod(bool givenStatus, int givenValue = 0)
    {
        if(givenStatus)
        {
            DefenseModValue = Mathf.Min(DefenseModValue + givenValue,
                maxDamageValue);
        }
        // On deactivation the total is left as it is and only the mod is removed.
        parentPlayer.health.defenseStat.Modify(defenseMod,givenStatus);
    }
}
