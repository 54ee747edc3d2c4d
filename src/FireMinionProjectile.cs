/*
 * Fire projectile that trails a looping pooled smoke emitter from Start and turns into a fire
 * explosion when it resets. ResetProjectile stops the smoke and motion, hides the sprite and
 * colliders, and sets destroyQueued. After that, Update and FixedUpdate skip the base logic until
 * the object is destroyed half a second later.
 */
using UnityEngine;
using Chaos;

public class FireMinionProjectile : Projectile
{
    private static GameObject prefab;
    private ParticleEffect smokeEmitter;
    private bool destroyQueued;

    public static GameObject Prefab
    {
        get
        {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/FireMinionProjectile.prefab");
        }
    }

    public override void Start()
    {
        base.Start();

        smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
        smokeEmitter.followTransform = transform;
        smokeEmitter.transform.position = transform.position;
        smokeEmitter.Play(emissionRate: 50f, loop: true);

        SoundManager.PlayAudioWithDistance("FireChargeup", originTrans: transform, overridePitch: SoundManager.StandardPitchRange);
    }

    public override void Update()
    {
        // Once destruction is queued, the base per-frame logic no longer runs, so the hidden
        // projectile stays still for its remaining half second.
        if (destroyQueued) return;
        base.Update();
    }

    public override void FixedUpdate()
    {
        if (destroyQueued) return;
        base.FixedUpdate();
    }

    public override void ResetProjectile()
    {
        // Guarded so that a second reset during the destroy delay spawns no second explosion or
        // sound.
        if (destroyQueued) return;
        smokeEmitter.Stop();
        destroyQueued = true;
        rigidbody2D.velocity = Vector2.zero;
        projectileSpriteRenderer.enabled = false;
        attackBox.gameObject.SetActive(false);
        wallCollider.gameObject.SetActive(false);
        FireExplosion.SpawnExplosion(transform.position, 0.25f, 0.5f, 6, 8);
        SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, loop: false, overridePitch: SoundManager.StandardPitchRange);
        Destroy(gameObject, 0.5f);
    }
}
