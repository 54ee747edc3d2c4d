/*
 * Defense item that adds 25 to the holder's shield stat and raises the current shield by the same
 * amount on activation; Deactivate removes the stat mod by its ID only.
 */
using UnityEngine;
using UnityEngine.Events;

public class ShieldUp : Item
{
    //data
    public static string staticID = "ShieldUp";
    protected NumVarStatMod shieldMod;
    protected float shieldIncrease = 25;

    //init
    public ShieldUp ()
    {
        category = Category.Defense;
        ID = staticID;
        shieldMod = new NumVarStatMod (ID, shieldIncrease, 10, VarStatModType.Additive, false, false);
    }

    //methods
    public override void Activate ()
    {
        ApplyMod ();
        // The cast truncates shieldIncrease, so a value of 12.7 set by a subclass would add 12.
        parentEntity.health.CurrentShieldValue += (int)shieldIncrease;
    }

    public override void Deactivate ()
    {
        RemoveMod ();
    }

    public virtual void ApplyMod ()
    {
        parentEntity.health.shieldStat.AddMod (shieldMod);
    }

    public virtual void RemoveMod ()
    {
        parentEntity.health.shieldStat.RemoveMod (shieldMod.ID);
    }
}
