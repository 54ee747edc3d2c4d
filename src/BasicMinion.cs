using UnityEngine;
using System.Collections.Generic;
using Chaos.VectorExtensions;
using Chaos.AnimatorExtensions;

/// <summary>
/// Acts as an autonomous companion that automatically fights for the 
/// player.
/// </summary>
public class BasicMinion : Entity
{
    /* Public Fields */
    public float followRange = 2f;
    public Transform parentTrans;
    public List<GameObject> parentSummonList;

    /* Protected Fields */
    protected Vector2 followOffset = Vector2.zero;
    protected int durationStopwatchID = 0;
    protected bool isIdle = false;
    protected string moveAudioID = string.Empty;
    protected ChaosQuickStopwatch moveAudioStopwatch = new ChaosQuickStopwatch(0.75f);

    /* Private Fields */
    private Dictionary<Vector2, Node> traversableNodeMap = null;
    private int requestPathStopwatchID = -1;
    private bool followingPath = false;
    private int pathStatusValue = 0;
    private float requestPathTime = 1f;
    private float minNodeDist = 0.25f;

    /* Hidden Fields */
    [HideInInspector] public CastBar durationBar = null;
    [HideInInspector] public HealthBar healthBar = null;
    [HideInInspector] public TargetInfo closestTargetInfo = null;
    [HideInInspector] public List<GameObject> targetList = null;
    [HideInInspector] public List<GameObject> groupList = null;
    [HideInInspector] public bool isEnemy = false;
    [HideInInspector] public string skillID = null;
    [HideInInspector] public int skillLevel = 0;
    [HideInInspector] public bool isUltimate = false;
    public bool isEmpowered = false;
    [HideInInspector] public int animFacingDirections = 2;

    /* Properties */
    public bool useSummonDuration = true;
    public float summonDuration = 10f;
    public float startingHealth = 50f;
    public float idleDistToParent = 5f;
    public float maxDistToParent = 12f;
    public float attackRadius = 1f;
    public float teleportToPlayerRange = 14f;
    public float teleportDiff = 3f;
    public bool destroyOnDeath = true;

    /// <summary>
    /// Initialises required variables.
    /// </summary>
    public override void Awake()
    {
        // Set before base.Awake() so the base setup already sees that this entity needs no
        // fall-prevention collider.
        disablePreventFallCollider = true;
        base.Awake();
        InitFSM();
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
    }

