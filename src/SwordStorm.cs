/*
 * A sword that orbits trackTrans through its Movement component, pointing outward and pushing hit
 * targets outward, with a snow effect and a looping sound. Every attack collision counts as a hit,
 * and the seventh triggers ResetProjectile. An empowered sword's first reset does not end it:
 * tracking stops and the sword flies off along its last pointing direction at high speed with wall
 * collisions restored. Its next reset, or any reset of a non-empowered sword, stops the effects
 * and finishes the projectile with a shatter.
 */
using UnityEngine;

public class SwordStorm : Projectile
{
    private static GameObject prefab = null;

    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/SwordStorm.prefab"));
        }
    }

    /// Component fields
    private ParticleEffect snowEffect;
    [HideInInspector]
    public Movement movement;

    /// Connection fields
    [HideInInspector]
    public Transform trackTrans;

    /// Calculation fields
    private int hitCount;
    private Vector3 pointingVector;

    /// Capability fields
    public bool isEmpowered = false;
    private bool isReleased;
    /// <summary>
    /// Static, so one loop source is shared by every SwordStorm instance; Update only starts a new
    /// one when none is playing.
    /// </summary>
    private static AudioSource swordAudioSource;

    /// Constant fields
    private int maxHitCount = 7;


    public override void Awake()
    {
        base.Awake();

        movement = GetComponent<Movement>();
        // Registered in Awake, so hits are counted from the very first collision.
        attackBox.attackCollisionEventHandlers += IncrementHitCounter;
    }

    public override void Start()
    {
        base.Start();
        
        snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
        snowEffect.reqFollowTrans = true;
        snowEffect.followTransform = transform;
        // Normalised, so the offset has length 1 whatever the 1.5 distance used to build it.
        snowEffect.followOffset = (transform.position
                                  - transform.TransformPoint(transform.localPosition + Vector3.up * 1.5f))
                                  .normalized;
        snowEffect.Play(2f, null, null, lifeTime);
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // Once released, or with nothing to track, orbiting and aiming stop and only the base
        // update runs.
        if (trackTrans == null || isReleased)
            return;

        // Orbiting motion
        movement.OrbitTarget(trackTrans.position, true);

        // Normalized pointing Vector
        pointingVector = (transform.position-trackTrans.position).normalized;

        // Rotation
        transform.localEulerAngles = Globals.GetRotationVector(pointingVector);
        // Knockback follows the outward direction from the tracked centre, so hit targets are
        // pushed away from it.
        attackBox.knockbackOverwriteVector = pointingVector;

        // Audio
        if (swordAudioSource == null || !swordAudioSource.isPlaying) 
            swordAudioSource = SoundManager.PlayAudioWithDistance ("SwordStorm", originTrans: transform);
    }

    private void IncrementHitCounter(Collider2D col)
    {
        // Counting continues after an empowered release: the 7th hit releases the sword, and the
        // 8th (8 >= 7) resets it for good.
        if (++hitCount >= maxHitCount)
            ResetProjectile();
    }

    public override void ResetProjectile()
    {
        if (isEmpowered && !isReleased)
        {
            // Remove Tracking mechanics
            isReleased = true;

            // The release flight lasts 0.25, and flyTime is assigned before the refresh that
            // follows.
            flyTime = 0.25f;
            RefreshFlightTime (false);

            moveSpeed = 32f;
            // Uses the direction from the last orbiting Update, so the sword launches straight
            // outward from the tracked centre.
            moveVector = pointingVector;

            goThroughWalls = false;
            wallCollider.enabled = true;

            ignoreReflect = ignoreNegate = ignoreProjectileCollisions = false;

            // Emit particles
            snowEffect.Play (25f, null, ParticleEffectOverrides.RadiusOne, flyTime);
        }
        else
        {
            // Null-checked because a reset can come before Start has fetched the effect.
            if (snowEffect != null)
                snowEffect.Stop ();

            base.ResetProjectile ();
            PoolManager.GetPoolItem<ParticleEffect> ("IcicleBreakEffect").Emit (10, transform.position);
            SoundManager.PlayAudioWithDistance ("Shatter", transform.position, null, 24f, -1f, 1f);

            // The source is shared, so this also stops the loop that other swords are relying on.
            if (swordAudioSource != null && swordAudioSource.isPlaying)
                swordAudioSource.Stop ();
        }
    }
}
