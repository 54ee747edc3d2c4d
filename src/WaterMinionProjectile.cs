/*
 * A plain water projectile whose prefab is loaded once and cached; on reset it splashes and plays
 * an explosion sound at its position, then runs the base reset.
 */
using UnityEngine;

public class WaterMinionProjectile : Projectile
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get(@"Assets/Prefabs/Projectiles/WaterMinionProjectile.prefab"));
        }
    }

    public override void ResetProjectile()
    {
        PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
        SoundManager.PlayAudioWithDistance("WaterExplode", transform.position);
        base.ResetProjectile();
    }
}
