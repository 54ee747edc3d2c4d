/*
 * Runs a summoned wall that appears after a cast delay, starts out rooted, and can then be struck
 * and launched into other things as a moving attack. Start begins three timers (life, root, cast),
 * and Update waits on the cast timer before it shows the wall and adds it to the shared static
 * list. While the wall is rooted, hits are ignored. Once it is free, the Hurt state hands each hit
 * to WallStruck, which launches the wall. HandleDecay then scales the wall's damage with its
 * current speed, and OnImpact breaks or slows the wall. Near the end of its life the wall can arm
 * an explosion and then enter Dead.
 */
using Chaos;
using Chaos.ListExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KnockbackWall : Destructible
{
    private static GameObject prefab;
    /// <summary>
    /// The prefab is loaded on first access through the null-coalescing assignment and cached in
    /// the static field after that.
    /// </summary>
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/KnockbackWall.prefab"));
    /// <summary>
    /// Created by the first Awake, this list only gains a wall once its cast finishes. HandleDecay
    /// or Break removes the wall again.
    /// </summary>
    public static List<KnockbackWall> knockbackWallList;
    /// <summary>
    /// These scratch fields are static and shared by every caller of GetClosestWall, so they only
    /// hold meaningful values during a call.
    /// </summary>
    private static float closestDist;
    private static float currentDist;
    private static KnockbackWall closestWall;
    /// <summary>
    /// Returns the nearest unclaimed wall within range and claims it, so the next caller skips it
    /// while the claim lasts. It returns null if the list was never created, if range is zero or
    /// less, or if no wall qualifies. Distance is taken in XY only, because Vector2 drops z. The
    /// strict less-than means that on a tie the earlier wall in the list wins. For example, with
    /// walls at distances 3 and 5 and a range of 4, the wall at 3 is picked; with a range of 2, the
    /// result is null.
    /// </summary>
    public static KnockbackWall GetClosestWall(Vector3 position, float range)
    {
        if (knockbackWallList == null || range <= 0f)
            return null;

        // The starting value of 9999 lets the first in-range wall replace it.
        closestDist = 9999f;
        currentDist = 0f;
        closestWall = null;
        knockbackWallList.RemoveNullValues();
        foreach(var wall in knockbackWallList)
        {
            if (wall.wallClaimed)
                continue;
            currentDist = Vector2.Distance(position, wall.transform.position);
            if(currentDist <= range && currentDist < closestDist)
            {
                closestDist = currentDist;
                closestWall = wall;
            }
        }
        if (closestWall == null)
            return null;

        // StartCoroutine runs the coroutine up to its first yield at once, so wallClaimed is
        // already true when the wall is returned.
        closestWall.ClaimWall();
        return closestWall;
    }
    public static string skillID = "KnockbackWall";
    private static string explosionSkillID = "EarthExplosion";

    /// <summary>
    /// Both timers start in Start, so the root time includes the cast delay. With the defaults
    /// (cast 0.5, root 2), the wall stays rooted for about 1.5 seconds after it appears.
    /// </summary>
    [HideInInspector]public int lifeStopwatchID;
    private int rootStopwatchID;
    public float lifeTime = 20f;
    public float rootTime = 2f;

    /// <summary>
    /// WallStruck replaces this with the striking attack's category, and the later explosion reuses
    /// it.
    /// </summary>
    private string currentSkillCategory = "EnemyScaled";
    private string currentSkillID = "KnockbackWall";
    public Vector3 lastPos;
    public Vector3 lastFloorCrackPos;

    private bool isMoving;
    /// <summary>
    /// Rooting makes the rigidbody kinematic, so physics cannot push a rooted wall.
    /// </summary>
    public bool IsRooted
    {
        get => isRooted;
        set
        {
            isRooted = value;
            rigidbody2D.isKinematic = value;
        }
    }
    private bool isRooted;

    private DustEmitter dustEmitter;
    private SpriteRenderer rootSprite;
    private SpriteRenderer wallSprite;
    /// <summary>
    /// WallStruck clamps the launch force into the range 100 to 1000 and uses 100 when no positive
    /// force is given.
    /// </summary>
    private const float minForce = 100f;
    private const float maxForce = 1000f;
    private const float defaultForce = 100f;
    private float currentMagnitude;
    /// <summary>
    /// Once speed falls to this value or below, HandleDecay stops treating the wall as moving.
    /// </summary>
    private float minMagnitudeForDmg = 1f;
    /// <summary>
    /// Speed measured right after launch, used as the baseline for scaling damage.
    /// </summary>
    private float initMagnitude = 1f;
    private float initDamage;

    [HideInInspector]public float castTime = 0.5f;
    private int castStopwatchID;
    private bool summoned;
    private bool removedFromList;
    private CastingCircle castingCircle;
    public bool showCastingCircle = true;
    /// <summary>
    /// Switches the skill ID the wall attacks with, so the Hurt state of other walls does not count
    /// it as a wall-to-wall hit.
    /// </summary>
    public bool IgnoreWallToWallCollisions
    {
        get => ignoreWallToWallCollisions;
        set
        {
            ignoreWallToWallCollisions = value;
            currentSkillID = ignoreWallToWallCollisions ? "KnockbackWallTargetOnly" : skillID;
        }
    }
    public bool ignoreWallToWallCollisions;
    public bool destroyOnImpact = true;

    public bool spawnExplosionOnDestroy;
    private bool explosionSpawned;
    private EarthExplosion currentExplosion;
    private bool wallClaimed;
    private float claimDuration = 1.5f;


    /// <summary>
    /// Keeps the wall hidden and unhittable until the cast finishes: the sprites, hurtbox and floor
    /// contact stay off until Update summons it.
    /// </summary>
    public override void Awake()
    {
        if(knockbackWallList == null)
            knockbackWallList = new List<KnockbackWall>();

        base.Awake();
        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform, transform.position);
        isMoving = false;
        rootSprite = transform.Find("RootSprite").GetComponent<SpriteRenderer>();
        wallSprite = transform.Find("WallSprite").GetComponent<SpriteRenderer>();
        rootSprite.enabled = false;
        wallSprite.enabled = false;
        hurtBoxCollider.enabled = false;
        floorContact.SetActive(false);
        // Every attack collision is routed to OnImpact.
        attack.attackCollisionEventHandlers += OnImpact;
    }

    public override void Start()
    {
        base.Start();
        lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
        rootStopwatchID = ChaosStopwatch.Begin(rootTime);
        castStopwatchID = ChaosStopwatch.Begin(castTime);
        // Reassigning the field through the property runs the setter, so an inspector-set value
        // also updates currentSkillID.
        IgnoreWallToWallCollisions = ignoreWallToWallCollisions;
        // A casting circle is shown only for casts longer than 0.25 seconds.
        if (showCastingCircle && castTime > 0.25f)
            castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0f, 1f, 1f, CastingCircle.enemyColor, castTime * 0.75f);
        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position, null, 24f, -1f, 1f,  false);
        // The attack collider stays off until WallStruck launches the wall.
        attack.collider.enabled = false;
        summoned = false;
        removedFromList = false;

        // Cracks the floor under the summon point when a 0.25 radius circle overlaps
        // ChaosCollisions.layerPit.
        if(Globals.CheckCircle(transform.position, 0.25f, ChaosCollisions.layerPit))
        {
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position + new Vector3(0f, 0.125f, 0f), castTime + 0.1f, 0.75f, 0.5f);
        }
    }

    /// <summary>
    /// Builds Idle, Dead and the wall's own Hurt state, then starts in Idle.
    /// </summary>
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new DestructibleIdleState("Idle", fsm, this));
        fsm.AddState(new DestructibleDeadState("Dead", fsm, this));
        fsm.AddState(new KnockbackWallHurtState("Hurt", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public class KnockbackWallHurtState : DestructibleHurtState
    {
        private AttackInfo incomingAttack;
        public KnockbackWall parent;
        public KnockbackWallHurtState(string stateName, FSM parentFSM, KnockbackWall parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        /// <summary>
        /// Rooted walls ignore hits. A hit whose skill ID is "KnockbackWall" kills this wall at
        /// once unless it ignores wall-to-wall collisions. Any other hit stops current movement and
        /// relaunches the wall along the attack's knockback vector, using the attack's knockback
        /// multiplier as the force.
        /// </summary>
        public override void OnEnter()
        {
            if(!parent.IsRooted && parent.health.lastAttack != null)
            {
                incomingAttack = parent.health.lastAttack;
                if(incomingAttack.skillID == skillID && !parent.IgnoreWallToWallCollisions)
                {
                    fsm.ChangeState("Dead");
                    return;
                }

                parent.movement.EndMovement();
                parent.WallStruck(incomingAttack.knockbackVector, incomingAttack.skillCategory, incomingAttack.damage, incomingAttack.knockbackMultiplier);
            }
        }
    }

    public override void Update()
    {
        
        // Until the cast timer finishes, each frame returns here, so base.Update and HandleDecay
        // do not run yet.
        if (!summoned)
        {
            if (ChaosStopwatch.Check(castStopwatchID))
            {
                // Only from this point can GetClosestWall find the wall.
                knockbackWallList.Add(this);
                summoned = true;
                IsRooted = true;
                    SoundManager.PlayAudioWithDistance("ExplosionShort", transform.position, null, 24f, -1f, 1f, false);
                // A coin flip mirrors the sprite horizontally.
                if (UnityEngine.Random.value > 0.5f)
                {
                    wallSprite.transform.localScale = new Vector3(-wallSprite.transform.localScale.x, wallSprite.transform.localScale.y, wallSprite.transform.localScale.z);
                }
                wallSprite.enabled = true;
                hurtBoxCollider.enabled = true;
                floorContact.SetActive(true);
                if(castingCircle != null)
                {
                    castingCircle.Reset(false);
                }
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(particleCount: 2, position: transform.position + new Vector3(0f, 0.5f, 0f));
            }
            
            return;
        }

        // Frees the wall after the root timer, so hits launch it from then on.
        if (IsRooted && ChaosStopwatch.Check(rootStopwatchID))
            IsRooted = false;

        base.Update();
        HandleDecay();

        if (!destroyed)
        {
            // Nothing more happens while over a second of life remains, or while the state name
            // contains "Fall".
            if (ChaosStopwatch.GetRemainingTime(lifeStopwatchID) > 1f || fsm.currentStateName.Contains("Fall"))
                return;

            // The explosion is armed once in the final second. Its 1 second warm-up spans that
            // remaining second, and it is parented to the wall so it follows the wall.
            if (spawnExplosionOnDestroy && !explosionSpawned)
            {
                explosionSpawned = true;
                currentExplosion = GameObject.Instantiate(EarthExplosion.Prefab, transform.position, Quaternion.identity).GetComponent<EarthExplosion>();
                currentExplosion.attackBox.SetAttackInfo(currentSkillCategory, explosionSkillID);
                currentExplosion.warmUpTime = 1f;
                currentExplosion.transform.SetParent(transform);
                currentExplosion.showCastingCircle = showCastingCircle;
                currentExplosion.followTransform = transform;
            }

            if (ChaosStopwatch.Check(lifeStopwatchID))
                fsm.ChangeState("Dead");
        }
            
    }

    void LateUpdate()
    {
        // While moving, or faster than 0.4, the wall leaves floor cracks over layerPit spaced at
        // least 0.5 units apart, measured from the last crack.
        if (isMoving || rigidbody2D.velocity.magnitude > 0.4f)
        {
            if (fsm.currentStateName != "Dead" && Vector2.Distance(lastFloorCrackPos, transform.position) >= 0.5f && Globals.CheckCircle(transform.position, 0.25f, ChaosCollisions.layerPit))
            {
                PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position, 0f, 0.75f, 0.5f);
                lastFloorCrackPos = transform.position;
            }
        }
        lastPos = transform.position;
    }

    /// <summary>
    /// In the last second of life, the wall leaves the list so it cannot be picked or claimed while
    /// it is dying. removedFromList keeps Break from removing it a second time.
    /// </summary>
    private void HandleDecay()
    {
        if (!removedFromList && ChaosStopwatch.GetRemainingTime(lifeStopwatchID) < 1f)
        {
            removedFromList = true;
            knockbackWallList.Remove(this);
        }
        // The attack collider is turned off on every frame the wall is not moving.
        if (!isMoving)
        {
            attack.collider.enabled = false;
            return;
        }



        currentMagnitude = rigidbody2D.velocity.magnitude;
        // When speed drops to 1 or less, the next frame takes the branch above and turns the
        // attack collider off.
        isMoving = currentMagnitude > minMagnitudeForDmg;
        if (dustEmitter != null)
        {
            // The cast binds to the magnitude before dividing: at a speed of 7.8, 7 / 2 gives 3
            // particles. They are aimed opposite the move vector.
            dustEmitter.EmitDirBurst((int)rigidbody2D.velocity.magnitude / 2, Globals.GetRotationVector(-movement.moveVector).z, 1f, -1f, -1f);
        }

        // Damage scales with the share of launch speed left, rounded up. With initDamage 10, a
        // launch speed of 12 and a current speed of 6, damage becomes ceil(5) = 5. The knockback
        // multiplier is set to the same number. A zero launch speed skips the update.
        if(initMagnitude > 0f)
        {
            attack.damageOverride = Mathf.CeilToInt((float)initDamage * (float)currentMagnitude / (float)initMagnitude);
            attack.knockbackMultiplierOverride = attack.damageOverride;
        }
    }

    public void ClaimWall()
    {
        StartCoroutine(HandleClaimDuration());
    }
    /// <summary>
    /// The claim ends when its timer runs out, or earlier if WallStruck clears wallClaimed, which
    /// ends the loop.
    /// </summary>
    public IEnumerator HandleClaimDuration()
    {
        int claimStopwatchID = ChaosStopwatch.Begin(claimDuration);
        wallClaimed = true;
        while(wallClaimed && !ChaosStopwatch.Check(claimStopwatchID))
        {
            yield return null;
        }
        wallClaimed = false;
        yield break;
    }

    /// <summary>
    /// Turning the collider off allows one hit per launch. It stays off until the next WallStruck.
    /// Without destroyOnImpact, the speed is halved (10 becomes 5), which also halves the scaled
    /// damage.
    /// </summary>
    public void OnImpact(Collider2D other)
    {
        attack.collider.enabled = false;
        if (destroyOnImpact)
        {
            rigidbody2D.velocity = Vector2.zero;
            Break();
        }
        else
        {
            rigidbody2D.velocity *= 0.5f;
        }
    }

    /// <summary>
    /// A zero vector leaves the wall untouched. Otherwise the wall is unrooted so physics can move
    /// it and its attack is armed with the striker's category. The force is clamped: -1 or 50 give
    /// 100, and 1500 gives 1000. The baseline speed for damage scaling is read after the move is
    /// applied. Clearing wallClaimed releases any claim, and an armed explosion takes on the new
    /// category.
    /// </summary>
    public void WallStruck(Vector2 newMoveVector, string newCategory, int damageOverride, float forceOverride = -1f)
    {
        if (newMoveVector == Vector2.zero)
            return;

        lastPos = transform.position;

        isMoving = true;
        IsRooted = false;
        attack.collider.enabled = true;

        currentSkillCategory = newCategory;
        attack.SetAttackInfo(currentSkillCategory, currentSkillID);
        initDamage = damageOverride;
        forceOverride = Mathf.Clamp(forceOverride > 0f ? forceOverride : defaultForce, minForce, maxForce);

        movement.moveVector = newMoveVector;
        movement.MoveToMoveVector(forceOverride, true);
        initMagnitude = rigidbody2D.velocity.magnitude;

        
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(particleCount: 2, position: transform.position + new Vector3(0f, 1.25f, 0f));
        wallClaimed = false;
        if (explosionSpawned && currentExplosion != null)
        {
            currentExplosion.attackBox.SetAttackInfo(newCategory, explosionSkillID);
        }
    }
    /// <summary>
    /// Sets the rigidbody's isKinematic directly rather than through IsRooted, so the isRooted flag
    /// keeps its value. The dust emitter is destroyed here, before base.Break runs.
    /// </summary>
    public override void Break()
    {
        health.CurrentHealthValue = 0;
        if (!removedFromList)
            knockbackWallList.Remove(this);

        rigidbody2D.isKinematic = false;
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(particleCount: 3, position: transform.position + new Vector3(0, 1.25f, 0));
        if (dustEmitter != null)
            Destroy(dustEmitter.gameObject);


        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position, null, 24f, -1f, 1f,  false);
        base.Break();
    }
}
