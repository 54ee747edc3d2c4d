/*
 * On reset, an Earth pellet leaves two rock debris bursts at its position: one using the slow
 * small-circle explosion override, and one using the shorter start-lifetime override.
 */
using UnityEngine;

public class EarthPellet : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthPellet.prefab")); } }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        PoolManager.GetPoolItem<RockDebrisEmitter>()
            .EmitSingle(1, transform.position, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
        PoolManager.GetPoolItem<RockDebrisEmitter>()
            .EmitSingle(1, transform.position, ParticleEffectOverrides.StartLifeTime0p15);
    }
}
