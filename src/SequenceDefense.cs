/*
 * Grants extra armor against an attack whose key matches one of the last three keys recorded.
 * OnTakeDamageEnter checks the history and adds the armor mod, and OnTakeDamageActual removes it,
 * with modApplied pairing the two calls. Null info, zero or negative damage and skill IDs
 * containing "Status" are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SequenceDefense : OnTakeDamageItem
{
    //data
    public static string staticID = "SequenceDefense";
    NumVarStatMod armorMod;
    string[] atkHistory;
    int atkIndex;
    int atkIndexMax=3;
    bool modApplied;

    //init
    public SequenceDefense ()
    {
        ID = staticID;
        category = Category.Defense;
        activateOnEnter = true;
        activateOnActual = true;
        armorMod = new NumVarStatMod (ID, 0.16f, 10, VarStatModType.Additive, false, false);
        atkHistory = new string[atkIndexMax];
    }

    public override void Activate ()
    {
        InitHistory ();
        base.Activate ();
    }

    public override void OnTakeDamageEnter(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        if (givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.skillID.Contains("Status"))
        {
            return;
        }

        modApplied = CheckHistory(givenAtkInfo.attackInfoKey);

        if (modApplied)
        {
            parentEntity.health.armorStat.AddMod (armorMod);
        }
    }

    public override void OnTakeDamageActual (AttackInfo givenAtkInfo, Entity givenEnt)
    {
        if (modApplied)
        {
            parentEntity.health.armorStat.RemoveMod (armorMod);
        }
    }

    void InitHistory ()
    {
        // Clears the ring on each activation so keys from an earlier hold can't match.
        atkIndex = 0;

        for (int i = 0; i < atkIndexMax; i++)
        {
            atkHistory[i] = string.Empty;
        }
    }

    /// <summary>
    /// A key is stored only when it misses, in a ring of three slots. Example: A, B, A, C, D: the
    /// second A matches and is not stored, C fills slot 2, and D wraps around to overwrite A in
    /// slot 0.
    /// </summary>
    bool CheckHistory (string givenKey)
    {
        for (int i = 0; i < atkIndexMax; i++)
        {
            if (atkHistory[i] == givenKey)
            {
                return true;
            }
        }

        //prepare for next check
        atkHistory[atkIndex] = givenKey;
        atkIndex = (atkIndex + 1) % atkIndexMax;
        return false;
    }
}
