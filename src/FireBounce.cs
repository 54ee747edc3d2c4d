/*
 * A fire projectile carried by a ThrownItem that hops forward bounceRange at a time, burning the
 * ground where it lands. Awake builds a separate circular attack box that follows a child
 * transform and also serves as the fall collider. Each landing runs ThrowToNextPosition, which
 * checks for pits, leaves effects, spends a bounce and throws again until the bounces run out.
 * Reset explodes, hides the attack box, unsubscribes from landings and detaches the bounce
 * particles.
 */
using UnityEngine;

public class FireBounce : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireBounce.prefab")); } }

    ThrownItem throwScript;
    Fall fall;

    Transform attackTrans;
    CircleCollider2D attackCol;
    public ParticleSystem bouncePartSys;
    public bool isEmpowered = false;
    public float bounceRange = 4;
    public int bounceCount = 4;
    bool attackStarted;

    public override void Awake()
    {
        base.Awake();

        throwScript = GetComponent<ThrownItem>();
        throwScript.spriteRenderer = projectileSpriteRenderer;
        throwScript.spriteRenderer.transform.Find("WallDetector").GetComponent<ProjectileWallDetector>().parentProjectile = this;

        attackTrans = transform.Find("AttackTrans");
        // The box is created beside the projectile rather than under it, and follows AttackTrans
        // through FollowTransform.
        attackBox = Globals.ChaosInst<Attack>(Attack.CirclePrefab, transform.parent, attackTrans.position);
        attackCol = attackBox.gameObject.GetComponent<CircleCollider2D>();
        attackCol.radius = 0.8f;
        attackBox.gameObject.AddComponent<FollowTransform>().followTransform = attackTrans;
        attackBox.attackCollisionEventHandlers += OnTargetHit;
        fall = GetComponent<Fall>();
        fall.fallCol = attackCol;
    }

    public override void Start()
    {
        SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, overrideVol: 0.2f, overridePitch: SoundManager.StandardPitchRange);
        if (moveVector.x > 0)
        {
            // Reverses the spin for rightward throws; this runs before base.Start.
            rotationsPerSecond *= -1;
        }

        base.Start();

        ThrowToNextPosition();
        throwScript.onLandingEventHandlers += ThrowToNextPosition;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (throwScript.throwComplete)
        {
            ThrowToNextPosition();
        }
    }

    public override void ResetProjectile()
    {
        CreateFireEffect();
        // A burn mark is left only when the current throw is over 85 percent complete, near its
        // landing.
        if (throwScript.PercentComplete > 0.85f)
        {
            CreateBurnEffect();
        }
        SoundManager.PlayAudioWithDistance("ImpactFire", (Vector2)transform.position);
        // Reparenting and deactivating the box stops it following the projectile and hitting after
        // reset.
        attackBox.transform.SetParent(transform);

        attackBox.gameObject.SetActive(false);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(particleCount: 3, position: transform.position + Vector3.up, overrides: SmokeEmitter.SmokeSmallOverride);

        base.ResetProjectile();
      
        throwScript.onLandingEventHandlers -= ThrowToNextPosition;

        if (bouncePartSys != null && bouncePartSys.gameObject != null)
        {
            // Detaching lets the bounce particles finish during the second before they are
            // destroyed.
            bouncePartSys.transform.SetParent(null);
            Destroy(bouncePartSys.gameObject, 1);
        }
    }

    public override void HandleWallCollision(Collider2D other)
    {
        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, projectileSpriteRenderer.transform.position, projectileSpriteRenderer.transform.position);

        ResetProjectile();
        HandleCollision(other);
    }

    void ThrowToNextPosition()
    {
        // The first call only launches the throw; the landing bookkeeping applies to later calls.
        if (attackStarted)
        {
            if (fall.CheckOnPit())
            {
                ResetProjectile();
                return;
            }
            CreateBurnEffect();
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(particleCount: 4, position: transform.position, overrides: SmokeEmitter.SmokeSmallOverride);
            bouncePartSys.Play();
            // With bounceCount 4, the first three landings throw again and the fourth resets, so
            // there are four throws and four burn marks in all.
            bounceCount--;
            if (bounceCount <= 0)
            {
                ResetProjectile();
                return;
            }
            SoundManager.PlayAudioWithDistance("FireArrowStart", (Vector2)transform.position, overridePitch: Random.Range(0.85f, 0.9f));
        }
        // The opening throw starts the sprite one unit up; later throws start at ground level.
        throwScript.spriteStartPosition = attackStarted ? Vector2.zero : Vector2.up;
        throwScript.ThrowToTargetVector(GetNextBouncePosition());
        throwScript.landedHeight = 0.35f;

        attackStarted = true;
    }

    Vector2 GetNextBouncePosition()
    {
        // The next landing lies bounceRange along moveVector from the current position; a unit
        // vector with range 4 gives a point 4 units ahead.
        return (Vector2)transform.position + moveVector * bounceRange;
    }

    void OnTargetHit(Collider2D other)
    {
        // Empowered projectiles explode and keep bouncing; others reset on their first hit.
        if (isEmpowered)
        {
            CreateFireEffect();
        }
        else
        {
            ResetProjectile();
        }
    }

    void CreateFireEffect()
    {
        FireExplosion.SpawnExplosion(projectileSpriteRenderer.transform.position, 1f, 1f);
    }

    void CreateBurnEffect()
    {
        BurnMark burnMark = PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect");
        burnMark.Activate(transform.position, BurnMark.BurnMarkType.Med, 1.25f);
    }
}
