/*
 * A cursed item that starts the parent's health stat at a -0.5 multiplicative mod and raises the
 * mod by 0.01 for each valid kill, capped at +0.5. SetModStatus zeroes the kill count on both
 * activation and deactivation, so progress is lost when the item is dropped.
 */
using UnityEngine;

public class HalfGlass : ModWithKills
{
    public static string staticID = "HalfGlass";

    private NumVarStatMod healthMod;
    private int currentKillCount = 0;
    private float healthDecrease = -0.5f;
    private float healthGainPerKill = 0.01f;
    private float maxHealthModValue = 0.5f;

    public HalfGlass()
    {
        ID = staticID;
        category = Category.Defense;
        isCursed = true;

        healthMod = new NumVarStatMod(ID, healthDecrease, 10, VarStatModType.Multiplicative);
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

    public override void HandleKillEvent(Entity givenEntity)
    {
        if (IsValidKill(givenEntity))
        {
            ++currentKillCount;
            ApplyHealthMod(true);
        }
    }

    private void SetModStatus(bool givenStatus)
    {
        if (parentEntity == null)
            return;

        currentKillCount = 0;
        ApplyHealthMod(givenStatus);
    }

    private void ApplyHealthMod(bool givenStatus)
    {
        if (givenStatus)
        {
            // Example: after 20 kills the value is -0.5 + 0.2 = -0.3; the 0.5 cap is reached at
            // 100 kills.
            healthMod.modValue = Mathf.Min(maxHealthModValue, healthDecrease + (currentKillCount * healthGainPerKill));
        }

        parentEntity.health.healthStat.Modify(healthMod, givenStatus);
    }
}
