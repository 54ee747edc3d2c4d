/*
 * Drives a spinning water tendril whose sprite and attack collider rotate together while an expand
 * timer runs, then hold at full length for an attack timer before retracting or ending.
 * FixedUpdate steps through these stages using expandStopwatch, attackStopwatch and the completion
 * flags, while Update ends chained tendrils whose parent object has died or vanished. When the
 * collider touches something, the tendril aims at it, stops spinning, and spawns a second tendril
 * at the target that follows it, so hits can pass from target to target. EndAttack is the single
 * exit path, and OnDestroy leaves a water trail toward the last locked target.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class CreepingTendril : MonoBehaviour
{
    // VARIABLES

    // References
    private static GameObject prefab;

    /// <summary>
    /// Loads the prefab from the bundle on first access and caches it in the static field for later
    /// spawns.
    /// </summary>
    public static GameObject Prefab 
	{
		get => prefab ?? 
        	(prefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/CreepingTendril.prefab"));
    }

    public bool isEmpowered;

    /// <summary>
    /// Length treated as full reach by the LockedOn clip: the distance to a hit target divided by
    /// this gives the clip's normalized start time.
    /// </summary>
    private float maxTendrilLen = 4f;
    public float maxAtkRange = 1f;
    private float attackWidth = 0.5f;

    public float expandDuration = 1f;
    public float attackDuration = 1f;
    public float rotationsPerSecond = 1.2f;
    public bool useRotation = true;
    public bool rotateClockwise = true;

    private Animator anim;
    private string prevAnimName = string.Empty;

    // References:
    [HideInInspector]
    public Attack attack;
    private Transform attackTrans;
    private AttackInfo attackInfo;
    private BoxCollider2D attackCollider;

    // Rotation tracking:
    private Vector2 initialRotationVec;
    /// <summary>
    /// Set by Initialize before Start runs; Start reads it in initial attack mode to choose the
    /// side or centered attack clip.
    /// </summary>
    private FacingDirection parentFacingDir;

    // Position tracking:
    private float distToTarget;
    /// <summary>
    /// Kept after lock-on so Update can keep replaying LockedOn at the same point while the tendril
    /// waits to be destroyed.
    /// </summary>
    private float lockOnNormalizedTime;
    private Vector3 targetPos;

    // Timing tracking:
    private ChaosQuickStopwatch expandStopwatch;
    private ChaosQuickStopwatch attackStopwatch;

    private bool expandComplete;
    private bool isExpanding;
    private bool attackComplete;

    private bool isFullyExtended;
    /// <summary>
    /// Set only by EndAttack; it blocks repeated ends, freezes FixedUpdate and makes Update hold
    /// the LockedOn pose.
    /// </summary>
    private bool queueEndAttack;

    /// <summary>
    /// In this mode the tendril skips the parent-health check, the Expanded clip and the water
    /// emitter, and ends right after its attack instead of retracting.
    /// </summary>
    public bool initialAttackMode;
    private CreepingTendril currentCT;

    // Size tracking:
    private float expandPercentage;
    private Vector2 atkSizeVector;
    private Vector2 atkOffsetVector;

    private Vector3 rotationVector;

    // Target tracking:
    [HideInInspector]
    public Transform followTrans;

    [HideInInspector]
    public GameObject parentObj;

    [HideInInspector]
    public Health parentHealth;

    [HideInInspector]
    public Vector3 followOffset;

    // Sprite references:
    private WaterDropEmitter waterDropEffect;
    public Transform waterEmitTrans;
    private Transform spriteTrans;

    // Scale tracking
    private float prevAnim;


	// UNITY
	private void Awake ()
    {
        // Awake finds the child transforms that Initialize uses, so Initialize can be called right
        // after instantiation, before Start.
        anim = GetComponent<Animator>();

        attackTrans = transform.Find("Attack");
        attack = attackTrans.GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<BoxCollider2D>();

        // Removing before adding keeps each handler from being attached twice to the same Attack.
        attack.attackCollisionEventHandlers -= OnTargetColHit;
        attack.attackCollisionEventHandlers += OnTargetColHit;

        attack.entityCollisionEventHandlers -= OnTargetEntHit;
        attack.entityCollisionEventHandlers += OnTargetEntHit;

        spriteTrans = transform.Find("Sprite");

    }

    private void Start()
    {
        if (isEmpowered)
        {
            // Empowered values are applied before the stopwatches and rotationVector are built
            // from them: 1.2 rotations per second becomes 2.04, and a 1 second attack becomes 1.5
            // seconds.
            rotationsPerSecond *= 1.7f;
            attackDuration *= 1.5f;
        }

        expandStopwatch = new ChaosQuickStopwatch(expandDuration);
        expandStopwatch.IsRunning = true;

        attackStopwatch = new ChaosQuickStopwatch(attackDuration);

        attackInfo = attack.atkInfo;

        atkSizeVector = new Vector2(attackWidth, 0.5f);
        atkOffsetVector = new Vector2(0, 0.25f);

        // Degrees per second around z, negative for clockwise: 1.2 rotations clockwise gives -432,
        // which FixedUpdate scales by the fixed step.
        rotationVector = new Vector3(0, 0, 
            rotationsPerSecond * (rotateClockwise ? -360 : 360));

        isExpanding = true;

        if (initialAttackMode)
        {
            if (parentFacingDir == FacingDirection.Right ||
                parentFacingDir == FacingDirection.Left)
            {
                PlayAnim("AttackRight");

                if (parentFacingDir == FacingDirection.Left)
                {
                    // Facing left mirrors the sprite on x and copies that scale to the attack
                    // child so the hitbox matches the flipped clip.
                    spriteTrans.localScale = new Vector3(-1, 1, 1);
                    attackTrans.localScale = spriteTrans.localScale;
                }
            }
            else
            {
                PlayAnim("Attack");
            }
            
            SoundManager.PlayAudioWithDistance("WaterArcBasic", null, transform);
        }
        else
        {
            PlayAnim("Expand");
            SoundManager.PlayAudioWithDistance("AquaPrisonImpact", null, transform);
        }
    }

    private void PlayAnim(string animName, float normalizedTime = 0f)
    {
        // These four clips have their playback speed adjusted against expandDuration; any other
        // clip runs at normal speed.
        if (animName == "Expand" || animName == "Retract" ||
            animName == "Attack" || animName == "AttackRight")
        {
            anim.AdjustAnimSpeed(animName, expandDuration);
        } 
        else
        {
            anim.speed = 1;
        }

        prevAnim = Time.time;
        prevAnimName = animName;
        // Layer -1 plays the first state found with that name, starting from the given normalized
        // time even if it is already playing.
        anim.Play(animName, -1, normalizedTime);
    }

    public void Initialize(Vector2 initialRotationVec, FacingDirection facingDir = FacingDirection.Neutral)
    {
        parentFacingDir = facingDir;
        
        this.initialRotationVec = initialRotationVec;
        // The sprite and attack child share the same local angles so the collider lines up with
        // the drawn tendril.
        spriteTrans.localEulerAngles = Globals.GetRotationVector(initialRotationVec);
        attackTrans.localEulerAngles = spriteTrans.localEulerAngles;
    }

    private void Update()
    {
        if (!initialAttackMode)
        {
            // A chained tendril lives only as long as the object it clings to; a missing object,
            // missing Health, or health at or below zero ends it with no delay.
            if (parentObj == null  || parentHealth == null || 
                parentHealth.CurrentHealthValue <= 0)
            {
                EndAttack(0);
            }
        }

        // After colliding with a target anim will be played here independently of expanding state
        if (queueEndAttack)
        {
            // Replayed each frame so the tendril holds the lock-on pose at its computed length
            // until the delayed Destroy runs.
            PlayAnim("LockedOn", lockOnNormalizedTime);
            return;
        }
    }

    private void FixedUpdate()
    {
        if (queueEndAttack) { return; }

        if (useRotation)
        {
            // Both children spin by the same amount per fixed step so the hitbox keeps matching
            // the sprite.
            spriteTrans.Rotate(rotationVector * Time.fixedDeltaTime);
            attackTrans.Rotate(rotationVector * Time.fixedDeltaTime); 
        }
        
        expandPercentage = expandStopwatch.TimePercentage;

        if (!isFullyExtended)
        {
            // Check if finished expanding:
            if (expandPercentage >= 1f)
            {
                isFullyExtended = true;
                // The hold phase starts only once expansion reaches 100 percent, and the return
                // below delays its first check to the next step.
                attackStopwatch.IsRunning = true; // Activate attack timer on fully extended
    
                if (!initialAttackMode)
                {
                    PlayAnim("Expanded");

                    if (!rotateClockwise)
                    {
                        spriteTrans.localScale = Globals.Vector3NegativeX;
                    }

                    // The pooled emitter follows waterEmitTrans and is stopped when the hold phase
                    // ends or in EndAttack.
                    waterDropEffect = PoolManager.GetPoolItem<WaterDropEmitter>();
                    waterDropEffect.followTransform = waterEmitTrans;
                    waterDropEffect.reqFollowTrans = true;
                    waterDropEffect.Play(
                        emissionRate: 24,
                        position: waterEmitTrans.position
                        );
                }
            }
            return;
        }

        if (!attackComplete)
        {
            if (!attackStopwatch.IsRunning) // If attack is complete
            {
                attackComplete = true;
    
                if (waterDropEffect != null)
                {
                    waterDropEffect.Stop();
                }
                    
                // Cleanup expanding state:
                isExpanding = false;
                // The expand timer is reused to time the retraction, and the last stage below ends
                // the tendril when its percentage reaches 1.
                expandStopwatch.IsRunning = true;
    
                if (!initialAttackMode) // if is expanding from the player 
                {
                    PlayAnim("Retract");
    
                    expandStopwatch.IsRunning = true; // reactivate timer based on retraction time to track eventual destroy
                }
                else
                {
                    EndAttack(0);
                }
            }
            return;
        }

        // if attacking is complete
        if (expandPercentage >= 1f)
        {
            EndAttack(0);
        }
        
    }
    
    private void LateUpdate()
    {
        if (followTrans != null)
        {
            transform.position = followTrans.position + followOffset;
        }
    }
    
    private void EndAttack(float giveDelay = 0.25f)
    {
        if (queueEndAttack) { return; }
        // Only an immediate end hides the sprite; the delayed end after a hit keeps the LockedOn
        // clip visible during the delay.
        if (giveDelay == 0) { PlayAnim("Hidden"); }
        queueEndAttack = true;
        // The collider is disabled at once so nothing more is hit while the delayed Destroy is
        // pending.
        attackCollider.enabled = false;

        if (waterDropEffect != null)
        {
            waterDropEffect.Stop();
        }

        Destroy(gameObject, giveDelay);
    }

    private void OnDestroy()
    {
        // Particle count is 8 per whole unit of locked distance: 2.7 units gives 8 * 2 = 16, and a
        // tendril that never locked on has distToTarget 0 and emits none.
        PoolManager.GetPoolItem<TrailEmitter>("WaterDropTrailEmitter").Emit(
            transform.position, 
            targetPos, 
            8 * (int)distToTarget
            );
    }

    #region Event handlers
    private void OnTargetColHit(UnityEngine.Collider2D givenCol)
    {
        if (givenCol == null || givenCol.gameObject == null)
        {
            return;
        }

        // The target is recorded before the queueEndAttack check, so even an ending tendril will
        // not hit it again, and the list is handed to the chained tendril.
        attack.ignoreTargetsList.Add(givenCol.gameObject.GetInstanceID());

        if (queueEndAttack) { return; }

        rotationVector = givenCol.transform.position - transform.position;
        rotationVector = rotationVector.normalized;

        // Subtracting the root's own angles makes the child's rotation point at the target in
        // world space.
        spriteTrans.localEulerAngles = 
            Globals.GetRotationVector(rotationVector) - transform.localEulerAngles;
        attackTrans.localEulerAngles = spriteTrans.localEulerAngles;

        useRotation = false;

        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
            particleCount: 14, 
            position: givenCol.transform.position, 
            overrides: WaterDropEmitter.LargeWaterExplosionOverride 
            );

        targetPos = givenCol.transform.position;
        
        distToTarget = Vector2.Distance(targetPos, transform.position);
        // Example: a target 3 units away with maxTendrilLen 4 gives 0.75; anything 4 or more units
        // away clamps to 1.
        lockOnNormalizedTime = Mathf.Clamp(distToTarget / maxTendrilLen, 0, 1);
        PlayAnim("LockedOn", lockOnNormalizedTime);

        if (isEmpowered)
        {
            // With empowerment the new tendril starts pointing back toward this one instead of
            // onward.
            rotationVector *= -1;
        }

        currentCT = Globals.ChaosInst<CreepingTendril>(
            CreepingTendril.Prefab, 
            transform.parent,
            targetPos
            ); 
        currentCT.attack.SetAttackInfo(attack.atkInfo);
        currentCT.attack.ignoreTargetsList = attack.ignoreTargetsList;
        currentCT.followTrans = givenCol.transform;
        // Each chained tendril spins opposite to the one that spawned it.
        currentCT.rotateClockwise = !rotateClockwise;

        currentCT.isEmpowered = isEmpowered;
        currentCT.Initialize(rotationVector);

        currentCT.parentObj = givenCol.gameObject;
        Entity targetEnt = givenCol.transform.GetComponentInParent<Entity>();

        if (targetEnt != null)
        {
            // Without an Entity on the target, parentHealth stays null and the new tendril's
            // Update ends it straight away.
            currentCT.parentHealth = targetEnt.health;
        }

        // The default 0.25 second delay lets the LockedOn pose show before this tendril is
        // destroyed.
        EndAttack();
    }

    private void OnTargetEntHit(Entity givenEnt)
    {
       if (givenEnt != null && givenEnt.dotManager != null)
        {
            givenEnt.dotManager.Add(new CreepingTendrilDotEffect(
                attackInfo.skillCategory,
                attackInfo.skillID,
                isEmpowered ? 3 : 2,
                givenEnt,
                attackInfo.entity
            ));
        }
    }

    #endregion
}
