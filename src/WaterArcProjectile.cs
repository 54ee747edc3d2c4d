/*
 * Moves a projectile along a curved path: its heading is targetVector plus a sideways offset that
 * sweeps between two opposite perpendicular bounds over arcRange / moveSpeed seconds.
 * positiveApproach reverses the sweep and mirrors the parent horizontally. A wall hit or reset
 * calls MarkProjectileForDestroy, which stops the stopwatches, freezes the body and plays an ice
 * burst or water explosion. From then on WaitForDestroy blocks Update and FixedUpdate until the
 * wall was hit or the parent's animation has played, then runs the base reset and destroys the
 * parent object.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class WaterArcProjectile : Projectile {
    public Vector3 spawnPos;
    public bool positiveApproach = true;
    public Vector2 targetVector;
    public float arcRange;
    public SortSpriteLayer sortSpriteLayer;
    [HideInInspector] public bool isEmpowered;

    private bool markForDestroy;
    private bool hitWall;

    private int targetStopwatchID;
    private float timePercentage;
    private Vector2 initMoveVector;
    /// <summary>
    /// Length of the sideways offset added to the unit target direction.
    /// </summary>
    private float accuracyOffset = 0.707f;
    private Vector2 lerpExtVector;

    private float initTimeToTarget;
    private float rotationalAngle;
    private Vector2 rightBound;
    private Vector2 leftBound;
    private Vector3 parentScale;

    private int waterDropEffectTimer = -1;
    private float waterDropInterval = 0.1f;
    private string burstSkillID = "WaterBurstBasic";

    private static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterArc.prefab"); }
    }

    public override void Awake() {
        base.Awake();

        // Sorting, sprite and renderer come from the parent hierarchy rather than this object.
        sortSpriteLayer = transform.parent.GetComponentInChildren<SortSpriteLayer>();
        projectileSprite = transform.parent.Find("ProjectileSprite").gameObject; //sets back to game object sprite which shouldn't be used
        projectileSpriteRenderer = projectileSprite.GetComponent<SpriteRenderer>();
    }

    public override void Start() {
        base.Start();

        parentScale = transform.parent.localScale;
        anim = GetComponentInParent<Animator>();

        // Mirrors the parent on x so the visuals match the reversed sweep.
        if (!positiveApproach) {
            parentScale.x *= -1;
            transform.parent.localScale = parentScale;
        }

        initMoveVector = targetVector;
        // A floor of 1 keeps the time to target finite; arcRange 10 at speed 20 gives 0.5 seconds.
        moveSpeed = Mathf.Max(1, moveSpeed);
        initTimeToTarget = arcRange / moveSpeed;

        targetStopwatchID = ChaosStopwatch.Begin(initTimeToTarget);
        // Angle from up in radians, negated for rightward targets; target (1,0) gives -π/2, so
        // rightBound is (0,-1) and leftBound (0,1), both perpendicular to the target.
        rotationalAngle = Vector3.Angle(Vector3.up, initMoveVector) * Mathf.Deg2Rad * (initMoveVector.x > 0 ? -1f : 1f); // clockwise rotation

        rightBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));
        leftBound = new Vector2(Mathf.Cos(rotationalAngle + Mathf.PI), Mathf.Sin(rotationalAngle + Mathf.PI));

        if (!isEmpowered) {
            waterDropEffectTimer = ChaosStopwatch.Begin(waterDropInterval);
        }
    }

    public bool WaitForDestroy() {
        if (markForDestroy) {
            // A wall hit destroys at once; otherwise destruction waits for the animation to
            // finish.
            if (hitWall || anim.AnimPlayed()) {
                base.ResetProjectile();
                Destroy(transform.parent.gameObject);
            }

            // Returns true while destruction is pending so both update loops skip everything else.
            return true;
        }

        return false;
    }

    public override void FixedUpdate() {
        if (WaitForDestroy()) {
            return;
        }

        base.FixedUpdate();
    }

    public override void Update() {
        if (WaitForDestroy()) {
            return;
        }

        // Once the sweep reaches 100% the heading stops changing and the projectile continues
        // along its last direction.
        if (timePercentage < 1f) {
            timePercentage = ChaosStopwatch.GetTimePercentage(targetStopwatchID);
            // At the midpoint the offset is zero, so the projectile heads straight along
            // targetVector; at the ends it is bent fully to one side.
            lerpExtVector = accuracyOffset * Vector2.Lerp(rightBound, leftBound, positiveApproach ? timePercentage : 1 - timePercentage);
            moveVector = (initMoveVector + lerpExtVector).normalized;
        }

        base.Update();

        if (attackBox != null) {
            // Knockback follows the current heading along the arc.
            attackBox.knockbackOverwriteVector = moveVector;
        }

        // Non-empowered arcs drop water every 0.1 seconds by restarting the one-shot timer.
        if (!isEmpowered && ChaosStopwatch.Check(waterDropEffectTimer)) {
            waterDropEffectTimer = ChaosStopwatch.Begin(waterDropInterval);
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(2, transform.position);
        }
    }

    public override void HandleWallCollision(Collider2D other) {
        hitWall = true;
        MarkProjectileForDestroy();
        base.HandleWallCollision(other);
    }

    public override void ResetProjectile() {
        // Further resets after the first mark are ignored, so the burst effects play only once.
        if (hitWall || markForDestroy) {
            return;
        }

        MarkProjectileForDestroy();
    }

    public void MarkProjectileForDestroy() {
        //must not use base.ResetProjectile()
        ChaosStopwatch.Stop(flyStopwatchID);
        ChaosStopwatch.Stop(lifeStopwatchID);
        markForDestroy = true;
        flagForReset = false;
        forcedReturn = false;
        rigidbody2D.velocity = Vector3.zero;

        if (isEmpowered) {
            IceBurst.CreateBurst(transform.position, attackBox.atkInfo.skillCategory, burstSkillID);

            PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(8, transform.position, ParticleEffectOverrides.Radius2p5);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(5, transform.position);
            SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        } else {
            PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
            SoundManager.PlayAudioWithDistance("WaterExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }
}