    /// <summary>
    /// Initialises the FSM used by this instance.
    /// </summary>
    public virtual void InitFSM()
    {
        // Every state is registered before ChangeState, because the default "Idle" must already
        // exist when the machine first enters it.
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new MinionIdleState("Idle", fsm, this));
        fsm.AddState(new FollowParentState("FollowParent", fsm, this));
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this));
        fsm.AddState(new MinionAttackState("Attack", fsm, this));
        fsm.AddState(new Entity.FrozenState("Frozen", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Initialises required components and variables.
    /// </summary>
    public override void Start()
    {
        base.Start();
        SetAffiliation();
        PlaySpawnEffect(transform.position);
        health.healthStat.SetInitialBaseValue(startingHealth);
        healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab);
        healthBar.parentTrans = transform;
        healthBar.parentHealth = health;
        healthBar.SetBarDimensions(0.46f, 0.54f, 0.45f, 0.46f);
        if (useSummonDuration)
        {
            // The stopwatch ID is kept so Update can poll for expiry; the bar only shows the same
            // countdown and takes no part in ending the summon.
            durationStopwatchID = ChaosStopwatch.Begin(summonDuration);
            durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab);
            durationBar.parentTrans = transform;
            durationBar.SetBarDimensions(0.46f, 0.54f, 0.44f, 0.45f);
            durationBar.StartCountDown(summonDuration);
        }
        if (attack != null)
        {
            attack.SetAttackInfo(skillCategory, skillID, skillLevel, isUltimate);
        }
        // Picks one of 16 evenly spaced points on a circle, scaled by followRange. With
        // followRange 2 every minion keeps 2 units from its parent, and minions often land on
        // different slots so they do not stack.
        followOffset = Globals.GetCirclePositionVector(
            16, Random.Range(0, 16)) * followRange;
        // Taken once at Start, so a node map rebuilt later is not seen by this minion.
        traversableNodeMap = Pathfinder.connectedNodeMap;
        // A random repath interval between 0.5 and 1 second keeps minions spawned together from
        // all requesting paths on the same frame.
        requestPathTime = Random.Range(0.5f, 1f);
    }

    /// <summary>
    /// Sets the group affiliation of this entity.
    /// </summary>
    public virtual void SetAffiliation()
    {
        if (isEnemy)
        {
            // An enemy minion targets allies and joins the enemy list, so the same class serves
            // both sides.
            targetList = GameController.allies;
            groupList = GameController.enemies;
        }
        else
        {
            targetList = GameController.enemies;
            groupList = GameController.allies;
        }
        // Added here and removed in MinionDeadState.OnEnter; a minion destroyed without passing
        // through Dead stays in this shared list.
        groupList.Add(gameObject);
    }

    /// <summary>
    /// Plays the spawn effect.
    /// </summary>
    public virtual void PlaySpawnEffect(Vector2 givenPosition)
    {
        Player.SpawnAllyPortal(givenPosition);
    }

    /// <summary>
    /// Checks for death due to duration expiration.
    /// </summary>
    public override void Update()
    {
        // The Dead check stops an expired minion from queueing Dead again on every frame after it
        // has started dying.
        if (useSummonDuration && ChaosStopwatch.Check(durationStopwatchID) &&
            !fsm.currentStateName.Contains("Dead"))
        {
            DestroyMinion();
        }
        base.Update();
    }

    /// <summary>
    /// Calls FixedUpdate() on the current state in the FSM.
    /// </summary>
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        fsm.currentState.FixedUpdate();
    }

    /// <summary>
    /// Sets the skill information used for this entity's attack.
    /// </summary>
    public virtual void SetSkillInfo(string givenCategory, string givenID, 
        int givenLevel = 1, bool givenUlt = false)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
        isUltimate = givenUlt;
    }

    /// <summary>
    /// Teleports itself to a given position if its Vector2.Distance from 
    /// the player is greater than the specified range.
    /// </summary>
    public virtual bool HandleTeleportToPlayer(Vector2 givenPosition, 
        bool forceMove = false)
    {
        // forceMove skips the range check. Otherwise the teleport only happens beyond
        // teleportToPlayerRange, which with the defaults is 14 units, 2 past maxDistToParent.
        if (forceMove || Vector2.Distance(transform.position, givenPosition) > 
            teleportToPlayerRange)
        {
            // The transform is snapped to the parent first, and the rigidbody then moves to a
            // random nearby point. Linecasting toward that point keeps the landing spot on the
            // parent's side of any wall.
            transform.position = givenPosition;
            givenPosition = Globals.GetLinecastVector(givenPosition, 
                givenPosition.Randomize(1f, teleportDiff, 1f), 
                ChaosCollisions.layerAllWallAndObst);
            rigidbody2D.MovePosition(givenPosition);
            PlaySpawnEffect(givenPosition);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Updates the closest enemy target information, if any, within this 
    /// minion's attack range.
    /// </summary>
    public virtual TargetInfo UpdateTargetInfo()
    {
        // Candidates are gathered around the parent rather than the minion, so minions never chase
        // foes far from their owner. With the defaults the search radius is 12 + 1 = 13.
        List<GameObject> possibleTargets = GetAllTargetsInRange(targetList, 
            parentTrans.position, maxDistToParent + attackRadius, false, 
            parentSummonList);
        // The closest candidate is measured from the minion itself, within 2.5 times
        // maxDistToParent, which is 30 units with the defaults.
        closestTargetInfo = GetClosestTarget(possibleTargets, 
            transform.position, maxDistToParent * 2.5f, false, parentSummonList, 
            null, false, 0);
        return closestTargetInfo;
    }

    /// <summary>
    /// Destroys this instance.
    /// </summary>
    public virtual void DestroyMinion()
    {
        // The change is queued rather than immediate, so calls from inside a state's update do not
        // switch states mid-update.
        fsm.QueueChangeState("Dead");
    }

    /// <summary>
    /// If this instance can see the given target, then start moving towards 
    /// it. Otherwise, periodically calculate and follow the closest path to 
    /// the target.
    /// </summary>
    /// <param name="startPos">Usually the position of this instance.</param>
    /// <param name="targetPos">The position of the target.</param>
    /// <param name="losRange">The maximum distance of the target from the 
    /// start position allowed for unobstructed movement.</param>
    /// <param name="moveToRadius">The desired distance between the target 
    /// and the this instance.</param>
    /// <param name="moveAnimName">The name of the move animation played.</param>
    public bool MoveToTargetOrFollowPath(Vector3 startPos, Vector3 targetPos, 
        float losRange, float moveToRadius = 0f, string moveAnimName = "Run")
    {
        // Each call takes one of three branches: with line of sight it walks straight and cancels
        // any repath timer; between repaths it keeps following the current path; once the timer
        // expires it requests a fresh path.
        if (HasLineOfSight(startPos, targetPos, losRange, lineOfSightLayerMask, false))
        {
            // Stopping the timer makes the next call without sight go straight to the new-path
            // branch instead of following a stale path.
            ChaosStopwatch.Stop(requestPathStopwatchID);
            if (moveAnimName != string.Empty)
            {
                PlayAnimOnFaceDirChange(moveAnimName, targetPos, 
                    animFacingDirections);
            }
            // Returns true only once the mover reports it is within moveToRadius of the target.
            if (movement.MoveToTarget(targetPos, moveToRadius))
            {
                FaceTarget(targetPos, animFacingDirections, false);
                return true;
            }
        }
        else if (!ChaosStopwatch.Check(requestPathStopwatchID))
        {
            // A non-zero result while a path is being followed is treated as the path having
            // ended, so the caller is told it has arrived.
            if (followingPath && FindAndTraversePath(traversableNodeMap, 
                startPos, targetPos, minNodeDist, moveAnimName, false, 
                animFacingDirections, false) != 0)
            {
                followingPath = false;
                return true;
            }
        }
        else
        {
            // The repath timer restarts before the search, so a failed search is not retried until
            // requestPathTime has passed.
            requestPathStopwatchID = ChaosStopwatch.Begin(requestPathTime);
            followingPath = false;
            // A result of -1 is reported to the caller as arrival, the same as reaching the
            // target.
            if (FindAndTraversePath(traversableNodeMap, startPos, targetPos, 
                minNodeDist, moveAnimName, false, animFacingDirections, true) 
                == -1)
            {
                return true;
            }
            followingPath = true;
        }
        return false;
    }

    /// <summary>
    /// Calculate if pathfinding can be used to find a valid path to a target 
    /// that does not have an unobstructed path.
    /// </summary>
    /// <param name="startPos">Usually the position of this instance.</param>
    /// <param name="targetPos">The position of the target.</param>
    public bool CanApproachTarget(Vector3 startPos, Vector3 targetPos, 
        float maxDist)
    {
        // Line of sight is tried first, so the full path search only runs when the view is
        // blocked. The search runs from target to start.
        return HasLineOfSight(startPos, targetPos, maxDist, 
            lineOfSightLayerMask, false) ||
            Pathfinder.GetPath(traversableNodeMap, targetPos, startPos, 
            lineOfSightLayerMask) != null;
    }

    /// <summary>
    /// Plays audio at this entity's position that is used for most footfalls.
    /// </summary>
    public void PlayMoveAudio()
    {
        // moveAudioStopwatch limits footfall sounds to one per 0.75 seconds, however often states
        // are re-entered.
        if (moveAudioID != string.Empty && !moveAudioStopwatch.IsRunning)
        {
            moveAudioStopwatch.IsRunning = true;
            SoundManager.PlayAudioWithDistance(moveAudioID, 
                transform.position, 
                overridePitch: SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Simply defines the state of this instance when not doing anything.
    /// </summary>
    public class MinionIdleState : State<BasicMinion>
    {
        /* Public Fields */
        public Vector2 parentPosition;
        public string animName = string.Empty;

        /// <summary>
        /// Creates an instance of MinionIdleState.
        /// </summary>
        public MinionIdleState(string newName, FSM newFSM, 
            BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {}

        /// <summary>
        /// Calls Play() on the Animator with the current name.
        /// </summary>
        public override void OnEnter()
        {
            parent.isIdle = true;
            if (animName != string.Empty)
            {
                parent.anim.PlayDirectional(animName);
            }
        }

        /// <summary>
        /// Changes to other states when certain conditions are met.
        /// </summary>
        public override void Update()
        {
            // With no parent the minion stays idle and never looks for targets.
            if (parent.parentTrans == null)
            {
                return;
            }
            parentPosition = parent.parentTrans.position;
            // Change to FollowParent from Idle if too far away from parent.
            if (Vector2.Distance(parent.transform.position, 
                parentPosition) > parent.idleDistToParent)
            {
                fsm.ChangeState("FollowParent");
                return;
            }
            // Change to MoveToEnemy from Idle if there is a valid target.
            TargetInfo targetInfo = parent.UpdateTargetInfo();
            // Approachability is tested from the parent's position, the same centre used for
            // gathering targets.
            if (targetInfo != null && parent.CanApproachTarget(parentPosition, 
                targetInfo.position, parent.maxDistToParent + parent.attackRadius))
            {
                parent.isIdle = false;
                fsm.ChangeState("MoveToEnemy");
                return;
            }
        }
    }

    /// <summary>
    /// Handles following its parent Transform instance.
    /// </summary>
    public class FollowParentState: State<BasicMinion>
    {
        /* Public Fields */
        public Vector2 parentPosition = Vector2.zero;
        public Vector2 endPosition = Vector2.zero;
        public float endRange = 0f;
        public string animName = string.Empty;

        /// <summary>
        /// Creates an instance of FollowParentState.
        /// </summary>
        public FollowParentState(string newName, FSM newFSM, 
            BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {}

        /// <summary>
        /// Calls Play() on the Animator with the current name.
        /// </summary>
        public override void OnEnter()
        {
            if (animName != string.Empty)
            {
                parent.anim.PlayDirectional(animName);
            }
            parent.PlayMoveAudio();
        }

        /// <summary>
        /// Changes to other states when certain conditions are met.
        /// </summary>
        public override void Update()
        {
            if (parent.parentTrans == null)
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }
            parentPosition = parent.parentTrans.position;
            // Follow a calculated point (with an offset) around the parent.
            endPosition = Globals.GetLinecastVector(parentPosition, 
                parentPosition + parent.followOffset, 
                parent.lineOfSightLayerMask);
            // An idle minion counts as arrived at 75% of idleDistToParent (3.75 with the
            // defaults), which sits inside the 5 unit radius that would send it back out of Idle.
            // Otherwise 75% of maxDistToParent (9) is used.
            endRange = (parent.isIdle) ? parent.idleDistToParent * 0.75f : 
                parent.maxDistToParent * 0.75f;
            // The teleport is tried first; if it happens, walking is skipped this frame.
            if (parent.HandleTeleportToPlayer(parentPosition))
            {
                return;
            }
            if (parent.MoveToTargetOrFollowPath(parent.transform.position, 
                endPosition, parent.teleportToPlayerRange, endRange, animName))
            {
                // Stop moving when the target is nearby.
                parent.movement.MoveToTarget(parentPosition, 0f, 0f, false);
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }
        }
    }

    /// <summary>
    /// Handles seeking the closest valid target around this entity.
    /// </summary>
    public class MoveToEnemyState : State<BasicMinion>
    {
        /* Public Fields */
        public string animName = string.Empty;
        public Vector2 currentPosition = Vector2.zero;
        public Vector2 parentPosition = Vector2.zero;
        public Vector2 targetPosition = Vector2.zero;
        public bool transitionToAttack = false;
        public bool moveOnTransition = true;

        /// <summary>
        /// Creates an instance of MoveToEnemyState.
        /// </summary>
        public MoveToEnemyState(string newName, FSM newFSM, 
            BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {}

        /// <summary>
        /// Calls Play() on the Animator with the current name.
        /// </summary>
        public override void OnEnter()
        {
            if (animName != string.Empty)
            {
                parent.anim.PlayDirectional(animName);
            }
            parent.PlayMoveAudio();
        }

        /// <summary>
        /// Changes to other states when certain conditions are met.
        /// </summary>
        public override void Update()
        {
            if (parent.parentTrans == null)
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }
            currentPosition = parent.transform.position;
            parentPosition = parent.parentTrans.position;
            // Leaving the parent's leash or losing every target sends the minion back to follow.
            if (Vector2.Distance(currentPosition, parentPosition) > 
                parent.maxDistToParent + parent.attackRadius || 
                parent.UpdateTargetInfo() == null)
            {
                fsm.ChangeState("FollowParent");
                return;
            }
            targetPosition = parent.closestTargetInfo.position;
            if (parent.MoveToTargetOrFollowPath(currentPosition, 
                targetPosition, parent.maxDistToParent + parent.attackRadius, 
                parent.attackRadius * 0.9f, animName))
            {
                // Line of sight within attackRadius is required to attack. Without it the minion
                // falls back to FollowParent.
                transitionToAttack = 
                    Entity.HasLineOfSight(currentPosition, targetPosition, 
                    parent.attackRadius, parent.lineOfSightLayerMask, false);
                fsm.ChangeState((transitionToAttack) 
                    ? "Attack" : "FollowParent");
                // When the minion is still beyond 90% of attackRadius, or is giving up on the
                // attack, its movement is brought to rest as it changes state.
                if (moveOnTransition && (!transitionToAttack || 
                    Vector2.Distance(currentPosition, targetPosition) > 
                    parent.attackRadius * 0.9f))
                {
                    parent.movement.MoveToTarget(targetPosition, 0f, 0f, false);
                }
            }
        }
    }

    /// <summary>
    /// Defines the state of this instance when attacking a target.
    /// </summary>
    public class MinionAttackState : State<BasicMinion>
    {
        /* Public Fields */
        public string animName = "Attack";
        public bool useDirectionalAnim = true;
        public float atkAnimExecTime = 0.25f;
        public string attackAudioID = "StandardHeavySwing";
        public bool playAudio = true;
        public bool attackCompleted = false;
        public bool audioPlayed = false;
        public float currentAnimTime = 0f;
        private bool firstFrame = false;

        /// <summary>
        /// Creates an instance of MinionAttackState.
        /// </summary>
        public MinionAttackState(string newName, FSM newFSM, 
            BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {}

        /// <summary>
        /// Calls Play() on the Animator with the current name.
        /// </summary>
        public override void OnEnter()
        {
            // Relies on closestTargetInfo having been set just before MoveToEnemy switched here;
            // it is not checked for null. Facing uses 4 directions whatever animFacingDirections
            // holds.
            parent.FaceTarget(parent.closestTargetInfo.hurtBoxTransform.position, 
                4, false);
            parent.anim.PlayDirectional((useDirectionalAnim) ? 
                (animName + parent.facingDirection) : animName);
            // With playAudio off, audioPlayed starts out true, so the swing sound is skipped.
            audioPlayed = !playAudio;
            firstFrame = true;
            attackCompleted = false;
        }

        /// <summary>
        /// Calls ExecuteAttack() after the attack animation has played to 
        /// completion. Then, returns to seeking a target to attack.
        /// </summary>
        public override void Update()
        {
            // The first frame is skipped so AnimPlayed is not read before the new clip has
            // started.
            if (firstFrame)
            {
                firstFrame = false;
            }
            else if (!attackCompleted)
            {
                // The hit lands at the point in the animation given by atkAnimExecTime, 25% by
                // default, and the state only leaves once the clip is complete.
                if (parent.anim.AnimPlayed(atkAnimExecTime))
                {
                    attackCompleted = true;
                    ExecuteAttack();
                    if (!audioPlayed)
                    {
                        audioPlayed = true;
                        SoundManager.PlayAudioWithDistance(attackAudioID, 
                            parent.transform.position);
                    }
                }
            }
            else if (parent.anim.AnimPlayed(1f))
            {
                fsm.ChangeState("MoveToEnemy");
            }
        }

        /// <summary>
        /// Executes the assigned skill.
        /// </summary>
        public virtual void ExecuteAttack()
        {}
    }

    /// <summary>
    /// Handles transition back to the MoveToEnemy state.
    /// </summary>
    public class MinionHurtState : Entity.HurtState
    {
        /// <summary>
        /// Creates an instance of MinionHurtState.
        /// </summary>
        public MinionHurtState(string newName, FSM newFSM, BasicMinion newEnt) : 
            base(newName, newFSM, newEnt)
        {}

        /// <summary>
        /// Changes to the MoveToEnemy state from the Hurt state.
        /// </summary>
        public override void ExitTransition()
        {
            // Every hurt recovery goes back to seeking a target; MoveToEnemy returns to
            // FollowParent when no target is found.
            fsm.ChangeState("MoveToEnemy");
        }
    }

    /// <summary>
    /// Destroys this instance.
    /// </summary>
    public class MinionDeadState : State<BasicMinion>
    {
        /* Public Fields */
        public string animName = "Dead";
        public string deadAudioID = string.Empty;
        public bool destroyOnEnter = false;

        /// <summary>
        /// Creates an instance of MinionDeadState.
        /// </summary>
        public MinionDeadState(string newName, FSM newFSM, 
            BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {}

        /// <summary>
        /// Calls Play(animName).
        /// </summary>
        public override void OnEnter()
        {
            parent.anim.Play(animName);
            // The minion leaves the shared lists as soon as it dies, so nothing targets or counts
            // it while the death animation plays.
            if (parent.groupList != null)
            {
                parent.groupList.Remove(parent.gameObject);
            }
            if (parent.parentSummonList != null)
            {
                parent.parentSummonList.Remove(parent.gameObject);
            }
            if (parent.useSummonDuration && parent.durationBar != null)
            {
                parent.durationBar.StopCasting();
                Destroy(parent.durationBar.gameObject);
            }
            // Unlike durationBar, the health bar is only hidden here, not destroyed.
            parent.healthBar.SetBarVisible(false);
            if (deadAudioID != string.Empty)
            {
                SoundManager.PlayAudioWithDistance(deadAudioID, 
                    parent.transform.position, 
                    overridePitch: SoundManager.StandardPitchRange);
            }
            // Destroying on entry requires both flags. Otherwise Update waits for the death
            // animation to finish.
            if (parent.destroyOnDeath && destroyOnEnter)
            {
                CallDestroy();
            }
        }

        /// <summary>
        /// Destroys the game object once the animation has finished.
        /// </summary>
        public override void Update()
        {
            if (!destroyOnEnter && parent.destroyOnDeath && 
                parent.anim.AnimPlayed(1f))
            {
                CallDestroy();
            }
        }

        /// <summary>
        /// Destroys the parent instance.
        /// </summary>
        private void CallDestroy()
        {
            if (parent.gameObject != null)
            {
                Destroy(parent.gameObject);
            }
        }
    }
}
