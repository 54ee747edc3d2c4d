/*
 * Enemy skills nested in Enemy, each a SkillState the AI reaches through HandleExtraSkills:
 * straight and diagonal dashes, a speed rush, a lunge, an ice lance, a blizzard, stealth, a random
 * teleport, regeneration and summoning. The lunge, lance, blizzard and teleport use the base
 * windup, ExecuteSkill and queued-exit cycle; the others override Update with their own timing.
 * Movement skills add override mods to the parent's dash and airborne stats on entry and remove
 * them on exit, switching off floor contact and the fall-prevention collider while they move. Rush
 * and stealth hand their long-running part to a coroutine on the parent so it outlives the state.
 */
using Chaos.AnimatorExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public partial class Enemy
{
	/// <summary>
	/// Single dash toward, away from or randomly relative to the target, with optional pit-crossing
	/// rules. IsReady computes and caches dashVector and destinationPosition; OnEnter turns the
	/// distance into a duration at dashSpeed; FixedUpdate polls IsDashing, which begins the exit
	/// stopwatch when the dash ends, and Update leaves once it passes.
	/// </summary>
	public class DashState : SkillState
	{

		public bool dashRandom;
        public bool dashAway;
        public float dashSpeed;
        public float dashDuration;
        public float dashRange;
        public bool dashOverPits;
        public bool onlyDashOverPits;
        public float randomOffSet;
        public bool disableFloorContact;
        public bool playDashEffects;
        public bool isDashing;
        public Vector2 dashVector;
        public Vector2 destinationPosition;
        public bool destinationIsSafe;
        public float distanceTodestination;
        public bool allowReset;
        public bool trackTarget = true;
        public bool getRandomNearby = true;
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        public BoolVarStatMod airborneStatMod;

		public DashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			// When usable at the current difficulty, the parent's line-of-sight mask becomes walls
			// and obstacles for every check using lineOfSightLayerMask, not just this skill's.
			if (newReq <= parent.CurrentDifficulty)
			{
				parent.lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
			}
			playPowerUpAudio = false;
			dashOverPits = false;
			onlyDashOverPits = false;
			dashRandom = false;
            dashAway = false;
			dashSpeed = 30f;
			dashRange = 6f;
		    randomOffSet = 0f;
		    disableFloorContact = true;
		    playDashEffects = true;
		    // dashDuration is still 0 here; OnEnter writes the real speed and duration into both
		    // mods before adding them.
		    dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeed, 10, VarStatModType.OverrideWithMods);
        	dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);
        	airborneStatMod = new BoolVarStatMod(skillID, true, 5);
		}
		public override bool IsReady()
		{
			if (!base.IsReady())
			{
				return false;
			}
			// Without movement or a target, a 1 second cooldown makes later calls fail at the base
			// check until it ends.
			if (!parent.CanMove || parent.closestTargetInfo == null)
			{
				StartCooldown(1f);
				return false;
			}
	        dashVector = GetDashVector(parent.closestTargetInfo.position);
	        destinationPosition = GetDestinationVector(parent.transform.position, parent.closestTargetInfo.position);
            // destinationIsSafe is true when the destination is non-zero and the 0.25-radius
            // CheckCircle on the pit layer passes; pit dashers wait 1 second when it is false.
            destinationIsSafe = destinationPosition != Vector2.zero && Globals.CheckCircle(destinationPosition, 0.25f, ChaosCollisions.layerPit);
            if (dashOverPits && !destinationIsSafe)
            {
            	StartCooldown(1f);
            	return false;
            }
            // After a pit crossing (allowReset is set on entry), the skill stays ready while
            // HasLineOfSight over the pit layer within 1.5 units reports false; this comes before
            // the onlyDashOverPits refusal.
            if (dashOverPits && allowReset && !Entity.HasLineOfSight(parent.transform.position, parent.closestTargetInfo.position, 1.5f, ChaosCollisions.layerPit, true))
            {
            	return true;
            }
	        if (onlyDashOverPits)
	        {
	        	StartCooldown(0.5f);
	        	return false;
	        }
			return true;
		}
	    public virtual Vector2 GetRandomVector()
	    {
	        return UnityEngine.Random.insideUnitCircle * randomOffSet;
	    }
	    /// <summary>
	    /// Unit direction to the target, flipped when dashing away, plus up to randomOffSet of
	    /// jitter before normalising. Enemy (0,0), target (3,4), no jitter: (0.6, 0.8); away:
	    /// (-0.6, -0.8). dashRandom re-rolls dashAway at 50% on each call.
	    /// </summary>
	    public virtual Vector2 GetDashVector(Vector2 givenTargetLoc)
	    {
	        if (dashRandom)
			{
				dashAway = UnityEngine.Random.Range(0, 2) == 0;
			}
	        return ((givenTargetLoc - (Vector2)parent.transform.position) * (dashAway ? -1f : 1f) + GetRandomVector()).normalized;
	    }
	    /// <summary>
	    /// Aims at the target itself when dashing toward it with trackTarget and it is nearer than
	    /// dashRange, else at dashRange along dashVector; the linecast against walls and obstacles
	    /// gives the stop point, pulled back 0.5 along the dash. Enemy (0,0), target (3,4), range
	    /// 6: distance 5 &lt; 6, so (3,4) is the end, and a linecast result of (3,4) becomes (2.7,
	    /// 3.6).
	    /// </summary>
	    public virtual Vector2 GetDestinationVector(Vector2 givenPosition, Vector2 givenTargetLoc)
	    {
        	return Globals.GetLinecastVector(givenPosition, !dashAway && trackTarget && Vector2.Distance(givenPosition, givenTargetLoc) < dashRange ? givenTargetLoc : givenPosition + dashVector * dashRange, ChaosCollisions.layerAllWallAndObst) - dashVector * 0.5f;
	    }
	    public override void OnEnter()
	    {
	    	base.OnEnter();
		    parent.anim.Play(castingAnimName, -1, 0f);
            // A valid destination re-aims the dash straight at it, dropping the jitter.
            if (destinationIsSafe)
            {
    	        dashVector = (destinationPosition - (Vector2)parent.transform.position).normalized;
            }
	        distanceTodestination = Vector2.Distance(parent.transform.position, destinationPosition);
	        // Distance over speed, e.g. 4.5 units at 30 gives 0.15 seconds; the dash timer and
	        // duration mod use this value.
	        dashDuration = distanceTodestination / dashSpeed;
	        // Remembers a safe pit crossing for the next IsReady.
	        allowReset = destinationIsSafe && dashOverPits;
	        parent.movement.dashVector = dashVector;
        	dashSpeedMod.modValue = dashSpeed;
        	dashDurationMod.modValue = dashDuration;
	        parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
	        parent.movement.dashDurationStat.AddMod(dashDurationMod);
	        parent.movement.dashTimer = dashDuration;
	        parent.airborneStat.AddMod(airborneStatMod);
	        if (playDashEffects)
            {
    	        PlayDashEffects();
            }
	        // A pit dasher without a safe destination starts not dashing; otherwise the dash runs
	        // until IsDashing ends it.
	        isDashing = dashOverPits ? destinationIsSafe : true;
	        parent.ToggleFloorContact(!disableFloorContact);
	        parent.TogglePreventFallCollider(false);
	    }
		public override void Update()
		{
			// Leaves only after IsDashing has begun the exit stopwatch and it has passed.
			if (!isDashing && ChaosStopwatch.Check(exitStopwatchID))
			{
				ExitTransition();
			}
		}
        public override void FixedUpdate()
        {
            if (isDashing)
            {
                isDashing = IsDashing();
            }
        }
	    /// <summary>
	    /// Removes the mods and restores floor contact, airborne state and fall prevention, so an
	    /// interrupted dash leaves none of them behind.
	    /// </summary>
	    public override void OnExit()
	    {
	    	base.OnExit();
	        parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod.ID);
	        parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
	        parent.movement.EndMovement();
	        parent.ToggleFloorContact(true);
	        parent.airborneStat.RemoveMod(airborneStatMod);
	        parent.TogglePreventFallCollider(true);
	    }
	    /// <summary>
	    /// Keeps dashing while DashToTarget reports false and either a safe destination is paired
	    /// with speed squared above Fall.minSqrVelocityToNotFall (speed 30 gives 900) or the 2-unit
	    /// probe ahead has line of sight on all layers. Otherwise begins the exit stopwatch and
	    /// returns false.
	    /// </summary>
	    public virtual bool IsDashing()
	    {
    		if (!parent.movement.DashToTarget(null, false, false, true))
    		{
    			if (destinationIsSafe && dashSpeed * dashSpeed > Fall.minSqrVelocityToNotFall || Entity.HasLineOfSight(parent.transform.position, (Vector2)parent.transform.position + dashVector * 2f, 5f, ChaosCollisions.layerAll, false))
    			{
    				return true;
    			}
    		}
        	exitStopwatchID = ChaosStopwatch.Begin(exitTime);
    		return false;
	    }
	    /// <summary>
	    /// Sound, an air burst along the movement's dash vector, and a dust burst angled opposite
	    /// the dash.
	    /// </summary>
	    public virtual void PlayDashEffects()
	    {
	        SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
	        DashAirBurstPool.Burst(parent.hurtBoxTransform.position, parent.movement.dashVector, true);
	        DustEmitter tempDustEmitter = PoolManager.GetPoolItem<DustEmitter>();
	        tempDustEmitter.EmitDirBurst(15, Globals.GetRotationVector(-dashVector).z, emitPosition: parent.transform.position);
	    }
	}
	/// <summary>
	/// Reaches a free spot near the target in one or two legs at 45° to the direct line, on a
	/// randomly chosen side. FixedUpdate clears isDashing when a leg ends and Update re-arms it,
	/// which is how dashDelay pauses between legs; repeatChance can restart the skill after the
	/// first leg.
	/// </summary>
	public class DiagonalDashState : SkillState
	{
		public bool singleDash;
		float dashDistance;
		Vector2 currentPosition;
		Vector2 targetLocation;
		Vector2 diffVector;
		Vector2 perpendVector;
		Vector2 primaryDashVector;
		Vector2 secondaryDashVector;
		public float dashSpeed = 32f;
		public float dashDuration = 0.125f;
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        public BoolVarStatMod airborneStatMod;
		bool positiveArc;
		bool isDashing;
		bool dashComplete;
		bool firstDashComplete;
		bool dashEffectPlayed;
		public float dashDelay;
		ChaosQuickStopwatch delayStopwatch;
		public float repeatChance;
		bool repeatChecked;
		public DiagonalDashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			// Same difficulty-gated change to the parent's line-of-sight mask as DashState.
			if (newReq <= parent.CurrentDifficulty)
			{
				parent.lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
			}
			playPowerUpAudio = false;
			delayStopwatch = new ChaosQuickStopwatch(dashDelay);
			dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeed, 10, VarStatModType.OverrideWithMods);
        	dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);
        	airborneStatMod = new BoolVarStatMod(skillID, true, 5);
		}
		public override void OnEnter()
		{
			// Zero marks no usable spot or no target: the skill takes its normal cooldown and
			// exits before base.OnEnter, so no in-progress flag or power-up effect is set.
			targetLocation = parent.closestTargetInfo == null ? Vector2.zero : Entity.GetAvailableNearbyLocation(parent.closestTargetInfo.position, false, true);
			if (targetLocation == Vector2.zero)
			{
				StartCooldown(-1);
				ExitTransition();
				return;
			}
	    	base.OnEnter();
			currentPosition = parent.transform.position;
			// Each leg is 0.7071 of the straight distance, so two 45° legs cover it: for 10 units
			// each leg is about 7.07 long with 5 units of forward progress, about 0.22 seconds at
			// speed 32.
			dashDistance = Vector2.Distance(targetLocation, currentPosition) * 0.7071f;
			diffVector = (targetLocation - currentPosition).normalized;
			perpendVector = Globals.GetPerpendicular(diffVector, UnityEngine.Random.value < 0.5f);
			primaryDashVector = (diffVector + perpendVector).normalized;
			secondaryDashVector = (diffVector - perpendVector).normalized;
			dashDuration = dashDistance/dashSpeed;
        	dashSpeedMod.modValue = dashSpeed;
        	dashDurationMod.modValue = dashDuration;
	        parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
	        parent.movement.dashDurationStat.AddMod(dashDurationMod);
	        parent.movement.dashTimer = dashDuration;
			targetVector = primaryDashVector;
	        parent.movement.dashVector = targetVector;
			isDashing = true;
			firstDashComplete = false;
			dashEffectPlayed = false;
			// With no repeat chance there is nothing to roll, so the roll counts as done.
			repeatChecked = repeatChance <= 0f;
			parent.ToggleFloorContact(false);
	        parent.TogglePreventFallCollider(false);
			parent.airborneStat.AddMod(airborneStatMod);
			parent.FaceTarget(currentPosition + targetVector, parent.animFacingDirections, false);
			parent.anim.Play(castingAnimName, -1, 0f);
		}
		public override void Update()
		{
			// While the between-leg delay runs, isDashing stays false and FixedUpdate does
			// nothing.
			if (delayStopwatch.IsRunning)
			{
				return;
			}
			// Effects play once per leg: FixedUpdate clears dashEffectPlayed after the first leg
			// unless singleDash.
			if (!dashEffectPlayed)
			{
				dashEffectPlayed = true;
				PlayDashEffects(targetVector);
			}
			// Rolled once, after the first leg; success re-enters this state for a fresh dash.
			if (firstDashComplete && !repeatChecked)
			{
				if (UnityEngine.Random.value < repeatChance)
				{
					fsm.ChangeState(name, true);
					return;
				}
				repeatChecked = true;
			}
			// Finished only when the current leg has ended and the first leg is complete; for
			// singleDash FixedUpdate sets dashComplete after the first leg, ending here.
			isDashing = !(dashComplete && firstDashComplete);
			if (isDashing)
			{
				return;
			}
			ExitTransition();
		}
        public override void FixedUpdate()
        {
        	if (isDashing)
        	{
	    		currentPosition = parent.transform.position;
		    		// DashToTarget reports whether the current leg has ended.
		    		dashComplete = parent.movement.DashToTarget(null, false, false, false);
		    	if (dashComplete)
		    	{
		    		isDashing = false;
		    		if (!firstDashComplete)
		    		{
		    			firstDashComplete = true;
		    			dashComplete = singleDash;
		    			dashEffectPlayed = singleDash;
		    			if (singleDash)
		    			{
		    				return;
		    			}
						targetVector = secondaryDashVector;
				        parent.movement.dashVector = targetVector;
						parent.FaceTarget(currentPosition + targetVector, parent.animFacingDirections, false);
						// With a delay the idle animation plays while delayStopwatch runs; without
						// one the second leg begins in the same physics step.
						if (dashDelay > 0f)
						{
							delayStopwatch.IsRunning = true;
							parent.anim.Play("Idle", -1, 0f);
						}
						else
						{
							dashComplete = parent.movement.DashToTarget(null, false, false, true);
						}
		    		}
		    		return;
		    	}
				// Restarting the casting animation at time 0 each step holds its first frame
				// during the leg.
				parent.anim.Play(castingAnimName, -1, 0f);
		    }
        }
	    /// <summary>
	    /// Restores movement, floor contact, fall prevention and airborne state however the dash
	    /// ends.
	    /// </summary>
	    public override void OnExit()
	    {
	    	base.OnExit();
	        parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod.ID);
	        parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
	        parent.movement.EndMovement();
	        parent.ToggleFloorContact(true);
	        parent.TogglePreventFallCollider(true);
	        parent.airborneStat.RemoveMod(airborneStatMod);
	    }
	    public void PlayDashEffects(Vector2 givenVector)
	    {
	        SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
	        DashAirBurstPool.Burst(parent.hurtBoxTransform.position, givenVector, true);
	        DustEmitter tempDustEmitter = PoolManager.GetPoolItem<DustEmitter>();
	        tempDustEmitter.EmitDirBurst(15, Globals.Vector3AngleWithPivot(Vector3.up, Vector3.zero, new Vector3(givenVector.x, -givenVector.y, 0f)), emitPosition: parent.transform.position);
	    }
	}

	/// <summary>
	/// Winds up, then raises move and animation speed while the enemy moves on to other states.
	/// OnEnter starts Rushing on the parent; once it sets chargeUpComplete, Update calls
	/// ExitTransition. The coroutine keeps the boost until maxRushTime, an Attack, Hurt or Dead
	/// state, a lost target, or arrival within attackRadius.
	/// </summary>
	public class RushState : SkillState
	{
		public float maxRushTime = 2f;
		public float rushSpeedIncrease = 1.75f;
		GameObject rushTrailPrefab;
		NumVarStatMod animSpeedMod;
		NumVarStatMod rushSpeedMod;
		bool chargeUpComplete;
		public RushState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
		    rushTrailPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/RushTrail.prefab");
			animSpeedMod = new NumVarStatMod(skillID, 2f, modType: VarStatModType.Multiplicative);
			rushSpeedMod = new NumVarStatMod(skillID, rushSpeedIncrease, modType: VarStatModType.Multiplicative);
		}
		public override bool IsReady()
		{
			return base.IsReady() && parent.CanMove;
		}
		public override void OnEnter()
		{
	    	base.OnEnter();
		    parent.movement.EndMovement();
		    chargeUpComplete = false;
	        SoundManager.PlayAudioWithDistance("RushChargeUp", parent.transform.position, null, 24f, -1f, 1f, false);
        	// Boost grows with difficulty: Lerp(1, 1.75, 0.5) gives 1.375.
        	rushSpeedMod.modValue = Mathf.Lerp(1f, rushSpeedIncrease, currentDiffValue);
		    parent.StartCoroutine(Rushing());
		}
		public override void Update()
		{
			parent.anim.PlayDirectional("Attack" + parent.facingDirection);
		    if (chargeUpComplete)
		    {
		        ExitTransition();
		    }
		}
        /// <summary>
        /// Left empty so the base OnExit does not clear enemySkillUseInProgress or the power-up
        /// effect; the coroutine clears both when the rush ends, which also keeps HandleExtraSkills
        /// from starting another skill meanwhile.
        /// </summary>
        public override void OnExit()
        {
        }
        IEnumerator Rushing()
        {
            // The trail follows the hurtbox, or the root without one, and is destroyed when the
            // rush ends.
            Transform trailParentTrans = parent.hurtBoxTransform == null ? parent.transform : parent.hurtBoxTransform;
            GameObject trail = UnityEngine.Object.Instantiate<GameObject>(rushTrailPrefab, trailParentTrans.position, Quaternion.identity);
            trail.transform.SetParent(trailParentTrans);
			parent.enemySkillUseInProgress = true;
            yield return new WaitForSeconds(StdWindupTime);
            chargeUpComplete = true;
            int rushStopwatchID = ChaosStopwatch.Begin(maxRushTime);
	        parent.movement.moveSpeedStat.AddMod(rushSpeedMod);
	        parent.animSpeedHandler.Modify(animSpeedMod, true);
            yield return null;
            // The target refresh is part of the loop test, so losing the target ends the boost
            // too.
            while (!ChaosStopwatch.Check(rushStopwatchID) && !fsm.currentStateName.Contains("Attack") && !fsm.currentStateName.Contains("Hurt") && !fsm.currentStateName.Contains("Dead") && parent.UpdateTargetInfo() != null && Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) > parent.attackRadius)
            {
                yield return null;
            }
            DeactivatePowerUpEffect();
            UnityEngine.Object.Destroy(trail);
            parent.movement.moveSpeedStat.RemoveMod(rushSpeedMod.ID);
            parent.animSpeedHandler.Modify(animSpeedMod, false);
			parent.enemySkillUseInProgress = false;
        }
	}
	/// <summary>
	/// Attack that dashes along the aim vector after a windup. ExecuteSkill skips the base until
	/// the lunge has landed, so windupComplete stays false and the base Update calls ExecuteSkill
	/// each frame after the windup: the first call launches, FixedUpdate moves until DashToTarget
	/// reports done, and OnLungeComplete queues the exit.
	/// </summary>
	public class LungeState : SkillState
	{
		public string attackAnimName = "Attack";
		public bool appendFacingDirectionToAtkAnim = true;
		public float attackAnimActiveTime;
		public string attackSkillID = string.Empty;
		string originalAttackSkillID;
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        public BoolVarStatMod airborneStatMod;
        public float dashSpeed = 20f;
        public float dashDuration = 0.15f;
        public bool rotationalAttackAnim;
        public Vector2 rotationVec;
        bool attackAudioPlayed;
        public bool lungeStarted;
        public bool lungeCompleted;
		public LungeState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			airborneStatMod = new BoolVarStatMod(skillID, true, 5);
        	dashSpeedMod = new NumVarStatMod(skillID, dashSpeed, 10, VarStatModType.OverrideWithMods);
        	dashDurationMod = new NumVarStatMod(skillID, dashDuration, 10, VarStatModType.OverrideWithMods);
		}
		public override void OnEnter()
		{
	    	base.OnEnter();
		    // A rooted enemy leaves at once; base.OnEnter has already started the cooldown.
		    if (!parent.CanMove)
		    {
		    	ExitTransition();
		    	return;
		    }
		    parent.movement.EndMovement();
		    // targetVector was aimed hurtbox to hurtbox by base.OnEnter.
		    parent.movement.dashVector = targetVector;
			// -1 means twice the standard windup (1 second at difficulty 0); the result is stored,
			// so later entries keep the first value.
			if (windupTime < 0f)
			{
				windupTime = StdWindupTime * 2f;
			}
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
		    lungeStarted = false;
		    lungeCompleted = false;
		    // The hitbox uses the lunge's skill ID until OnExit restores the parent's
		    // attackSkillID.
		    if (parent.attack != null)
		    {
		    	parent.attack.SetAttackInfo(parent.skillCategory, attackSkillID, 1);
		    }
        	dashSpeedMod.modValue = dashSpeed;
        	dashDurationMod.modValue = dashDuration;
	        parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
	        parent.movement.dashDurationStat.AddMod(dashDurationMod);
	        parent.movement.dashTimer = dashDuration;
		    attackAudioPlayed = false;
	        SoundManager.PlayAudioWithDistance("AirWindup", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
	        parent.TogglePreventFallCollider(false);
		}
        public override void FixedUpdate()
        {
            if (lungeStarted && !lungeCompleted)
            {
                if (parent.movement.DashToTarget(null, false, false, true))
                {
                    OnLungeComplete();
                }
            }
        }
        public override void WindupUpdate()
        {
			// Without a casting animation the attack animation plays during windup, suffixed with
			// facing when appendFacingDirectionToAtkAnim is set.
			if (castingAnimName == string.Empty)
			{
				parent.anim.PlayDirectional(attackAnimName + (appendFacingDirectionToAtkAnim ? parent.facingDirection.ToString() : string.Empty));
			}
			else
			{
				parent.anim.Play(castingAnimName);
			}
		}
		public override void OnExit()
		{
			base.OnExit();
			parent.airborneStat.RemoveMod(airborneStatMod);
	        parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
	        parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
	        parent.movement.EndMovement();
            if (parent.attack != null)
            {
                parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID, 1);
            }
	        parent.TogglePreventFallCollider(true);
	        parent.ToggleFloorContact(true);
		}
        public override void ExecuteSkill()
        {
            if (lungeCompleted)
            {
            	base.ExecuteSkill();
            }
            if (!lungeStarted)
            {
                lungeStarted = true;
        		parent.airborneStat.AddMod(airborneStatMod);
                parent.ToggleFloorContact(false);
                // Rotational animations turn the attack object to the aim vector, mirrored on x
                // when facing left, starting at attackAnimActiveTime.
                if (rotationalAttackAnim)
                {
			        rotationVec = targetVector;
			        if (!parent.isFacingRight)
			        {
			        	rotationVec.x *= -1f;
			        }
                    parent.attack.transform.localEulerAngles = Globals.GetRotationVector(rotationVec);
                    parent.anim.Play(attackAnimName, -1, attackAnimActiveTime);
                }
                else
                {
                    parent.anim.PlayDirectional(attackAnimName + (appendFacingDirectionToAtkAnim ? parent.facingDirection.ToString() : string.Empty), -1, attackAnimActiveTime);
                }
                if (!attackAudioPlayed && parent.attackAudioID != string.Empty)
                {
                	attackAudioPlayed = true;
                    SoundManager.PlayAudioWithDistance(parent.attackAudioID, parent.transform.position, null, 24f, -1f, UnityEngine.Random.Range(parent.minPitch, parent.maxPitch), false);
                }
            }
        }
		/// <summary>
		/// Ends the airborne state and begins the exit stopwatch, using the standard exit time when
		/// exitTime is -1; the next ExecuteSkill call then completes the base cycle.
		/// </summary>
		public virtual void OnLungeComplete()
		{
			lungeCompleted = true;
	        DeactivatePowerUpEffect();
			parent.airborneStat.RemoveMod(airborneStatMod);
			exitQueued = true;
			if (exitTime < 0f)
			{
				exitTime = StdExitTime;
			}
			exitStopwatchID = ChaosStopwatch.Begin(exitTime);
		}		
	}

	/// <summary>
	/// Spawns a lance at the hand on entry, keeps it aimed at the target through the windup, and
	/// sends it along targetVector on execute; an interrupted windup destroys the lance.
	/// </summary>
	public class IceLanceState : SkillState
	{
		Projectile currentIL;
	    public Transform followTrans;
	    public string throwFollowAnimName;
		public IceLanceState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
		    // followTrans is null at this point, so the hurtbox becomes the hold point; assigning
		    // followTrans later replaces it.
		    if (followTrans == null)
		    {
		        followTrans = parent.hurtBoxTransform;
		    }
		}
        public override void OnEnter()
        {
	    	base.OnEnter();
            parent.movement.EndMovement();
        	parent.anim.Play(castingAnimName);
        	currentIL = this.ChaosInst<IceLance>(IceLance.Prefab, followTrans.position);
        	currentIL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
        }
        public override void OnExit()
        {
            base.OnExit();
            if (!WindupCheck && currentIL != null)
            {
                UnityEngine.Object.Destroy(currentIL.gameObject);
            }
        }
        /// <summary>
        /// Counts the windup as over when the lance, target or target hurtbox is gone, so the base
        /// Update stops calling WindupUpdate before it touches them.
        /// </summary>
        public override bool WindupCheck
        {
            get
            {
				return base.WindupCheck || currentIL == null || parent.closestTargetInfo == null || parent.closestTargetInfo.hurtBoxTransform == null;
            }
        }
        public override void WindupUpdate()
        {
            // Re-targets each frame so the lance tracks a moving target until release.
            UpdateTargetVector(true);
            currentIL.transform.position = followTrans.position;
            currentIL.transform.localEulerAngles = Globals.GetRotationVector(targetVector);
            currentIL.RefreshFlightTime();
        }
        public override void ExecuteSkill()
        {
			base.ExecuteSkill();
            DeactivatePowerUpEffect();
            if (throwFollowAnimName != string.Empty)
            {
            	parent.anim.Play(throwFollowAnimName);
            }
            if (currentIL != null)
            {
                currentIL.anim.Play("Idle");
                currentIL.moveVector = targetVector;
            }
        	SoundManager.PlayAudioWithDistance("HeavySwing", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }
	}

	/// <summary>
	/// Marks an area with a casting circle during the windup, then spawns a Blizzard there that
	/// takes over the circle.
	/// </summary>
	public class BlizzardState : SkillState
	{
    	CastingCircle castingCircle;
		public Color castingCircleColor;
		public float blizzardRadius = 4f;
		public int maxHits = 10;
		public float castRange = 5f;
		public Vector2 targetLocation;
		public BlizzardState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			castRange = 5f;
			castingCircleColor = CastingCircle.enemyColor;
		}
		public override void OnEnter()
		{
	    	base.OnEnter();
			parent.anim.Play(castingAnimName);
	    	// Offset to the target, clamped to castRange, then made absolute. Enemy (0,0), target
	    	// (6,8): length 10 exceeds 5, so the blizzard lands at (3,4).
	    	targetLocation = (Vector2)(parent.closestTargetInfo == null ? parent.transform.position : parent.closestTargetInfo.position - parent.transform.position);
        	if (targetLocation.magnitude > castRange)
        	{
        		targetLocation = targetLocation.normalized * castRange;
        	}
        	targetLocation += (Vector2)parent.transform.position;
			// -1 becomes twice the standard exit time (1.5 seconds at difficulty 0) and is kept
			// for later casts; the circle is drawn over the same time.
			if (windupTime < 0f)
			{
				windupTime = StdExitTime * 2f;
			}
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
			castingCircle = CastingCirclePool.Spawn("Draw", targetLocation, false, null, true, false, 0f, blizzardRadius, 0f, castingCircleColor, windupTime);
	        SoundManager.PlayAudioWithDistance("WindHowl", parent.transform.position, null, 24f, 1f, 1f, false);
		}
        public override void OnExit()
        {
            base.OnExit();
            // Interrupted before the cast, so the circle is cleared.
            if (!WindupCheck && castingCircle != null)
            {
                castingCircle.Reset();
            }
        }
        public override void ExecuteSkill()
        {
			base.ExecuteSkill();
			Blizzard newBlizzard = this.ChaosInst<Blizzard>(Blizzard.Prefab, targetLocation);
			newBlizzard.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			newBlizzard.maxHitCount = maxHits;
			newBlizzard.castingCircle = castingCircle;
			newBlizzard.castingCircleColor = castingCircleColor;
			CameraController.ShakeCamera(1f);
        }
	}

	/// <summary>
	/// Fades into stealth, then keeps the enemy hidden through a coroutine on the parent. Past half
	/// of stealthEnterTime the power-up effect goes and the stealth tint appears; at its end
	/// StealthMode starts and the state exits. StealthMode slows the enemy, takes it off
	/// GameController.enemies and listens for damage until the duration ends, a non-hitstun hit
	/// lands, or an interrupt state is reached, then restores everything.
	/// </summary>
	public class StealthState : SkillState
	{
		public float stealthEnterTime;
		public float stealthDuration;
		public float stealthMoveSpeedReduction;
		public bool endStealth;
		public bool isStealthed;
		private bool effectDeactivated;
		public bool disableParentSprite;
	    public SpriteRenderer parentSprite;
	    public bool disableShadowSprite = true;
	    public SpriteRenderer parentShadowSprite;
	    public bool disableHurtBox;
	    public bool disableFloorCollider;
	    private AnimationClip stealthAnim;
	    public Color prevFlashColor;
	    public Color prevOutlineColor;
	    public float prevFlashAmount;
	    private Material curMaterial;
	    public Color outlineColor = new Color32(200, 200, 200, 30);
	    public Color stealthColor = new Color32(0, 0, 0, 30);
	    public string[] interruptStates;
	    public string[] flashAlteringStates;
	    public bool ignoreFlashAlteringStates;
	    public int stealthStopwatchID = -1;
	    public bool noHitStunInterrupt;

		public StealthState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			parentSprite = null;
			parentShadowSprite = null;
			stealthEnterTime = 1f;
			stealthDuration = 3f;
			stealthMoveSpeedReduction = -0.25f;
			disableHurtBox = false;
			disableParentSprite = false;
			disableFloorCollider = false;
			// Substring lists: StealthCheck ends stealth when the state name contains an interrupt
			// entry, and the flash-altering entries keep the stealth exit from overwriting that
			// state's flash amount.
			interruptStates = new string[] { "Attack", "Hurt", "Dead", "Fall" };
			flashAlteringStates = new string[] { "Hurt", "Dead", "Fall" };
			usePowerUpEffect = false;
			playPowerUpAudio = false;
		}
        public override void OnEnter()
        {
            // Colours are saved before ActivatePowerUpEffect changes the outline, so they can be
            // put back later.
            curMaterial = parent.spriteRenderer.material;
            prevFlashColor = curMaterial.GetColor("_FlashColor");
            prevFlashAmount = curMaterial.GetFloat("_FlashAmount");
            prevOutlineColor = curMaterial.GetColor("_OutlineColor");
            if (stealthAnim == null)
            {
            	stealthAnim = parent.anim.GetAnimClip(castingAnimName);
            }
	    	base.OnEnter();
        	parent.anim.Play(castingAnimName);
            ActivatePowerUpEffect(spellCastColor);
			stealthStopwatchID = ChaosStopwatch.Begin(stealthEnterTime);
			endStealth = false;
			effectDeactivated = false;
        }
		public override void Update()
		{
			float tempTimePercentage = ChaosStopwatch.GetTimePercentage(stealthStopwatchID);
			// With stealthEnterTime 1: tint at 0.5 seconds, stealth mode at 1 second.
			if (!effectDeactivated && tempTimePercentage > 0.5f)
			{
				effectDeactivated = true;
				DeactivatePowerUpEffect(true);
				ToggleStealthEffects(true);
			}
			if (tempTimePercentage >= 1f)
			{
				// Runs on the parent, so it continues after this state exits.
				parent.StartCoroutine(StealthMode());
				ExitTransition();
			}
		}
        public override void OnExit()
        {
            base.OnExit();
            // Exit before halfway: the power-up effect is still on.
            if (!effectDeactivated)
            {
                DeactivatePowerUpEffect();
            }
            // StealthCheck(false) tests the next state; entering an interrupt state restores the
            // saved colours, while a normal exit leaves the tint for StealthMode.
            if (!StealthCheck(false))
            {
                ToggleStealthEffects();
            }
        }
        /// <summary>
        /// On: stealth flash colour at full amount and the stealth outline. Off: saved flash colour
        /// and outline, and the saved flash amount unless ignoreFlash.
        /// </summary>
        public virtual void ToggleStealthEffects(bool status = false, bool ignoreFlash = false)
        {
            if (parent.armorFlashInCoroutine != null)
            {
                parent.StopCoroutine(parent.armorFlashInCoroutine);            
            }
            if (status)
            {
                curMaterial.SetColor("_FlashColor", stealthColor);
                parent.SetOutlineColor(outlineColor);
                curMaterial.SetFloat("_FlashAmount", 1f);
            }
            else
            {
                curMaterial.SetColor("_FlashColor", prevFlashColor);
                if (!ignoreFlash)
                {
                    curMaterial.SetFloat("_FlashAmount", prevFlashAmount);
                }
                parent.SetOutlineColor(prevOutlineColor);
            }
        }
        /// <summary>
        /// Hides or shows the parts selected by the disable flags, then applies the matching
        /// colours.
        /// </summary>
        public virtual void ToggleStealth(bool status = false, bool ignoreFlash = false)
        {
            if (disableParentSprite && parentSprite != null)
            {
                parentSprite.gameObject.SetActive(!status);
            }
            if (disableShadowSprite && parentShadowSprite != null)
            {
                parentShadowSprite.gameObject.SetActive(!status);
            }
            if (disableHurtBox && parent.hurtBoxCollider != null)
            {
                parent.hurtBoxTransform.gameObject.SetActive(!status);
            }
            if (disableFloorCollider && parent.floorCollider != null)
            {
                parent.floorContact.SetActive(!status);
            }
            isStealthed = status;
            ToggleStealthEffects(status, ignoreFlash);
        }
        public void EndStealth()
        {
            endStealth = true;
            isStealthed = false;
        }
        /// <summary>
        /// Hits that can hitstun do not end stealth from here; other hits end it and set
        /// noHitStunInterrupt, which makes StealthMode restore the flash amount.
        /// </summary>
        public void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null)
        {
            if (givenAtkInfo.canHitStun)
            {
                return;
            }
            EndStealth();
            noHitStunInterrupt = true;
        }
        public virtual IEnumerator StealthMode()
        {
            noHitStunInterrupt = false;
            ToggleStealth(true);
            int durationStopwatchID = ChaosStopwatch.Begin(stealthDuration);
            parent.movement.moveSpeedStat.AddMod(new NumVarStatMod("StealthSlow", stealthMoveSpeedReduction, 5, VarStatModType.Multiplicative));
            // Off the shared enemies list while hidden; AddEnemy puts it back afterwards unless
            // the enemy is dead.
            GameController.enemies.Remove(parent.gameObject);
            parent.health.takeDamageActualHandlers += OnTakeDamage;
            while (!ChaosStopwatch.Check(durationStopwatchID) && !endStealth && StealthCheck())
            {
                yield return null;
            }
            bool ignoreFlash = false;
            // If the enemy is now in a Hurt, Dead or Fall state, its flash amount is left to that
            // state.
            if (!ignoreFlashAlteringStates)
            {
	            for (int i = 0; i < flashAlteringStates.Length; i++)
	            {
	                if (fsm.currentStateName.Contains(flashAlteringStates[i]))
	                {
	                    ignoreFlash = true;
	                    break;
	                }
	            }
	        }
            if (noHitStunInterrupt)
            {
                ignoreFlash = false;
            }
            parent.health.takeDamageActualHandlers -= OnTakeDamage;
            ToggleStealth(false, ignoreFlash);
            // The cooldown restarts when stealth ends.
            StartCooldown();
            parent.movement.moveSpeedStat.RemoveMod("StealthSlow");
            if (!fsm.currentStateName.Contains("Dead"))
            {
                Enemy.AddEnemy(parent.gameObject);
            }
            yield break;
        }
        /// <summary>
        /// True when the current state name (or the next one, with checkCurrentState false)
        /// contains no interrupt entry.
        /// </summary>
        public virtual bool StealthCheck(bool checkCurrentState = true)
        {
            string tempStateName = checkCurrentState ? fsm.currentStateName : fsm.nextStateName;
            for (int i = 0; i < interruptStates.Length; i++)
            {
                if (tempStateName.Contains(interruptStates[i]))
                {
                    return false;
                }
            }
            return true;
        }
	}

	/// <summary>
	/// Moves the enemy instantly to a random point around its target. IsReady tries up to three
	/// random directions and keeps the first location passing the clearance check; OnEnter jumps
	/// there, and ExecuteSkill adds the exit portal, sound and facing.
	/// </summary>
	public class RandomTeleportState : SkillState
	{
	    public bool spawnInitialPortal = true;
	    public bool spawnExitPortal = true;
	    public Vector2 targetPosition;
	    public float teleportRange;
	    public Vector2 teleportVector;
	    public Vector2 teleportLocation;

	    public RandomTeleportState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
	    {

			usePowerUpEffect = false;
			windupTime = 0f;
			// exitTime 0 is used as is by the base ExecuteSkill instead of the standard exit time.
			exitTime = 0f;
	        teleportRange = 6.5f;
	    }
		public override bool IsReady()
		{
			// Calls BaseSkillIsReady directly; LocationIsReady also stores teleportLocation for
			// OnEnter.
			return BaseSkillIsReady() && LocationIsReady();
		}
	    public bool LocationIsReady()
	    {
	        if (parent.closestTargetInfo != null)
	        {
	            targetPosition = parent.closestTargetInfo.position;
	            // Up to three tries at a 0.25-radius CheckCircle on all layers; none passing means
	            // not ready this time.
	            for (int i = 0; i < 3; i++)
	            {
			        teleportLocation = GetTeleportLocation(targetPosition);
			        if (Globals.CheckCircle(teleportLocation, 0.25f, ChaosCollisions.layerAll))
			        {
	            		return true;
	            	}
	            }
	        }
	        return false;
	    }
        public override void OnEnter()
        {
	    	base.OnEnter();
		    if (spawnInitialPortal)
		    {
		    	CreatePortalEffect(parent.transform.position);
		    }
            parent.anim.Play(castingAnimName, -1, 0f);
            parent.movement.EndMovement();
	        parent.ToggleFloorContact(false);
            // Jumps at entry; floor contact stays off until OnExit.
            parent.transform.position = teleportLocation;
        }
	    public override void ExecuteSkill()
	    {
			base.ExecuteSkill();
	        if (spawnExitPortal)
	        {
	        	CreatePortalEffect();
	        }
	        SoundManager.PlayAudioWithDistance("ChaosBeamStart", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
	        parent.FaceTarget(targetPosition, parent.animFacingDirections, false);
	    }
        public override void OnExit()
        {
	    	base.OnExit();
	        parent.ToggleFloorContact(true);
        }
	    public void CreatePortalEffect(Vector3? givenPos = null)
	    {
	        Vector3 effectPos = givenPos == null ? parent.transform.position : (Vector3)givenPos;
            PoolManager.GetPoolItem<SpawnPortal>().Spawn(effectPos, SpawnPortal.enemyColor);
            SoundManager.PlayAudioWithDistance("EnemyDead", effectPos, null, 24f, -1f, UnityEngine.Random.Range(1.1f, 1.2f), false);
	    }
	    /// <summary>
	    /// Random unit direction from the target, linecast out to teleportRange (6.5) against the
	    /// parent's line-of-sight mask, then pulled 0.3 back toward the target.
	    /// </summary>
	    public Vector2 GetTeleportLocation(Vector2 givenPosition)
	    {
	    	teleportVector = UnityEngine.Random.insideUnitCircle.normalized;
	        return Globals.GetLinecastVector(givenPosition, givenPosition + teleportRange * teleportVector, parent.lineOfSightLayerMask)
	        - teleportVector * 0.3f;
	    }
	}

	/// <summary>
	/// Heals missing health in ticks of healthPerInterval every intervalTime, once health falls
	/// below healThreshold of the maximum.
	/// </summary>
	public class RegenState : SkillState
	{
		public float healThreshold = 0.5f;
		public int healthPerInterval = 5;
		public float intervalTime = 1f;
		private int healAmount;
		private int healStopwatchID;
		private float healDuration;
		public RegenState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{

		}
		public override bool IsReady()
		{
			// Max 100 with threshold 0.5: ready only below 50.
			if (parent.health.healthStat.CurrentValue < parent.health.healthStat.ModifiedValue * healThreshold)
			{
				return base.IsReady();
			}
			return false;
		}
	    public override void OnEnter()
	    {
	    	base.OnEnter();
	    	if (castingAnimName != string.Empty)
	    	{
				parent.anim.Play(castingAnimName);
	    	}
	        // Missing health fixes the tick count: 60 missing at 5 per tick gives 12 ticks, one
	        // per second by default.
	        healAmount = (int)(parent.health.healthStat.ModifiedValue - parent.health.healthStat.CurrentValue);
	        healStopwatchID = ChaosStopwatch.Begin(0f, true, intervalTime, Mathf.CeilToInt(healAmount/healthPerInterval));
	    }
	    public override void Update()
	    {
	    	// Each Ready result heals one tick; Done exits.
	    	switch (ChaosStopwatch.CheckInterval(healStopwatchID, true))
	    	{
	    		default:
	    		case StopwatchState.Running:
	    			break;
	    		case StopwatchState.Ready:
	                parent.health.RestoreHealth(healthPerInterval, true, false, false, true);
	                SoundManager.PlayAudioWithDistance("Heal", parent.transform.position, null, 24f, -1f, 1.15f, false);
	    			break;
	    		case StopwatchState.Done:
	                ExitTransition();
	    			break;
	    	}
	    }
	}

	/// <summary>
	/// Keeps up to maxMinionCount minions. On entry it spawns the shortfall around the enemy with
	/// health overridden to healthValue, then after summonTime moves to Flee, Reposition or the
	/// default state. Minion deaths remove them from the lists and, with useCDResetTime, restart
	/// the cooldown at the constructor value.
	/// </summary>
	public class SummonState : SkillState
	{
	    public int maxMinionCount = 1;
	    public int curMinionCount;
	    public List<Entity> minions = new List<Entity>();
	    public List<Entity> parentSummonsList;
	    public string enemyPrefabKey = string.Empty;
	    public float summonTime = 1.5f;
	    public float healthValue = 25f;
	    public int summonStopwatchID;
	    protected NumVarStatMod healthMod;
	    public bool checkForValidPosition = true;
	    public Vector2 currentPosition;
	    public Vector2 spawnPosition;
	    public float spawnRange = 2f;
	    public int spawnCount;
	    public bool useCDResetTime = true;
	    public float cdResetTime;
		public SummonState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
	    {
	        // Override mod added to each minion's health stat; SummonEnemies refreshes its value
	        // from healthValue.
	        healthMod = new NumVarStatMod(newName, healthValue, 10, VarStatModType.Override, true, true);
	        cdResetTime = newCD;
	    }
        public override void OnEnter()
        {
	    	base.OnEnter();
	        summonStopwatchID = ChaosStopwatch.Begin(summonTime);
	        curMinionCount = minions.Count;
	        // Already at the limit: straight to the default state; base.OnEnter has already
	        // started the cooldown.
	        if (curMinionCount >= maxMinionCount)
	        {
	        	fsm.ChangeState(fsm.defaultStateName);
	        	return;
	        }
	        parent.anim.Play(castingAnimName, -1, 0f);
	        SummonEnemies();
        }
	    public override void Update()
	    {
	        if (ChaosStopwatch.Check(summonStopwatchID))
	        {
	            if (fsm.HasState("Flee"))
	            {
	                fsm.ChangeState("Flee");
	            }
	            else if (fsm.HasState("Reposition"))
	            {
	                fsm.ChangeState("Reposition");
	            }
	            else
	            {
	                fsm.ChangeState(fsm.defaultStateName);
	            }
	        }
	    }
	    public virtual void SummonEnemies()
	    {
	        spawnCount = maxMinionCount - curMinionCount;
	        healthMod.modValue = healthValue;
	        currentPosition = parent.transform.position;
	        for (int i = 0; i < spawnCount; i++)
	        {
	            // Positions come from GetCirclePositionVector with spawnCount + 1 and the 1-based
	            // index, scaled by spawnRange and stopped at walls and obstacles by the linecast.
	            spawnPosition = Globals.GetLinecastVector(currentPosition, currentPosition + Globals.GetCirclePositionVector(spawnCount + 1, i + 1) * spawnRange, ChaosCollisions.layerAllWallAndObst);
	            SummonEnemy(spawnPosition);
	        }
	    }
	    public virtual void SummonEnemy(Vector2 givenPosition)
	    {
	        // Spawned under the summoner's parent with no loot, alerted, with a spawn card, and
	        // left out of death stats.
	        Enemy enemyComponent = Enemy.Spawn(enemyPrefabKey, givenPosition, parent.transform.parent, false, true, true, false, true);
            enemyComponent.health.deathEventHandlers += RemoveMinion;
	        enemyComponent.health.healthStat.AddMod(healthMod);
	        enemyComponent.parentSummoner = parent.gameObject;
	        enemyComponent.summoned = true;
	        // Adds the minion to the summoner's neighbour list so AlertNearbyEnemies reaches it.
	        parent.nearbyEnemyList.Add(enemyComponent);
	        minions.Add(enemyComponent);
	        if (parentSummonsList != null)
	        {
	        	parentSummonsList.Add(enemyComponent);
	        }
	    }
        /// <summary>
        /// Death handler for minions; with useCDResetTime the next summon waits cdResetTime after a
        /// minion dies.
        /// </summary>
        public virtual void RemoveMinion(Entity entityScript)
        {
	        minions.Remove(entityScript);
	        if (parentSummonsList != null)
	        {
	        	parentSummonsList.Remove(entityScript);
	        }
	        if (useCDResetTime)
	        {
	            StartCooldown(cdResetTime);
	        }
        }
	}
}
