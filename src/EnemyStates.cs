/*
 * General FSM states for enemy AI: idle and roaming, chasing, returning home, surrounding,
 * attacking, and enemy versions of hurt, frozen, dead and fall. Movement states drive the parent's
 * MoveToTargetOrFollowPath and react to its result, and many states end by calling
 * HandleExitTransitions, which picks the next state from target distance and sight. Transitions
 * name states by string ("Chase", "GoBack", "Attack", "Surround", "Roam", "Dead"), often checked
 * with HasState first, and the states share the parent's closestTargetInfo, alerted flag and
 * surround-point claim.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;
public partial class Enemy
{
	public class IdleState : State<Enemy>
	{
	    public bool multiAnimIdle;
	    private ChaosQuickStopwatch checkQSW;
	    public bool resetAlert;
	    public IdleState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) 
	    { 
			// Each idle state checks for targets at its own interval of 0.75 to 1 second.
			checkQSW = new ChaosQuickStopwatch(Random.Range(0.75f, 1f));
		}
	    public override void OnEnter() 
	    { 
	    	// spawnAlerted forces the flag on; otherwise it is kept unless resetAlert is set.
	    	parent.alerted = parent.spawnAlerted ? true : !resetAlert && parent.alerted;
	        parent.RandomizeFacingDir();
	        parent.anim.Play(multiAnimIdle ? "IdleDown" : "Idle"); 
	    }
	    public override void Update()
	    {
	    	// Acts only while the quick stopwatch is not running, then sets it running again,
	    	// spacing the checks.
	    	if (checkQSW.IsRunning)
	    	{
	    		return;
	    	}
	    	checkQSW.IsRunning = true;
	        if (HandleTargetAcquisition())
	        {
	        	// Cooldowns are staggered on first sight; HandleExitTransitions then picks Chase,
	        	// a skill, Surround or Attack.
	        	if (!parent.alerted)
		        {
		        	parent.RandomizeExtraSkillCDs();
		        }
	            parent.HandleExitTransitions();
	        }
	    }
	    /// <summary>
	    /// A target counts when one is found, it is either seen past walls and obstacles or the
	    /// enemy is already alerted, and it can be reached by sight or path.
	    /// </summary>
	    public bool HandleTargetAcquisition()
	    {
	        if (parent.UpdateTargetInfo() != null && (parent.alerted || Entity.HasLineOfSight(parent.transform.position, parent.closestTargetInfo.position, parent.CurrentAlertRadius, ChaosCollisions.layerAllWallAndObst)) && parent.CanApproachTarget(parent.transform.position, parent.closestTargetInfo.position, parent.CurrentAlertRadius, parent.lineOfSightLayerMask, parent.traversableNodeMap))
	        {
	            return true;
	        }
	        return false;
	    }
	}

	public class IdleRoamState : IdleState
	{
		public float roamDelay = 1f;
		public float randomRoamDelay = 1f;
		public int roamStopwatchID;
	    public IdleRoamState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) 
	    { 
	    	resetAlert = false;
		}
		public override void OnEnter()
		{
			base.OnEnter();
			// Waits roamDelay plus up to randomRoamDelay: 1 to 2 seconds with the defaults.
			roamStopwatchID = ChaosStopwatch.Begin((randomRoamDelay > 0f ? Random.Range(0f, randomRoamDelay) : 0f) + roamDelay);
		}
		public override void Update()
		{
			// Targets are looked for whether or not the enemy is alerted; an unalerted one roams
			// once its delay is up.
			if (!parent.alerted && ChaosStopwatch.Check(roamStopwatchID))
			{
            	fsm.ChangeState("Roam");
            	return;
			}
			base.Update();
		}
	}

	public class GoBackState : State<Enemy>
	{
	    public bool forceGoBack;
	    public GoBackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }
	    /// <summary>
	    /// Clearing alerted makes the search in Update use alertRadius.
	    /// </summary>
	    public override void OnEnter()
	    {
	        parent.alerted = false;
	        parent.anim.PlayDirectional("Run" + (parent.animFacingDirections == 2 ? "Right" :parent.facingDirection.ToString()));
	        parent.requestPathStopwatchID = -1;
	    }
	    public override void Update()
	    {
	        // Walks to myOrigin within 0.5 until MoveToTargetOrFollowPath switches to the default
	        // state; a target seen meanwhile sends control to HandleExitTransitions unless
	        // forceGoBack.
	        if (forceGoBack || parent.UpdateTargetInfo(reqLOS: true) == null)
	        {
	            parent.MoveToTargetOrFollowPath(false, parent.transform.position, parent.myOrigin, 999f, 0.5f);
	        }
	        else
	        {
	            parent.HandleExitTransitions();
	        }
	    }
	}

	public class ChaseState : State<Enemy>
	{
	    public float chaseRadius;
	    public float goBackRadius;
	    public ChaseState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }
	    public override void OnEnter()
	    {
	        // Stop distance is surroundRadius for surrounding enemies, attackRadius otherwise.
	        // Give-up distance is read before alerted is set: 30 (maxAlertDistance) if already
	        // alerted, else 10 (escapeRadius) with defaults.
	        chaseRadius = parent.surroundTarget ? parent.surroundRadius : parent.attackRadius;
	        goBackRadius = parent.alerted ? parent.maxAlertDistance : parent.escapeRadius;
	        parent.anim.PlayDirectional("Run" + (parent.animFacingDirections == 2 ? "Right" :parent.facingDirection.ToString()));
	        parent.requestPathStopwatchID = -1;
	        parent.alerted = true;
	    }
	    public override void Update()
	    {
	        parent.UpdateTargetInfo(goBackRadius);
	        if (parent.closestTargetInfo == null)
	        {
	            fsm.ChangeState(fsm.HasState("GoBack") ? "GoBack" : fsm.defaultStateName);
	            return;
	        }
	        // Movement and the next state are left to MoveToTargetOrFollowPath.
	        if (parent.MoveToTargetOrFollowPath(true, parent.transform.position, parent.closestTargetInfo.position, goBackRadius, chaseRadius))
	        {
	            return;
	        }
	    }
	    /// <summary>
	    /// Needs a current target; true when MoveToTarget reports arrival within chaseRadius and
	    /// the target is in sight.
	    /// </summary>
	    public bool IsAtTarget()
	    {
	        return parent.movement.MoveToTarget(parent.closestTargetInfo.position, chaseRadius) && parent.HasTargetInfoLOS();
	    }
	}

	public class RoamState : State<Enemy>
	{
	    public float roamDistance = 6f;
	    public int maxRetries = 3;
	    public int losLayerMask;
	    public Vector2 newPosition;
	    public string animName = "Run";
	    public bool updateFacingDirection = true;
	    public bool isRoaming;
	    public float maxTime = 2f;
	    public int maxStopwatchID;
	    public float approachRadius = 0.5f;
	    public float castRadius = 0.125f;

	    public RoamState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) 
	    { 
	        losLayerMask = ChaosCollisions.layerAll;
	    }

	    /// <summary>
	    /// Tries up to maxRetries random points: earlier tries reject points nearer than half
	    /// roamDistance (3 with the default 6), the last accepts any distance, and each must be
	    /// reachable within 30 by sight or path. With none accepted isRoaming stays false and the
	    /// next Update exits.
	    /// </summary>
	    public override void OnEnter()
	    {
	        isRoaming = false;
	        for (int i = 0; i < maxRetries; i++)
	        {
	            newPosition = GetNewPosition();
	            if (i + 1 < maxRetries && Vector2.Distance(parent.transform.position, newPosition) < roamDistance * 0.5f)
	            {
	                continue;
	            }
	            if (parent.CanApproachTarget(parent.transform.position, newPosition, 30f, losLayerMask, parent.traversableNodeMap))
	            {
	                isRoaming = true;
	                maxStopwatchID = ChaosStopwatch.Begin(maxTime);
	                parent.anim.PlayDirectional(animName + (updateFacingDirection ? parent.facingDirection.ToString() : string.Empty));
	                break;
	            }
	        }
	    }
	    public override void Update()
	    {
	        // Roaming is capped at maxTime seconds.
	        if (!isRoaming || ChaosStopwatch.Check(maxStopwatchID))
	        {
	            ExitTransition();
	            return;
	        }
	        // A true result means the move finished or a state change happened, so roaming stops.
	        isRoaming = !parent.MoveToTargetOrFollowPath(false, parent.transform.position, newPosition, roamDistance, approachRadius, animName, updateFacingDirection);
	    }
	    public virtual Vector2 GetNewPosition()
	    {
	        return Globals.GetCirclecastVector(parent.transform.position, castRadius, UnityEngine.Random.insideUnitCircle.normalized, roamDistance, losLayerMask);
	    }
	    public virtual void ExitTransition()
	    {
	        fsm.ChangeState(fsm.defaultStateName);
	    }
	}

	public class WaitState : State<Enemy>
	{
	    public float waitTime = 1f;
	    public int waitStopwatchID;
	    public WaitState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }
	    public override void OnEnter()
	    {
	        waitStopwatchID = ChaosStopwatch.Begin(waitTime);
	    }
	    public override void Update()
	    {
	        if (ChaosStopwatch.Check(waitStopwatchID))
	        {
	            ExitTransition();
	            return;
	        }
	    }
	    public virtual void ExitTransition()
	    {
	        fsm.ChangeState(fsm.defaultStateName);
	    }
	}

	public class RepositionState : RoamState
	{
	    public RepositionState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { roamDistance = 5f; }

	    Vector2 currentPosition;
	    Vector2 moveVec;
	    Vector2 perpendVec;
	    /// <summary>
	    /// Picks a point about 5 units out, biased toward the target and spread sideways; without a
	    /// target the next Update exits.
	    /// </summary>
	    public override void OnEnter()
	    {
	        if (parent.UpdateTargetInfo() == null)
	        {
	            isRoaming = false;
	            return;
	        }
	        currentPosition = parent.transform.position;
	        moveVec = ((Vector2)parent.closestTargetInfo.position - currentPosition).normalized;
	        perpendVec = Globals.GetPerpendicular(moveVec, true);
	        moveVec *= 0.75f;
	        base.OnEnter();
	    }
	    public override Vector2 GetNewPosition()
	    {
	        // 0.75 toward the target plus a random point between -perp and +perp. With moveVec
	        // (0.75,0) and perp (0,1): 0.5 gives (1,0), 0 gives (0.6,-0.8).
	        return Globals.GetCirclecastVector(currentPosition, castRadius, (moveVec + Vector2.Lerp(-perpendVec, perpendVec, UnityEngine.Random.value)).normalized, roamDistance, losLayerMask);
	    }
	    public override void OnExit()
	    {
	        if (parent.closestTargetInfo != null)
	        {
	            parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
	        }
	    }
	}

	public class FleeState : RoamState
	{
	    private NumVarStatMod moveSpeedMod;
	    private float moveSpeedIncrease = 0.5f;
	    public FleeState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
	    { 
	        roamDistance = 3f;
	        moveSpeedMod = new NumVarStatMod(newName + "FleeMoveSpeedMod", moveSpeedIncrease, 10, VarStatModType.Multiplicative);
	    }
	    private Vector2 fleeVector;

	    /// <summary>
	    /// Runs up to 3 units away with a move speed mod that is added only when a target was found
	    /// and removed by ID on exit.
	    /// </summary>
	    public override void OnEnter()
	    {
	        if (parent.UpdateTargetInfo() == null)
	        {
	            isRoaming = false;
	            return;
	        }
	        fleeVector = (Vector2)(parent.transform.position - parent.closestTargetInfo.position).normalized;
	        base.OnEnter();
	        if (parent.movement != null)
	        {
	            parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
	        }
	    }
	    public override Vector2 GetNewPosition()
	    {
	        // Away direction plus a random unit vector scaled 0.75, so the run stays within about
	        // 49° of straight away.
	        return Globals.GetCirclecastVector(parent.transform.position, castRadius, (fleeVector + UnityEngine.Random.insideUnitCircle.normalized * 0.75f).normalized, roamDistance, losLayerMask);
	    }
	    public override void OnExit()
	    {
	        if (parent.closestTargetInfo != null)
	        {
	            parent.FaceTarget(parent.closestTargetInfo.position, 4);
	        }
	        if (parent.movement != null)
	        {
	            parent.movement.moveSpeedStat.RemoveMod(moveSpeedMod.ID);
	        }
	    }
	}

	public class SurroundState : State<Enemy>
	{
	    public SurroundState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }

	    /// <summary>
	    /// Claims a direction from the shared pool on entry.
	    /// </summary>
	    public override void OnEnter()
	    {
	        parent.currentSurroundPoint = parent.GetSurroundPoint();
	        parent.anim.PlayDirectional("Run" + (parent.animFacingDirections == 2 ? "Right" :parent.facingDirection.ToString()));
	    }
	    /// <summary>
	    /// No target within escapeRadius sends the enemy to GoBack or default and lost sight to
	    /// Chase; otherwise the surround point is re-picked, skills are tried, and Attack follows
	    /// inside attackRadius or on arrival at the stand point. Drifting beyond surroundRadius
	    /// from the stand point returns to Chase.
	    /// </summary>
	    public override void Update()
	    {
	        parent.UpdateTargetInfo(parent.escapeRadius);
	        if (parent.closestTargetInfo == null)
	        {
	            fsm.ChangeState(fsm.HasState("GoBack") ? "GoBack" : fsm.defaultStateName);
	            return;
	        }
	        if (!Entity.HasLineOfSight(parent.transform.position, parent.closestTargetInfo.position, parent.CurrentAlertRadius, parent.lineOfSightLayerMask))
	        {
	            fsm.ChangeState("Chase");
	            return;
	        }
	        parent.PlayAnimOnFaceDirChange("Run", parent.closestTargetInfo.position, parent.animFacingDirections);
	        parent.currentSurroundPoint = parent.GetSurroundPoint();
	        float tempDist = parent.closestTargetInfo.distance;
	        if (parent.HandleExtraSkills(updateLOS: true))
	        {
	            return;
	        }
	        if (tempDist <= parent.attackRadius)
	        {
	            fsm.ChangeState("Attack");
	            return;
	        }
	        // Stand point is attackRadius from the target along the held direction: target (0,0),
	        // direction (0.71,0.71), radius 2 gives about (1.41,1.41). A zero direction means none
	        // is held, so no move is made.
	        Vector2 actualSurroundPoint = (Vector2)parent.closestTargetInfo.position + parent.currentSurroundPoint.normalized * parent.attackRadius;
	        if (parent.currentSurroundPoint != Vector2.zero && parent.movement.MoveToTarget(actualSurroundPoint))
	        {
	            fsm.ChangeState("Attack");
	            return;
	        }
	        if (Vector2.Distance(actualSurroundPoint, parent.transform.position) > parent.surroundRadius)
	        {
	            fsm.ChangeState("Chase");
	            return;
	        }
	    }
	    public override void OnExit()
	    {
	        // The point is kept into Attack; AttackState releases it on exit for surrounding
	        // enemies.
	        if (!fsm.nextState.name.Contains("Attack"))
	        {
	            parent.ReleaseSurroundPoint();
	        }
	    }
	}

	public class AttackState : State<Enemy>
	{
	    public float atkAnimStartTime;
    	public bool multiAnimAttack = true;
	    public bool ignoreEndMovement;
	    public bool soundPlayed;
	    public AttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }
	    /// <summary>
	    /// Requires a current target. Faces it in four directions, plays the attack from
	    /// atkAnimStartTime, stops movement unless ignoreEndMovement, and sets the hitbox to the
	    /// parent's attackSkillID.
	    /// </summary>
	    public override void OnEnter()
	    {
	        parent.FaceTarget(parent.closestTargetInfo.position, 4);
        	parent.anim.PlayDirectional("Attack" + (multiAnimAttack ? parent.facingDirection.ToString() : string.Empty), -1, atkAnimStartTime);
	        if (parent.movement != null && !ignoreEndMovement)
	        {
	        	parent.movement.EndMovement();
	        }
            if (parent.attack != null && parent.attackSkillID != string.Empty)
            {
                parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID, 1);
            }
            soundPlayed = false;
	    }
	    public override void Update()
	    {
	    	PlayAttackAudio();
	        // When the animation finishes, HandleExitTransitions(true) keeps the enemy alerted.
	        if (parent.anim.AnimPlayed())
	        {
	            ExitTransition();
	        }
	    }
	    public override void OnExit()
	    {
	        if (parent.movement != null && !ignoreEndMovement)
	        {
	        	parent.movement.EndMovement();
	        }
	        if (parent.surroundTarget)
	        {
	            parent.ReleaseSurroundPoint();
	        }
	    }
	    /// <summary>
	    /// Plays once per attack, after the animation passes attackAnimAudioPlayTime, at a random
	    /// pitch.
	    /// </summary>
	    public void PlayAttackAudio()
	    {
	        if (!soundPlayed && parent.attackAudioID != string.Empty && parent.anim.AnimPlayed(parent.attackAnimAudioPlayTime))
	        {
	        	soundPlayed = true;
	            SoundManager.PlayAudioWithDistance(parent.attackAudioID, parent.transform.position, null, 24f, -1f, Random.Range(parent.minPitch, parent.maxPitch), false);
	        }
	    }
	    public virtual void ExitTransition()
	    {
	        parent.HandleExitTransitions(true);
	    }
	}

	public class AttackStateRotational : AttackState
	{
		public bool ignoreRotation;
	    public AttackStateRotational(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) 
	    { 
	    }
	    /// <summary>
	    /// Single "Attack" animation with the attack object rotated toward the target's hurtbox;
	    /// the whole rotation is negated when facing left.
	    /// </summary>
	    public override void OnEnter()
	    {
	        parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
	        parent.anim.Play("Attack", -1, atkAnimStartTime);
	        if (!ignoreRotation)
	        {
	        	parent.attack.transform.localEulerAngles = Globals.GetRotationVector((parent.closestTargetInfo.hurtBoxTransform.position - parent.hurtBoxTransform.position).normalized) * (parent.isFacingRight ? 1f : -1f);
	        }
	        if (parent.movement != null && !ignoreEndMovement)
	        {
	        	parent.movement.EndMovement();
	        }
	    	soundPlayed = false;
            if (parent.attack != null && parent.attackSkillID != string.Empty)
            {
                parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID, 1);
            }
	    }
	}

	public class EnemyHurtState : Entity.HurtState
	{
		public Enemy parent;
	    /// <summary>
	    /// The hurt-sound count is read here, so InitAudio must have filled hurtAudioIDs before
	    /// this state is built.
	    /// </summary>
	    public EnemyHurtState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) 
	    { 
	    	parent = newEnt;
	        if (parent.hurtAudioIDs != null)
	        {
	        	hurtAudioCount = parent.hurtAudioIDs.Length;
	        }
	    }
	    public override void OnEnter()
	    {
	        base.OnEnter();
	        // A hit on an unalerted enemy wakes its neighbours.
	        if (!parent.alerted && parent.canAlertOthers)
	        {
	            parent.AlertNearbyEnemies();
	        }
	        PlayHurtAudio();
	        // Floor contact stays off until ExitTransition.
	        parent.ToggleFloorContact(false);
	    }
	    public override void ExitTransition()
	    {
	        parent.ToggleFloorContact(true);
	        // Another hit re-entering Hurt skips the reassessment.
	        if (fsm.nextStateName != name)
	        {
	            parent.HandleExitTransitions();
	        }
	    }
	    int hurtAudioCount = -1;
	    public virtual void PlayHurtAudio()
	    {
	        if (hurtAudioCount > 0)
	        {
	            SoundManager.PlayAudioWithDistance(parent.hurtAudioIDs[Random.Range(0, hurtAudioCount)], parent.transform.position, null, 24f, -1f, Random.Range(parent.minPitch, parent.maxPitch), false);
	        }
	    }
	}

	public class EnemyFrozenState : Entity.FrozenState
	{
		public Enemy parent;
	    public EnemyFrozenState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { parent = newEnt; }
	    public override void Update()
	    {
	        // Thaws through HandleExitTransitions(true), leaving the enemy alerted.
	        if (ChaosStopwatch.Check(freezeStopwatchID))
	        {
	            parent.HandleExitTransitions(true);
	            return;
	        }
	    }
	}

	public class EnemyDeadState : Entity.DeadState
	{
	    public Vector3 lootSpawnLocation;
	    public bool isDead;
	    AttackInfo lastAtk;
	    public bool playDeadEffectAudio = true;
	    int deadAudioCount = -1;
	    public EnemyDeadState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) 
	    {
	    	parent = newEnt;
	        isDead = false;
	        lootSpawnLocation = Vector3.zero;
	        if (parent.deadAudioIDs != null)
	        {
	        	deadAudioCount = parent.deadAudioIDs.Length;
	        }
	    }
		public Enemy parent;
	    public override void OnEnter()
	    {
	        // isDead keeps a second entry from dropping loot or counting the kill again.
	        if (isDead)
	        {
	            return;
	        }
	    	base.OnEnter();
	        if (parent.canAlertOthers)
	        {
	            parent.AlertNearbyEnemies();
	        }
	        EnemyDropLoot();
	        if (playDeadEffectAudio)
	        {
	            PlayDeadAudio();
	        }
	        // Gives up its surround slot and group membership and records the defeat by type;
	        // Level and player kill counts need countDeathInStats, which summoned minions have
	        // off.
	        parent.ReleaseSurroundPoint();
	        parent.currentGroup.Remove(parent.gameObject);
	        GameDataManager.gameData.gameStats.EnemyDefeated(parent.enemyTypeString);
	        isDead = true;
	        if (parent.countDeathInStats)
	        {
	            Level.enemiesDefeatedCount++;
	            lastAtk = parent.health.lastAttack;
	            if (lastAtk != null && lastAtk.entity is Player)
	            {
	                (lastAtk.entity as Player).OnEnemyKill(parent);
	            }
	        }
	    }
	    public override void Update()
	    {
	        base.Update();
	        // Waits for the death animation, then destroys the object or, with destroyOnDeath off,
	        // disables the Enemy component.
	        if (!animPlayed)
	        {
		        return;
	        }
	        if (parent.destroyOnDeath)
	        {
	            Destroy(parent.gameObject);
	        }
	        else
	        {
	            parent.GetComponent<Enemy>().enabled = false;
	        }
	    }
	    public virtual void EnemyDropLoot()
	    {
	        // A zero location means none was set, so the current position is used.
	        if (lootSpawnLocation == Vector3.zero)
	        {
	            lootSpawnLocation = parent.transform.position;
	        }
	        if (parent.dropLoot)
	        {
	        	// Chests use chestLootTableID when set; otherwise LootManager drops by enemy type
	        	// name.
	        	if (parent.dropLootChest)
	        	{
	        		TreasureChest tempTC = GameObject.Instantiate(TreasureChest.Prefab, lootSpawnLocation, Quaternion.identity).GetComponent<TreasureChest>();
	        		if (parent.chestLootTableID != string.Empty)
	        		{
	        			tempTC.lootTableName = parent.chestLootTableID;
	        		}
	        	}
	        	else
	        	{
	            	LootManager.DropLoot(parent.enemyTypeString, lootSpawnLocation);
	        	}
	        }
	    }
	    public virtual void PlayDeadAudio()
	    {
	        SoundManager.PlayAudioWithDistance("EnemyDead", parent.transform.position, null, 24f, -1f, 1f, false);
	        // A general death sound plus one random voice when the array has entries.
	        if (deadAudioCount > 0 )
	        {
	            SoundManager.PlayAudioWithDistance(parent.deadAudioIDs[Random.Range(0, deadAudioCount)], parent.transform.position, null, 24f, -1f, Random.Range(parent.minPitch, parent.maxPitch), false);
	        }
	    }
	}

	public class EnemyFallState : Entity.FallState
	{
	    public Enemy parent;
	    public EnemyFallState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
	    {
	        parent = newEnt;
	    }
	    public override void OnEnter()
	    {
	        // Health goes to -1, the surround slot is released and the enemy leaves the enemies
	        // list before the fall; hurtbox and floor contact are switched off.
	        base.OnEnter();
	        parent.health.healthStat.CurrentValue = -1f;
            parent.ReleaseSurroundPoint();
	        GameController.enemies.Remove(parent.gameObject);
       		parent.anim.PlayDirectional("Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty));
	        if (parent.hurtBoxTransform != null)
	        {
	            parent.hurtBoxTransform.gameObject.SetActive(false);
	        }
	        if (parent.floorContact != null)
	        {
	            parent.floorContact.SetActive(false);
	        }
	    }
	    public override void Update()
	    {
	        base.Update();
	        // After the fall the Dead state handles loot, stats and removal.
	        if (finishedFalling)
	        {
	            fsm.ChangeState("Dead");
		        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Medium, parent.transform.position, parent.transform.position + Vector3.down * 2f);
	            return;
	        }
	    }
	    public override void OnExit()
	    {

	    }
	}
}
