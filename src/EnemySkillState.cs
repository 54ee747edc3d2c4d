/*
 * Base class for enemy skills run as FSM states. Construction registers the skill in the parent's
 * availableEnemySkillsDict under its state name and creates its cooldown; HandleExtraSkills
 * chooses among registered skills and Transition switches the FSM to the skill. OnEnter marks a
 * skill in progress, starts the cooldown, reads difficulty and aims. Update runs WindupUpdate
 * until the windup stopwatch passes, then ExecuteSkill, which queues an exit after exitTime or
 * StdExitTime; ExitTransition returns control to the parent's HandleExitTransitions, and OnExit
 * clears the in-progress flag.
 */
using Chaos.AnimatorExtensions;
using System;
using UnityEngine;
public partial class Enemy
{
	[Serializable]
	public class SkillState : State<Enemy>
	{
		/// <summary>
		/// Same as the state name; Transition changes the FSM to it and the cooldown manager is
		/// keyed by it.
		/// </summary>
		public string skillID;
	    public int requiredDifficultyLevel;
	    public int priorityLevel;
	    public float minActivationRadius;
	    public float maxActivationRadius;
	    public float cooldownTime;
	    public Cooldown cooldownRef;
	    public string castingAnimName = string.Empty;
	    public PowerUpEffect powerUpEffect;
	    public Transform powerUpTrans;
	    public bool usePowerUpEffect = true;
	    public bool disablePowerUpEffect;
	    public bool playPowerUpAudio = true;
	    public Color spellCastColor = Enemy.defaultCastColor;
	    public Vector2 targetVector;
	    public bool useTargetHurtBox = true;
	    public bool requireLineOfSight = true;
	    public bool isLegendary;
	    /// <summary>
	    /// Copy of parent.DifficultyValue taken on entry; timing and some skill strengths lerp with
	    /// it.
	    /// </summary>
	    public float currentDiffValue;
	    public int windupStopwatchID = -1;
	    /// <summary>
	    /// -1 means not chosen; subclasses that start a windup stopwatch fill it from StdWindupTime
	    /// or StdExitTime.
	    /// </summary>
	    public float windupTime = -1f;
	    public bool windupComplete;
	    public float exitTime = -1f;
	    public int exitStopwatchID = -1;
	    public bool exitQueued;
	    private bool registered;
	    public bool isChargeSkill;

