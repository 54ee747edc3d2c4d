/*
 * A fire arrow projectile that leaves a small fireball explosion at its position when it resets.
 */
using UnityEngine;

public class FireArrow : Projectile
{
    static GameObject _prefab;
    public static GameObject Prefab
    { get { return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireArrow.prefab")); } }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        PoolManager.GetPoolItem<SmallFireballExplosion>().EmitSingle(position: transform.position);
    }
}
