/*
 * Adds an additive mod to the parent's guard count stat and grants that many current guards on
 * activation; ApplyMod and RemoveMod are virtual.
 */
using UnityEngine;

public class GuardUp : Item
{
    protected NumVarStatMod guardMod;
    protected float guardCount = 1f;

    public GuardUp()
    {
        category = Category.Defense;
        // guardMod keeps the value guardCount had at construction, while Activate reads guardCount
        // again.
        guardMod = new NumVarStatMod(ID, guardCount, 10, VarStatModType.Additive);
    }

    public override void Activate()
    {
        ApplyMod();
        parentEntity.health.CurrentGuardCountValue += (int)guardCount;
    }

    public override void Deactivate()
    {
        RemoveMod();
    }

    public virtual void ApplyMod()
    {
        parentEntity.health.guardCountStat.AddMod(guardMod);
    }

    public virtual void RemoveMod()
    {
        parentEntity.health.guardCountStat.RemoveMod(guardMod.ID);
    }
}