		public SkillState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt)
		{
			skillID = newName;
            requiredDifficultyLevel = newReq;
            priorityLevel = newPriority;
            minActivationRadius = newMin;
            maxActivationRadius = newMax;
            cooldownTime = newCD;
            RegisterSkill(newAuto, true);
		}
		/// <summary>
		/// 0.5 seconds at tier 0, 0.425 at tier 1 (blend 0.5), 0.35 from tier 2.
		/// </summary>
		public virtual float StdWindupTime
		{
			get
			{
				return Mathf.Lerp(0.5f, 0.35f, currentDiffValue);
			}
		}
		/// <summary>
		/// 0.75, 0.625 and 0.5 seconds for the same tiers.
		/// </summary>
		public virtual float StdExitTime
		{
			get
			{
				return Mathf.Lerp(0.75f, 0.5f, currentDiffValue);
			}
		}
		/// <summary>
		/// Subclasses widen this to end the windup early.
		/// </summary>
		public virtual bool WindupCheck
		{
			get
			{
				return windupComplete;
			}
		}
		/// <summary>
		/// Removing from the dictionary hides the skill from the AI without removing the state.
		/// registered gates StartCooldown.
		/// </summary>
		public void RegisterSkill(bool makeAvailableToAI = true, bool addToCooldowns = true)
		{
			if (makeAvailableToAI)
			{
				parent.availableEnemySkillsDict[skillID] = this;
			}
			else
			{
				parent.availableEnemySkillsDict.Remove(skillID);
			}
			if (addToCooldowns)
			{
				parent.cooldownManager.Add(skillID, cooldownTime);
				cooldownRef = parent.cooldownManager.cooldowns[skillID];
			}
			registered = true;
		}
		/// <summary>
		/// Needs cooldownRef, so the skill must be registered with addToCooldowns first; it starts
		/// with all charges full.
		/// </summary>
		public void InitChargeSkillSettings(int maxCharges, float cooldownTime)
		{
			isChargeSkill = true;
			cooldownRef.isChargeSkill = true;
			cooldownRef.chargeCount = maxCharges;
			cooldownRef.MaxChargeCount = maxCharges;
			cooldownRef.remainingTimeStopwatchID = -1;
			cooldownRef.MaxTime = cooldownTime;
		}
		/// <summary>
		/// Difficulty gate first; charge skills need a charge left, others a finished cooldown.
		/// </summary>
		public bool BaseSkillIsReady()
		{
			if (parent.CurrentDifficulty < requiredDifficultyLevel)
			{
				return false;
			}
			if (isChargeSkill)
			{
				return parent.cooldownManager.cooldowns[skillID].chargeCount > 0;
			}
			return parent.cooldownManager.CheckCooldown(skillID);
		}
		public virtual bool IsReady()
		{
			return BaseSkillIsReady();
		}
		public bool Transition(bool checkIsReady = true)
		{
			// Substring test: a current state whose name contains skillID also blocks the change.
			if (fsm.currentStateName.Contains(skillID) || (checkIsReady && !IsReady()))
			{
				return false;
			}
			fsm.ChangeState(skillID, true);
			return true;
		}
		public virtual void ExitTransition()
		{
			parent.HandleExitTransitions();
		}
	    /// <summary>
	    /// Does nothing when unregistered, with a zero cooldown, or without a parent. Charge skills
	    /// spend a charge (not below zero) and start the recharge coroutine; others start the timer
	    /// with overrideValue.
	    /// </summary>
	    public void StartCooldown(float overrideValue = -1f)
	    {
	        if (!registered || cooldownTime == 0f || parent == null)
	        {
	        	return;
	        }
	        if (isChargeSkill)
	        {
	        	if (cooldownRef.chargeCount > 0)
	        	{
	        		cooldownRef.chargeCount--;
	        	}
	        	parent.StartCoroutine(parent.cooldownManager.StartChargeCounter(skillID));
	        }
	        else
	        {
	        	parent.cooldownManager.StartCooldownTimer(skillID, overrideValue);
	        }
	    }
		public override void OnEnter()
		{
			// The cooldown starts at entry, so an interrupted skill still pays it.
			parent.enemySkillUseInProgress = true;
			StartCooldown();
			currentDiffValue = parent.DifficultyValue;
			isLegendary = parent.IsLegendary;
			UpdateTargetVector();
			if (parent.closestTargetInfo != null)
			{
				parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
			}
            if (usePowerUpEffect)
            {
                ActivatePowerUpEffect(spellCastColor);
            }
            windupComplete = false;
			exitQueued = false;
		}
		public override void Update()
		{
			// Windup phase until WindupCheck turns true; then the queued exit is awaited.
			if (!WindupCheck)
			{
				if (ChaosStopwatch.Check(windupStopwatchID))
				{
					ExecuteSkill();
				}
				else
				{
					WindupUpdate();
				}
			}
			else if (exitQueued && ChaosStopwatch.Check(exitStopwatchID))
			{
				ExitTransition();
			}
		}
		public override void OnExit()
		{
			parent.enemySkillUseInProgress = false;
            if (usePowerUpEffect)
            {
                DeactivatePowerUpEffect();
            }
		}
        /// <summary>
        /// Attaches a pooled effect to the sprite, else powerUpTrans, else the root, and sets the
        /// outline unless skipOutline.
        /// </summary>
        public virtual void ActivatePowerUpEffect(Color color, Color? color2 = null, bool skipOutline = false)
        {
            if (disablePowerUpEffect)
            {
                return;
            }
            powerUpEffect = PoolManager.GetPoolItem<PowerUpEffect>();
            if (parent.spriteRenderer != null)
            {
                powerUpEffect.Activate(parent.spriteRenderer.transform, color);
            }
            else
            {
                powerUpEffect.Activate(powerUpTrans == null ? parent.transform : powerUpTrans, color);
            }
            if (!skipOutline)
            {
                parent.SetOutlineColor(color, color2);
            }
            if (playPowerUpAudio)
            {
                SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position, null, 24f, -1f, 1f, false);
            }
        }
        /// <summary>
        /// The pooled effect is released even with disablePowerUpEffect set; armour-coloured
        /// outlines get dissipate particles unless skipped or dead; the outline is then cleared.
        /// </summary>
        public virtual void DeactivatePowerUpEffect(bool skipBreakEffect = false)
        {
            if (powerUpEffect != null)
            {
                powerUpEffect.Deactivate();
            }
            if (disablePowerUpEffect)
            {
                return;
            }
			if (!skipBreakEffect && parent.spriteRenderer != null && parent.spriteRenderer.material.GetColor("_OutlineColor") == Enemy.armorCastColor && !parent.currentStateName.Contains("Dead"))
			{
				PoolManager.GetPoolItem<ParticleEffect>("ArmorDissipateEffect").Emit(15, parent.transform.position);
			}
            parent.SetOutlineColor(Color.clear, Color.clear);
        }
		/// <summary>
		/// Unit vector to the target, hurtbox to hurtbox by default or root to root with
		/// useTargetHurtBox off; useTransform reads live transforms and yields zero when they are
		/// gone. Own hurtbox (0,1), target hurtbox (3,5) gives (0.6, 0.8).
		/// </summary>
		public virtual Vector2 UpdateTargetVector(bool updateInfo = false, bool useTransform = false)
		{
			if (updateInfo)
			{
				parent.UpdateTargetInfo();
			}
			if (parent.closestTargetInfo == null || (useTransform && (parent.closestTargetInfo.transform == null || parent.closestTargetInfo.hurtBoxTransform == null)))
			{
				targetVector = Vector2.zero;
			}
			else
			{
				targetVector = useTargetHurtBox ? (useTransform ? parent.closestTargetInfo.hurtBoxTransform.position : parent.closestTargetInfo.hurtBoxPosition) : (useTransform ? parent.closestTargetInfo.transform.position : parent.closestTargetInfo.position);
				targetVector = (useTargetHurtBox ? targetVector  - (Vector2)parent.hurtBoxTransform.position : targetVector - (Vector2)parent.transform.position).normalized;
			}
			return targetVector;
		}
		public virtual void WindupUpdate()
		{

		}
		/// <summary>
		/// Ends the windup and queues the exit after exitTime, or StdExitTime when exitTime is
		/// negative.
		/// </summary>
		public virtual void ExecuteSkill()
		{
			windupComplete = true;
			exitStopwatchID = ChaosStopwatch.Begin(exitTime >= 0f ? exitTime : StdExitTime);
			exitQueued = true;
		}
		/// <summary>
		/// Spawned objects default to the enemy's parent, as siblings, so they do not move with the
		/// enemy, and to the enemy's position.
		/// </summary>
		public virtual T ChaosInst<T>(GameObject givenPrefab, Vector2? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTransform = null)
		{
			return Globals.ChaosInst<T>(givenPrefab, parentTransform == null ? parent.transform.parent : parentTransform, (Vector3)(givenPosition.HasValue ? givenPosition.Value : (Vector2)parent.transform.position), givenQuaternion.HasValue ? givenQuaternion.Value : Quaternion.identity);
		}
	}
}
