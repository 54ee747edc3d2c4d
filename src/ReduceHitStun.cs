/*
 * Defense item that adds a multiplicative hit-stun mod to the holder's health while held,
 * defaulting to -0.75 under its static ID.
 */
using UnityEngine;

public class ReduceHitStun : Item
{
    //data
    protected NumVarStatMod hitStunMod;
    protected float hitStunDecrease = -0.75f;
    public static string staticID = "ReduceHitStun";

    //init
    public ReduceHitStun ()
    {
        category = Category.Defense;
        SetMod (staticID, hitStunDecrease);
    }

    //methods
    public override void Activate ()
    {
        if (parentEntity != null && parentEntity.health != null)
        {
            parentEntity.health.hitStunModifierStat.AddMod (hitStunMod);
        }
    }

    public override void Deactivate ()
    {
        if (parentEntity != null && parentEntity.health != null)
        {
            parentEntity.health.hitStunModifierStat.RemoveMod (hitStunMod);
        }
    }

    /// <summary>
    /// ID, value and mod are reset together so the stored mod matches them; Activate and Deactivate
    /// use whichever mod is stored at the time, so set it before activating.
    /// </summary>
    public void SetMod (string givenID, float givenValue)
    {
        ID = givenID;
        hitStunDecrease = givenValue;
        hitStunMod = new NumVarStatMod (ID, hitStunDecrease, 10, VarStatModType.Multiplicative, false, false);
    }
}
