/*
 * Each kill event for a non-null entity has a 20% chance to spawn a FrostNova at the victim's
 * position, along with two icicle particle bursts.
 */
using UnityEngine;

public class FreezeOnKillChance : ModWithKills
{
    public static string staticID = "FreezeOnKillChance";

    private float freezeChance = 0.2f;

    public FreezeOnKillChance()
    {
        ID = staticID;
        category = Category.Offense;
    }

    public override void HandleKillEvent(Entity givenEntity)
    {
        if (givenEntity != null && Random.value < freezeChance)
            FreezeEntity(givenEntity.transform.position);
    }

    private void FreezeEntity(Vector2 givenPosition)
    {
        FrostNova fNova = Globals.ChaosInst<FrostNova>(FrostNova.Prefab, null, givenPosition);

        fNova.Activate(givenPosition);
        // The nova's attack is tagged with FrostNovaWithOverdrive.skillID at level 1 in the
        // player's skill category.
        fNova.attack.SetAttackInfo(parentPlayer.skillCategory, FrostNovaWithOverdrive.skillID, 1);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(200, givenPosition);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, givenPosition + Vector2.up);
    }
}
