/*
 * Boomerang fire projectile that swings out along an arc and then steers back to parentTrans. Each
 * FixedUpdate bends moveVector toward a blend of the launch direction and a side vector sweeping
 * between two bounds. After the first arc phase it reverses that reference direction and runs a
 * second phase through walls, one attack level higher. Once the fly stopwatch expires, Update
 * switches to returning, which steers toward the parent until the projectile is within snap
 * distance or the parent is gone.
 */
using Chaos;
using UnityEngine;

public class FlameReturner : Projectile
{
    private static GameObject prefab;

    public bool isEmpowered;

    public Transform parentTrans;

    public bool positiveArc;

    private float initMoveSpeed;

    private float finalMoveSpeed;

    public float arcBias = 0.5f;

    public float moveBias = 0.75f;

    public float returnBias = 0.25f;

    private bool arcSign;

    private float arcLerpValue;

    private Vector2 calcVector;

    private Vector2 prevVector;

    private Vector2 initMoveVector;

    private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(0f);

    private Vector2 rightBound;

    private Vector2 leftBound;

    private float roteAngle;

    private ParticleSystem firePartSys;

    private ParticleSystem.MainModule firePartSysMain;

    public Sprite largeSprite;

    public static GameObject Prefab
    {
        get
        {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/FlameReturner.prefab");
        }
    }

    public override void Awake()
    {
        base.Awake();
        firePartSys = transform.Find("FirePartSys").GetComponent<ParticleSystem>();
        // MainModule is a struct view onto the particle system, so setting properties on this
        // stored copy still changes the system.
        firePartSysMain = firePartSys.main;
    }

    public override void Start()
    {
        base.Start();

        InitArcVars();
        attackBox.attackCollisionEventHandlers += OnTargetHit;

        if (isEmpowered)
		{
            firePartSysMain.startSize = 1.1f;
            attackBox.gameObject.GetComponent<CircleCollider2D>().radius *= 1.25f;
            projectileSpriteRenderer.sprite = largeSprite;
        }

        SoundManager.PlayAudioWithDistance("FireArcStart", transform.position);
    }

    public override void Update()
    {
        // The base Update is not called. This method does its own lifetime check, return trigger,
        // knockback direction and sprite rotation.
        if (CheckMaxLifeTime()) return;

        if (ChaosStopwatch.Check(flyStopwatchID))
        {
            if (!boomerangReturning)
            {
                boomerangReturning = true;
            }

            if (parentTrans == null || Vector2.Distance(transform.position, parentTrans.position) < returningSnapDistance)
            {
                ResetProjectile();
                return;
            }
        }

        if (attackBox != null)
        {
            attackBox.knockbackOverwriteVector = moveVector;
        }

        transform.localEulerAngles = Globals.GetRotationVector(moveVector);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!boomerangReturning)
        {
            arcLerpValue = arcStopwatch.TimePercentage;

            // For an upward launch with bounds (-1,0) and (1,0), the side term sweeps from one
            // side to the other through zero at the midpoint, so the path curves around
            // initMoveVector. Adding to the old moveVector and normalising makes each turn
            // gradual.
            calcVector = (initMoveVector * moveBias) + (Vector2.Lerp(leftBound, rightBound, arcLerpValue) * arcBias);
            moveVector = (moveVector + calcVector).normalized;

            // Outbound, the speed falls from 1.5 times base to base. After the flip, the reversed
            // fraction makes it climb back to 1.5 times.
            moveSpeed = Mathf.Lerp(initMoveSpeed, finalMoveSpeed, arcSign ? 1f - arcLerpValue : arcLerpValue);

            // The flip happens once, when the first phase's timer fraction reaches 1. The timer
            // restarts, the reference direction reverses, and the bounds are rebuilt for it.
            if (!arcSign && arcLerpValue >= 1.0f)
            {
                arcSign = true;
                arcStopwatch.IsRunning = true;

                initMoveVector *= -1f;
                SetBounds(initMoveVector);

                goThroughWalls = true;
                attackBox.ChangeAttackInfoLevel(attackBox.atkInfo.skillLevel + 1);
            }
        }
        else
        {
            if (parentTrans != null)
            {
                // While returning, each step adds a pull of returnBias toward the parent. Speed
                // depends on how far that turns moveVector: no turn keeps 1.5 times base, 4
                // degrees or more drops to base, and 2 degrees gives 1.25 times.
                calcVector = (Vector2)((parentTrans.position - transform.position).normalized * returnBias);
                prevVector = moveVector;
                moveVector = (moveVector + calcVector).normalized;
                moveSpeed = Mathf.Lerp(initMoveSpeed, finalMoveSpeed, Mathf.Clamp01(Vector2.Angle(prevVector, moveVector) * 0.25f));
            }
        }
    }

    public override void ResetProjectile()
    {
        // The particle system is detached and left to play its final burst for half a second,
        // outliving the projectile.
        if (firePartSys != null && firePartSys.gameObject != null)
		{
            firePartSysMain.startSpeed = 5;
            firePartSys.Emit(5);
            firePartSys.Stop();
            firePartSys.transform.SetParent(null);
            Destroy(firePartSys.gameObject, 0.5f);
        }
        SoundManager.PlayAudioWithDistance("FireBlastODEnd", transform.position);
        base.ResetProjectile();
    }

    private void InitArcVars()
    {
        // Each arc phase uses 60% of flyTime. Speeds are fixed here from moveSpeed at Start, so
        // initMoveSpeed is 1.5 times that value.
        arcStopwatch.SetDelay(flyTime * 0.6f, false, true);

        initMoveSpeed = moveSpeed * 1.5f;
        finalMoveSpeed = moveSpeed;

        initMoveVector = moveVector;
        SetBounds(initMoveVector);
    }

	private void SetBounds(Vector2 givenVector)
	{
        // roteAngle is the angle from up to givenVector in radians, negated when x is positive.
        // The bounds are the unit vector at that angle and its opposite. For an upward
        // givenVector, roteAngle is 0, giving (1,0) and (-1,0), and positiveArc decides which of
        // the two is right.
        roteAngle = (Vector3.Angle(Vector3.up, givenVector) * Mathf.Deg2Rad) * (givenVector.x > 0f ? -1f : 1f);
        if (positiveArc)
		{
            rightBound = new Vector2(Mathf.Cos(roteAngle), Mathf.Sin(roteAngle)).normalized;
            roteAngle += Mathf.PI;
            leftBound = new Vector2(Mathf.Cos(roteAngle), Mathf.Sin(roteAngle)).normalized;
        }
		else
		{
            leftBound = new Vector2(Mathf.Cos(roteAngle), Mathf.Sin(roteAngle)).normalized;
            roteAngle += Mathf.PI;
            rightBound = new Vector2(Mathf.Cos(roteAngle), Mathf.Sin(roteAngle)).normalized;
        }
    }

    private void OnTargetHit(Collider2D col = null)
    {
        // Every attack collision adds a small explosion at the projectile.
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 5, 5);
    }
}
