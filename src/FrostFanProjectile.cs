/*
 * Ice projectile that carries a pooled snow emitter following it from Start. On reset it bursts
 * five icicle shards with a break sound, stops the snow and runs the base reset.
 */
using UnityEngine;

public class FrostFanProjectile : Projectile
{
    private static GameObject prefab;

    private ParticleEffect snowEffect;

    public static GameObject Prefab
    {
        get
        {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/FrostFanProjectile.prefab");
        }
    }

    public override void Start()
    {
        base.Start();

        snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
        snowEffect.reqFollowTrans = true;
        snowEffect.followTransform = transform;
        snowEffect.Play(15f, null, null, lifeTime, loop: true);
        SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    public override void ResetProjectile()
    {
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
                   .Emit(5, transform.position);
        SoundManager.PlayAudioWithDistance("IceExplode", transform.position);
        // The null check covers a reset that happens before Start has assigned the emitter.
        if (snowEffect != null)
        {
            snowEffect.Stop();
        }
        base.ResetProjectile();
    }
}
