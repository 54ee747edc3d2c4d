/*
 * Earth set bonus: once the set is complete, applies four mods to the player's health stats: a
 * multiplicative 0.21 to healthStat, an additive 0.21 to armor, and a multiplicative -0.49 to both
 * the hit-stun and knockback modifiers.
 */
using UnityEngine;
using UnityEngine.Events;

public class SevenFlushEarth : SevenFlush
{
    //data
    NumVarStatMod healthMod;
    NumVarStatMod armorMod;
    NumVarStatMod hitStunMod;
    NumVarStatMod knockbackMod;
    public static string staticID = "SevenFlushEarth";

    //init
    public SevenFlushEarth () : base (staticID, ElementType.Earth)
    {
        category = Category.Defense;
        healthMod = new NumVarStatMod (staticID, 0.21f, modPriority, VarStatModType.Multiplicative, false, false);
        armorMod = new NumVarStatMod (staticID, 0.21f, modPriority, VarStatModType.Additive, false, false);
        hitStunMod = new NumVarStatMod (staticID, -0.49f, modPriority, VarStatModType.Multiplicative, false, false);
        knockbackMod = new NumVarStatMod (staticID, -0.49f, modPriority, VarStatModType.Multiplicative, false, false);
    }

    //methods
    public override void ApplyMods(bool givenStatus)
    {
        // Modify receives the flag straight from CheckActivate or Deactivate, so this one method
        // both adds and removes all four mods.
        parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
        parentPlayer.health.armorStat.Modify(armorMod, givenStatus);
        parentPlayer.health.hitStunModifierStat.Modify(hitStunMod, givenStatus);
        parentPlayer.health.knockbackModifierStat.Modify(knockbackMod, givenStatus);
    }
}
