/*
 * A fire projectile that weaves from side to side while keeping its initial heading. Start builds
 * two unit vectors perpendicular to the heading and a stopwatch timed from arcRange and speed.
 * Each FixedUpdate blends between those vectors by the stopwatch's progress, adds the result to
 * the heading, and reverses the sweep each time the stopwatch stops. Hits and resets spawn fire
 * explosions, and on reset the trail emitter is detached so its particles can fade.
 */
using UnityEngine;


public class FireArc : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireArc.prefab")); } }

    [HideInInspector]
    public Vector2 targetVector;
    [HideInInspector]
    public float arcRange = 5;
    [HideInInspector]
    public bool positiveApproach = true; //Determines direction/side of player arc heads towards.
    [HideInInspector]
    public float accuracyOffset = 0.707f;

    ChaosQuickStopwatch arcStopwatch;
    ChaosQuickStopwatch wallStopwatch = new ChaosQuickStopwatch(0.25f);

    Vector2 initMoveVector;
    Vector2 lerpExtVector;
    float rotationalAngle;
    Vector2 rightBound;
    Vector2 leftBound;
    ParticleSystem flameTrailPartSys;

    public override void Awake()
    {
        base.Awake();
        flameTrailPartSys = transform.Find("FireTrailEmitter").GetComponent<ParticleSystem>();
    }

    public override void Start()
    {
        base.Start();

        initMoveVector = targetVector;
        // Keeping speed at 1 or more means the arc delay below never divides by zero or by a
        // negative speed. For example, range 5 at speed 10 gives a 0.5 second sweep.
        moveSpeed = Mathf.Max(1f, moveSpeed);

        arcStopwatch = new ChaosQuickStopwatch(newDelay: arcRange / moveSpeed);
        // This is the signed angle from up, negative for rightward headings. An upward heading
        // gives 0, so rightBound is (1,0) and leftBound is (-1,0), both perpendicular to it.
        rotationalAngle = Vector3.Angle(Vector3.up, initMoveVector) * Mathf.Deg2Rad * (initMoveVector.x > 0 ? -1 : 1);
        rightBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));
        rotationalAngle += Mathf.PI;
        leftBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));

        FlipSprite(initMoveVector);
        attackBox.entityCollisionEventHandlers += OnTargetHit;
        SoundManager.PlayAudioWithDistance("FireArcStart", originTrans: transform, overridePitch: SoundManager.StandardPitchRange);
        // Passing through walls, if enabled, lasts only for this 0.25 second stopwatch; Update
        // then clears it.
        wallStopwatch.IsRunning = goThroughWalls;

    }

    public override void Update()
    {
        base.Update();
        if (goThroughWalls && !wallStopwatch.IsRunning)
        {
            goThroughWalls = false;
        }
    }

    public override void FixedUpdate()
    {
        if (!arcStopwatch.IsRunning)
        {
            // Each time a sweep ends, the direction flips and the stopwatch restarts, so the path
            // swings back across.
            positiveApproach = !positiveApproach;
            arcStopwatch.IsRunning = true;
        }

        // With heading (0,1) at the start of a sweep, the offset is 0.707 × (1,0), so the move
        // vector leans about 35 degrees right. At the midpoint the offset is zero. The lean is
        // relative to the heading's length.
        lerpExtVector = accuracyOffset * Vector2.Lerp(rightBound, leftBound, positiveApproach ? arcStopwatch.TimePercentage : 1 - arcStopwatch.TimePercentage);
        moveVector = (initMoveVector + lerpExtVector).normalized;

        base.FixedUpdate();
        transform.localEulerAngles = Globals.GetRotationVector(moveVector);

        if (attackBox != null)
        {
            attackBox.knockbackOverwriteVector = moveVector;
        }
    }

    void OnTargetHit(Entity hitEnt)
    {
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f);
    }

    public override void ResetProjectile()
    {
        if (flameTrailPartSys != null)
        {
            // Moving the trail out of the projectile keeps its particles alive for the second
            // before it is destroyed.
            flameTrailPartSys.transform.SetParent(transform.parent);
            flameTrailPartSys.Stop();
            Destroy(flameTrailPartSys.gameObject, 1f);
        }
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f);
        SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);

        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, transform.position + (Vector3)(moveVector * 0.5f));
        base.ResetProjectile();
    }

    public override bool OnReflect(Vector2 reflectedMoveVector, float damageMod)
    {
        if (base.OnReflect(reflectedMoveVector.normalized, damageMod) == false)
        {
            return false;
        }

        // The arc continues around the new heading rather than the original one.
        initMoveVector = reflectedMoveVector.normalized;
        FlipSprite(initMoveVector);
        return true;
    }

    public void FlipSprite(Vector2 givenVector)
    {
        if (givenVector.x < 0)
        {
            // The positive-scale check stops repeat calls from flipping the sprite back.
            if (projectileSprite.transform.localScale.y > 0)
            {
                Vector3 pscale = projectileSprite.transform.localScale;
                pscale.y *= -1;
                projectileSprite.transform.localScale = pscale;
            }
        }
    }

}
