/*
 * Runs a pair of linked void portals. The main instance, in CreateExitVS, spawns a second non-main
 * exit from the same prefab, throws it toward targetPosition, and shares one open stopwatch with
 * it. Entities the main's attack hits are moved to the exit's position. While waiting, the exit
 * stretches a link sprite back to the main. When the shared stopwatch expires, each instance
 * queues detonation once in FixedUpdate; the main waits for its exit to land first. The main then
 * plays Open, while the exit plays MarkerOpen and can spawn a ChaosPillar.
 */
using Chaos;
using UnityEngine;

public class VoidShift : ThrownItem
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VoidShift.prefab"));
        }
    }

    [HideInInspector] public Attack attack;
    private Collider2D attackCollider;

    [HideInInspector] public float openTime = 2f;

    [HideInInspector] public Transform followTrans;

    public Vector3 throwStartPos;

    public bool isMain;
    private int openStopwatchID;

    // order
    [HideInInspector] public bool detonateQueued = false;
    [HideInInspector] public bool exitDetonateQueued = false;

    // chaos pillar
    private int pillarHitCount = 10;
    /// <summary>
    /// The hit count is copied to the exit in CreateExitVS and later becomes the pillar's
    /// maxHitCount; the interval becomes its hitInterval.
    /// </summary>
    private float pillarHitInterval = 0.1f;

    // area effect reference
    [HideInInspector] public VoidShift exitVS = null;

    public bool spawnChaosPillar = true;

    /// <summary>
    /// Holds the destination of the most recent teleport.
    /// </summary>
    private Vector2 exitPosition;

    // content
    private ParticleEffect blobChargeEffect;

    // link
    public Transform linkSpriteTrans;
    public SpriteRenderer linkSprite;
    public SpriteRenderer linkOriginSprite;
    private Transform mainTrans;
    public VoidShift mainVS = null;

    /// <summary>
    /// Set in OnLanding; the main's FixedUpdate will not detonate until its exit reports true here.
    /// </summary>
    public bool landed = false;
    private bool exitVSCreated = false;

    public float RemainingTime
    {
        get
        {
            return ChaosStopwatch.GetRemainingTime(openStopwatchID);
        }
    }

    /// <summary>
    /// Keeps both instances on the same stopwatch, so an expiry or stop applies to the pair
    /// together.
    /// </summary>
    public int OpenStopwatchID
    {
        set
        {
            openStopwatchID = value;
            if (exitVS != null)
                exitVS.openStopwatchID = value;
        }
    }

    public override void Awake()
    {
        base.Awake();

        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<Collider2D>();
    }

    public override void Start()
    {
        base.Start();

        if (!isMain)
            return;

        // Removing before adding leaves exactly one subscription even if the handler was already
        // attached.
        attack.entityCollisionEventHandlers -= new Attack.EntityCollisionEventHandler(OnTargetHit);
        attack.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(OnTargetHit);

        // Skipped when CreateExitVS already ran before Start.
        if (!exitVSCreated)
            CreateExitVS();

        SoundManager.PlayAudioWithDistance("ChaosBeamStart", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    public void CreateExitVS()
    {
        if (!isMain)
            return;

        // Mark Exit Vs created, in case early intervention
        exitVSCreated = true;

        // Create the exit vs, reference the openTime value
        openStopwatchID = ChaosStopwatch.Begin(openTime);
        // isMain is cleared right after instantiation, before the copy's Start runs, so the copy
        // neither subscribes OnTargetHit nor makes an exit of its own.
        exitVS = Globals.ChaosInst<VoidShift>(Prefab, transform.parent, throwStartPos);
        exitVS.isMain = false;
        exitVS.anim.Play("MarkerThrow");
        exitVS.attack.SetAttackInfo(attack.atkInfo);
        // The exit copies the main's attack info, then raises it to level 2.
        exitVS.attack.ChangeAttackInfoLevel(2);
        exitVS.openStopwatchID = openStopwatchID;
        exitVS.pillarHitCount = pillarHitCount;
        // Uses the targetPosition held by this main instance, so the exit flies from throwStartPos
        // to the main's target.
        exitVS.ThrowToTargetVector(targetPosition);
        exitVS.mainTrans = transform;

        exitVS.spawnChaosPillar = spawnChaosPillar;
        exitVS.mainVS = this;
    }

    public override void OnLanding()
    {
        base.OnLanding();
        landed = true;

        if (!detonateQueued)
        {
            // A 0.125-radius overlap with the pit layer picks MarkerIdle; otherwise MarkerIdleAir
            // plays.
            if (Globals.CheckCircle(transform.position, 0.125f, ChaosCollisions.layerPit))
                anim.Play("MarkerIdle");
            else
                anim.Play("MarkerIdleAir");

            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, transform.position);
            SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position);
            CameraController.ShakeCamera(0.5f);

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1f, -1f, transform.position);
            SoundManager.PlayAudioWithDistance("Thud", transform.position);

            linkSprite.enabled = true;
            // Needs mainVS, which CreateExitVS assigns only on the exit instance.
            mainVS.linkOriginSprite.enabled = true;
        }
    }

    public override void Update()
    {
        base.Update();

        if (isMain)
            return;

        if (!detonateQueued)
        {
            // Near the end of the throw (90% to 100%) the marker idle plays; once complete, the
            // link is redrawn every frame.
            if (PercentComplete >= 0.9f && PercentComplete < 1f)
                anim.Play("MarkerIdle");
            else if (PercentComplete >= 1f)
            {
                Vector3 normalVector = (mainTrans.position - transform.position).normalized;
                float dist = Vector2.Distance(mainTrans.position, transform.position);

                // Example: with the main 3 units away, the link is 0.125 wide and 3 long, rotated
                // along the direction, and centred 1.5 units toward the main.
                linkSpriteTrans.localScale = new Vector3(0.125f, dist, 1f);
                linkSpriteTrans.localEulerAngles = Globals.GetRotationVector(normalVector);
                linkSpriteTrans.localPosition = normalVector * dist * 0.5f;
            }
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // dont continue if already detonated
        if (detonateQueued || !ChaosStopwatch.Check(openStopwatchID) || (exitVS != null && !exitVS.landed))
            return;

        // detonate
        detonateQueued = true;
        // Reached once per instance. The exit has no exitVS, so it waits only on the stopwatch;
        // the main also waits for its exit to land.
        linkSprite.enabled = false;
        linkOriginSprite.enabled = false;

        // stop following
        followTrans = null;

        if (isMain)
            anim.Play("Open");
        else
        {
            spriteRenderer.sortingLayerName = "Default";
            anim.Play("MarkerOpen");
            SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, overridePitch: Random.Range(1.1f, 1.2f));

            if (spawnChaosPillar)
                CreateChaosPillar();
        }
    }

    private void LateUpdate()
    {
        // Snapping in LateUpdate places the object after other updates have moved the followed
        // transform.
        if (followTrans != null)
            transform.position = followTrans.position;
    }

    /// <summary>
    /// Moves any targets that got hit by this OBE to the end OBE.
    /// </summary>
    private void OnTargetHit(Entity givenEnt)
    {
        // only activate this event if exit dest exists
        if (exitVS == null || givenEnt == null || givenEnt.health == null || givenEnt.health.ignoreGrab)
            return;

        // Both the transform and the rigidbody are moved, so the physics body also ends at the
        // exit.
        exitPosition = exitVS.transform.position;
        givenEnt.transform.position = exitPosition;
        if (givenEnt.rigidbody2D != null)
            givenEnt.rigidbody2D.MovePosition(exitPosition);
    }

    private void CreateChaosPillar()
    {
        // make Chaos Pillar appear on destination
        ChaosPillar cp = Globals.ChaosInst<ChaosPillar>(ChaosPillar.Prefab, transform.parent, transform.position);
        cp.attack.SetAttackInfo(attack.atkInfo);
        cp.finalAttackLevel = 2;
        // The pillar reuses this attack's info and receives the pillar hit count and interval.
        cp.maxHitCount = pillarHitCount;
        cp.hitInterval = pillarHitInterval;
        cp.readyTime = 0.25f;
        cp.useCastCircle = false;
        cp.playSFXOnInterval = true;
    }

    public void FlipAttackCollider()
    {
        if (!isMain)
            return;

        // Each call inverts the collider's current state, and only the main instance does
        // anything.
        if (attackCollider != null)
            attackCollider.enabled = !attackCollider.enabled;

        if (blobChargeEffect != null)
        {
            blobChargeEffect.Stop();
            blobChargeEffect = null;
        }
    }

    public void Detonate()
    {
        // Stops the open stopwatch early. The main forwards the call to its exit, which holds the
        // same stopwatch ID.
        ChaosStopwatch.Stop(openStopwatchID);

        if (isMain && exitVS != null)
            exitVS.Detonate();
    }
}
