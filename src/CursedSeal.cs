/*
 * Scales the owner's damage (+5% each), hit stun duration (+0.25 each) and move speed (−5% each)
 * by the number of cursed items in the owner's inventory; this item is itself marked cursed. The
 * count is redone on every inventory change, and the mods are reapplied only when it changes.
 * Damage and hit stun go through one dictionary passed to StatManager, while speed goes through
 * the movement stat.
 */
using System.Collections.Generic;

public class CursedSeal : Item {

    public CursedSeal(){

        ID =  staticID;
        category = Item.Category.Offense;
        isCursed = true;

        damageMod = new NumVarStatMod(staticID, dmgIncPerCurse, 5, VarStatModType.Multiplicative, false, false);
        hitStunMod = new NumVarStatMod(staticID, stunIncPerCurse, 5, VarStatModType.Additive, false, false);
        speedMod =  new NumVarStatMod(staticID, spdDecPerCurse, 5, VarStatModType.Multiplicative, false, false);

        // The keys are the stat names StatManager modifies; speed is left out because it lives on
        // the movement stat instead.
        modDict = new Dictionary<string, NumVarStatMod>{ {"damage", damageMod}, {"hitStunDurationModifier", hitStunMod} };

    }

    NumVarStatMod damageMod;
    NumVarStatMod hitStunMod;
    NumVarStatMod speedMod;

    Dictionary<string, NumVarStatMod> modDict;

    private float dmgIncPerCurse = 0.05f;
    private float stunIncPerCurse = 0.25f;
    private float spdDecPerCurse = -0.05f;

    private int curseCount;

    private int calcCount;

    public override void Activate(){

        SetEventHandlers(true);

    }

    public override void Deactivate(){

        SetEventHandlers(false);
    
    }

    private void SetEventHandlers(bool givenStatus){

        if (parentEntity == null){return;}

        // Zeroing curseCount makes activation apply the mods whenever at least one cursed item is
        // found, since that count then differs from 0.
        curseCount = 0;

        SetModStatus(givenStatus);

        parentEntity.inventory.inventoryChangeEventHandler -= RecalculateMods;

        if (givenStatus == true){

            parentEntity.inventory.inventoryChangeEventHandler += RecalculateMods;

        }


    }

    private void SetModStatus(bool givenStatus){

        if (parentEntity == null){return;}

        if(givenStatus == true)
            RecalculateMods();
        else
            ApplyMods(false);

    }

    private void RecalculateMods(){

        calcCount = 0;
        foreach (Item itemToCheck in parentEntity.inventory.GetItemInstList()){

            if (itemToCheck != null && itemToCheck.isCursed)
                calcCount ++;


        }


        // An unchanged count means the mod values already match, so nothing is reapplied.
        if (calcCount == curseCount){return;}

        curseCount = calcCount;

        // With three cursed items, damage becomes 0.15, hit stun 0.75 and speed −0.15.
        damageMod.modValue = dmgIncPerCurse * (float)curseCount;

        hitStunMod.modValue = stunIncPerCurse * (float)curseCount; 

        speedMod.modValue = spdDecPerCurse * (float)curseCount;

        ApplyMods(true);


    }

    void ApplyMods(bool givenStatus){

        parentEntity.movement.moveSpeedStat.Modify(speedMod, givenStatus);

        StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);


    }
    public static string staticID =  "CursedSeal";
}
