/*
 * A lightning spear that stays inert until Flying mode turns on its attack box and wall collider,
 * while a pooled lightning aura follows the wall collider's transform. Every entity collision from
 * the attack box goes to HandleEntityCollision. The first hit switches to Ricochet mode, which
 * hides the sprite and light, stops the aura, makes the spear ignore reflect, negate and
 * projectile collisions, and raises its speed. Each later hit draws a lightning line from the
 * previous target to the new one, and the first of those later hits raises the attack level once.
 */
using UnityEngine;

public class ShockSpear : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/ShockSpear.prefab"));
        }
    }

    /// <summary>
    /// Holds the hurt box position of the most recent target, which is where the next lightning
    /// line starts.
    /// </summary>
    private Vector2 targetHitPosition = Vector2.zero;
    private Entity lastHitEntity;
    private bool targetHit;
    /// <summary>
    /// Ensures the attack level change happens at most once, however many entities the ricochet
    /// chains through.
    /// </summary>
    private bool ricochetCalled;
    private int ricochetAtkLevel;

    private ParticleEffect lightningEmitter;

    // called first
    public override void Start()
    {
        base.Start();
        attackBox.entityCollisionEventHandlers += HandleEntityCollision;

        // ricochet atks > main atk
        ricochetAtkLevel = attackBox.atkInfo.skillLevel + 1;

        // In Idle the attack box and wall collider are off, so the spear hits nothing until Flying
        // is set.
        SetMode ("Idle");

        lightningEmitter = PoolManager.GetPoolItem<ParticleEffect> ("LightningAuraEffect");
        lightningEmitter.reqFollowTrans = true;
        // Passing the wall collider's transform makes the aura follow the spear rather than
        // staying where it was spawned.
        lightningEmitter.Play (10, wallCollider.transform.position, null, null, wallCollider.transform);
    }

    // called second
    public override void ResetProjectile()
    {
        PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect").Emit (20, transform.position);
        SoundManager.PlayAudioWithDistance ("IonSpike", transform.position, null, 24f, -1f, 1f);
        base.ResetProjectile();
    }

    public void HandleEntityCollision(Entity hitEntity)
    {
        // if null, return
        if (hitEntity == null)
            return;

        if (!targetHit)
        {
            targetHit = true;
            SoundManager.PlayAudioWithDistance ("IonSpike", transform.position, null, 24f, -1f, 1.2f);
            SetMode ("Ricochet");
            projectileLight.SetActive (false);
            lastHitEntity = hitEntity;
            targetHitPosition = hitEntity.hurtBoxTransform.position;
            PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect").Emit (10, targetHitPosition);
        }
        else
        {
            // If the previous entity is null, the line starts from the stored position instead.
            if (lastHitEntity != null)
                targetHitPosition = lastHitEntity.hurtBoxTransform.position;

            PoolManager.GetPoolItem<SectionedTrailEmitter> ("LightningLine").Emit (targetHitPosition, hitEntity.hurtBoxTransform.position);

            lastHitEntity = hitEntity;
            targetHitPosition = hitEntity.hurtBoxTransform.position;
            PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect").Emit (10, targetHitPosition);

            if (!ricochetCalled)
            {
                ricochetCalled = true;
                // The level changes on the second entity hit, not the first, so the initial target
                // takes the unmodified attack.
                attackBox.ChangeAttackInfoLevel (ricochetAtkLevel);
            }
        }
    }

    /// <summary>
    /// An unrecognised mode string matches no case and changes nothing.
    /// </summary>
    public void SetMode(string mode = "Idle")
    {
        switch (mode)
        {
            case "Idle":
                attackBox.enabled = false;
                wallCollider.enabled = false;
                projectileSpriteRenderer.enabled = true;
                break;
            case "Flying":
                attackBox.enabled = true;
                wallCollider.enabled = true;
                projectileSpriteRenderer.enabled = true;
                break;
            case "Ricochet":
                // The attack box is left as it is, so a spear that is already flying keeps hitting
                // entities after the first hit.
                wallCollider.enabled = false;
                projectileSpriteRenderer.enabled = false;
                lightningEmitter.Stop ();

                ignoreReflect = ignoreNegate = ignoreProjectileCollisions = true;
                // For example, a speed of 20 becomes 25. The targetHit guard means
                // HandleEntityCollision applies this only once.
                moveSpeed *= 1.25f;
                break;
        }
    }
}
