/*
 * Defines skill states nested in Player. Each state overrides lifecycle hooks of a state machine
 * (constructor, SetEmpowered, OnEnter, ExecuteAttack or ExecuteSkill, OnExit), and most branch on
 * IsEmpowered to pick stronger numbers or extra effects. The typical path spawns an attack object
 * with ChaosInst or a prefab, fills in owner, direction and skill data, and later ends, resets or
 * stops it on exit. MeleeAttackState holds the shared combo fields: subclass constructors and
 * SetEmpowered set thresholds, scales and sound or animation arrays, and the base attack flow
 * reads them. Several states keep the spawned object in a field between hooks, so the order of
 * calls matters.
 */
using System;
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Player : Entity
{
  public partial class EarthSpikeBasic : MeleeAttackState
  {
    public static string staticID = nameof(EarthSpikeBasic);

    /// <summary>
    /// Switches combo length and final-hit timing between the emp* and norm* values. Empowered
    /// gives one fewer hit: 2 instead of 3 with repeatFinalHit, otherwise 1 instead of 2. The final
    /// scale becomes 1.5 instead of 1.
    /// </summary>
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
    {
      base.SetEmpowered(givenStatus, givenMod);

      // IsEmpowered is read only after the base call has handled givenStatus.
      if (IsEmpowered)
      {
        maxComboCount = repeatFinalHit ? 2 : 1;
        finalAttackScale = 1.5f;
        finalCancelThreshold = empFinalCancel;
        finalRunThreshold = empFinalRun;
        finalExitThreshold = empFinalExit;
      }
      else
      {
        maxComboCount = repeatFinalHit ? 3 : 2;
        finalAttackScale = 1f;
        finalCancelThreshold = normFinalCancel;
        finalRunThreshold = normFinalRun;
        finalExitThreshold = normFinalExit;
      }
    }
    public override void OnEnter()
    {
      base.OnEnter();

      // Set before the base attack runs. ExecuteAttack below clears it again for left and right
      // facing.
      flipObjectForBackhand = true;
      // Calls the MeleeAttackState version on purpose rather than this class's override, so the
      // spike's launch logic does not run on entry. The explicit cast on the next line throws
      // InvalidCastException unless currentAttackObject is an EarthSpike.
      base.ExecuteAttack();
      curEarthSpike = (EarthSpike)currentAttackObject;

      if (IsEmpowered)
      {
        curEarthSpike.isLarge = true;
      }

      // Cached for ExecuteAttack, which changes its yValueOffset again when the spike is launched.
      spriteSorter = curEarthSpike.transform.GetComponentInChildren<SortSpriteLayer>();
      // The facing is taken once, on entry, from the input. ExecuteAttack uses this cached value,
      // not the live facing.
      curFacingDir = Globals.GetPrimaryDirection(inputVector);

      // The hand the spike follows depends on whether the forehand animation played. Only the
      // forehand case sets a sort offset here: 0 when facing up, -1.5 otherwise.
      if (parent.forehandAnimPlayed)
      {
        curEarthSpike.followTransform.followTransform = parent.rightHandTransform;
        spriteSorter.yValueOffset = curFacingDir == FacingDirection.Up ? 0f : -1.5f;
      }
      else
      {
        curEarthSpike.followTransform.followTransform = parent.leftHandTransform;
      }
    }
    /// <summary>
    /// When empowered, the sprite scale is divided by finalAttackScale after the base handling.
    /// With finalAttackScale at 1.5, a scale of 1.5 becomes 1.
    /// </summary>
    public override void HandleComboCount(int attackCount)
    {
      base.HandleComboCount(attackCount);

      if (IsEmpowered)
      {
        currentAttackObject.attackSprite.transform.localScale *= (1f / finalAttackScale);
      }
    }
    public override void ExecuteAttack()
    {
      // Restarts the idle clip from time 0. When empowered, the IdleLarge call right after
      // replaces it.
      curEarthSpike.anim.Play("Idle", -1, 0f);

      if (IsEmpowered)
      {
        curEarthSpike.anim.Play("IdleLarge", -1, 0f);
        // Scales whatever damage is currently stored and rounds down. For example, 10 becomes
        // FloorToInt(17.5) = 17.
        curEarthSpike.attackScript.atkInfo.damage = Mathf.FloorToInt(curEarthSpike.attackScript.atkInfo.damage * 1.75f);
        curEarthSpike.attackScript.atkInfo.hitStunDurationModifier = 1.5f;
        curEarthSpike.attackScript.atkInfo.knockbackMultiplier = 20f;
      }

      // Following is turned off so the hand transform does not overwrite the position set next.
      curEarthSpike.followTransform.enabled = false;
      // Places the spike a third of the input vector ahead of the attack origin.
      curEarthSpike.transform.position = parent.attackOriginTrans.position + (Vector3)(inputVector * 0.33f);

      // Only horizontal facings play a launch clip. The name always uses Right, with RH or LH
      // chosen by hand and an optional Large suffix, for example AttackRightLHLarge.
      if (curFacingDir == FacingDirection.Right || curFacingDir == FacingDirection.Left)
      {
        flipObjectForBackhand = false;
        curEarthSpike.anim.PlayDirectional($"Attack{(parent.forehandAnimPlayed ? "RightRH" : "RightLH")}{(IsEmpowered ? "Large" : string.Empty)}");

        if (curFacingDir == FacingDirection.Right)
        {
          // localScale returns a Vector3 copy, so the x sign is flipped on the copy and written
          // back. Facing right mirrors the shared Right clip.
          var xMirror = curEarthSpike.transform.localScale;
          xMirror.x *= -1f;
          curEarthSpike.transform.localScale = xMirror;
        }

        if (IsEmpowered)
        {
          CameraController.ShakeCamera(0.3f);
          // The empowered variant emits 4 debris particles 2 units along the input. The normal
          // variant below emits 5 rock particles at the origin, rotated to the input.
          PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(overrides: RockDebrisEmitter.MedCircleExplosionOverride, position: parent.attackOriginTrans.position + (Vector3)inputVector * 2f, localEulerAngles: null, particleCount: 4);
        }
        else
        {
          CameraController.ShakeCamera(0.17f);
          PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect")
            .EmitSingle(overrides: null, position: parent.attackOriginTrans.position, localEulerAngles: Globals.GetRotationVector(inputVector), particleCount: 5);
        }
      }

      // For any facing except up, the sort offset is forced to -1.5, whichever hand was used.
      if (curFacingDir != FacingDirection.Up)
      {
        spriteSorter.yValueOffset = -1.5f;
      }

      parent.movement.EndMovement();
    }
    public override void OnExit()
    {
      base.OnExit();

      // curEarthSpike is assigned only in OnEnter, so the check covers an exit before it was set.
      if (curEarthSpike != null)
      {
        curEarthSpike.EndAttack();
      }

      parent.movement.EndMovement();
    }
  }
  public class FireDashState : BaseDashState
  {
    public static string staticID = "FireDash";

    private FireWall currentFW;
    /// <summary>
    /// The same count is used for both the pool size and the maximum number of waves.
    /// </summary>
    private int waveCount = 10;

    // Initialization
    public FireDashState(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
    {
      hasEmpowered = true;
      InitChargeSkillSettings(1, 0f, skillData, this);
    }

    // Enter, Update, and Exit
    public override void OnEnter()
    {
      base.OnEnter();

      // Everything is spawned only when the cooldown is ready. The wall starts at the player, does
      // not move, and has spawnTransform set to the player.
      if (cooldownReady)
      {
        currentFW = this.ChaosInst<FireWall>(FireWall.Prefab, parent.transform.position);
        currentFW.wavePoolSize = waveCount;
        currentFW.maxWaveCount = waveCount;
        currentFW.moveVector = Vector2.zero;
        currentFW.spawnRate = 0.025f;
        // The destroy delay comes from the skill data's duration value.
        currentFW.destroyDelay = skillData.GetValue<float>("duration", -1);
        currentFW.SetSkillData(parent.skillCategory, skillID);
        currentFW.spawnWaveThroughStopLayermask = false;
        currentFW.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
        currentFW.spawnTransform = parent.transform;
      }
    }
    public override void OnExit()
    {
      base.OnExit();

      if (cooldownReady)
      {
        // If the next state's name contains Hurt or Dead, the wall is stopped and the empowered
        // ending is skipped. If currentFW is null, the else branch can still run. The check reads
        // parent.fsm.nextState.name, so nextState must be set when this runs.
        if (currentFW != null && (parent.fsm.nextState.name.Contains("Hurt") || parent.fsm.nextState.name.Contains("Dead")))
        {
          currentFW.StopWave(true);
        }
        else if (IsEmpowered)
        {
          // The empowered finish spawns a burst at the attack origin, a large burn mark at the
          // player's feet, and an end sound.
          FlameBurst.CreateBurst(parent.attackOriginTrans.position, parent.skillCategory, "FlameBurstBurn", 1, 2f);
          PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect").Activate(parent.transform.position, BurnMark.BurnMarkType.Large, 2f);
          SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
        }
      }
    }
  }
  public class FireMineDash : BaseDashState
  {
    public static string staticID = nameof(FireMineDash);

    // Variables
    private FireMine currentFM;
    /// <summary>
    /// Half the spawn count, truncated. The mine loop runs from -halfCount to halfCount.
    /// </summary>
    private int halfCount;
    private Vector2 spawnPosition;
    private Vector2 spawnVector;

    // Properties
    private int spawnCount = 3;
    
    // Initialization
    public FireMineDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
    {
      hasEmpowered = true;
      InitChargeSkillSettings(1, 0f, skillData, this);
    }

    // Enter, Update, and Exit
    public override void OnEnter()
    {
      base.OnEnter();

      if (cooldownReady)
      {
        // The count is set on each entry before the mines are created. Empowered gives 5,
        // otherwise 3.
        spawnCount = IsEmpowered ? 5 : 3;
        CreateAllFireMines();
      }
    }

    // Additional Methods
    private void CreateAllFireMines()
    {
      // One origin point is shared by the explosion, the burst effect and every mine. The burst is
      // rotated opposite to the input.
      spawnPosition = parent.attackOriginTrans.position;

      FireExplosion.SpawnExplosion(spawnPosition);
      PoolManager.GetPoolItem<FireBurst>().EmitSingle(particleCount: 5, position: spawnPosition, localEulerAngles: Globals.GetRotationVector(-inputVector));

      // Camera, audio, and other effects
      CameraController.ShakeCamera(0.125f);
      SoundManager.PlayAudioWithDistance("FireArcStart", spawnPosition, overridePitch: 0.9f);
      SoundManager.PlayAudioWithDistance("VacuumExplosion", spawnPosition);

      // The float product is truncated: 3 gives 1, so 3 mines (-1, 0, 1); 5 gives 2, so 5 mines.
      // An even count such as 4 also gives 2, and therefore 5 mines.
      halfCount = (int)(spawnCount * 0.5f);

      for (int i = -halfCount; i <= halfCount; i++)
      {
        // Each index gives a vector derived from the reversed input. The mine is offset, rotated
        // and moved along that vector, while targetVector stays the forward input.
        spawnVector = Globals.GetRotatedCircleVector(12, i, -inputVector);
        // The field is overwritten on each pass, so only the last mine stays referenced after the
        // loop.
        currentFM = this.ChaosInst<FireMine>(FireMine.Prefab, spawnPosition + spawnVector, Globals.GetRotationQuaternion(spawnVector));
        currentFM.parentObject = parent.gameObject;
        currentFM.parentEntity = parent;
        currentFM.attackBox.SetAttackInfo(parent.skillCategory, skillID);
        currentFM.UpdateCalculatedDamage();
        currentFM.moveVector = spawnVector;
        currentFM.targetVector = inputVector;
      }
    }
  }
  public class FlameStrikeBasic : MeleeAttackState
  {
    public static string staticID = nameof(FlameStrikeBasic);

    /// <summary>
    /// Start and cancel pairs that SetEmpowered swaps between. The constructor begins with the base
    /// values.
    /// </summary>
    private float baseStart = 0.1f;
    private float empStart = 0.15f;
    private float baseCancel = 0.55f;
    private float empCancel = 0.45f;

    // Initialization
    public FlameStrikeBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      isBasic = true;
      isMeleeSkill = true;
      hasEmpowered = true;

      // Loaded by asset path from a bundle. The object is neither parented nor destroyed on exit.
      attackPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FlameStrikeBasic.prefab");
      setParent = false;
      destroyAttackObjectOnExit = false;

      maxComboCount = 3;

      animStartTime = baseStart;
      animExecTime = 0.3f;
      baseCancelThreshold = baseCancel;
      finalCancelThreshold = 0.6f;
      baseRunThreshold = 0.8f;
      finalRunThreshold = 1f;
      baseExitThreshold = 1f;
      finalExitThreshold = 1.15f;

      alwaysStartBackhand = true;
      flipObjectForBackhand = false;

      // Custom process
      sfxNames = new string[maxComboCount];
      // One sound name per combo hit, so the array length follows maxComboCount (3).
      for (int i = 0; i < maxComboCount; i++)
      {
        sfxNames[i] = "FlameStrikeBasic";
      }
      // Three clip names, one per combo hit. SetEmpowered replaces the whole array with Strike3,
      // Strike2, Strike1 or with these values.
      animNames = new[] { "Strike2", "Strike1", "Strike1" };
    }
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
    {
      base.SetEmpowered(givenStatus, givenMod);
      if (IsEmpowered)
      {
        animStartTime = empStart;
        baseCancelThreshold = empCancel;
        animNames = new[] { "Strike3", "Strike2", "Strike1" };
      }
      else
      {
        animStartTime = baseStart;
        baseCancelThreshold = baseCancel;
        animNames = new[] { "Strike2", "Strike1", "Strike1" };
      }
    }
    public override void ExecuteAttack()
    {
      base.ExecuteAttack();

      // Every hit emits 4 smoke particles 2 units ahead along the input.
      PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, parent.attackOriginTrans.position + (Vector3)inputVector * 2f, SmokeEmitter.SmokeMedOverride, null, 0.15f);

      // Only when comboCounter equals maxComboCount (3 here) does the hit add a stronger shake and
      // 14 smoke particles 3 units ahead.
      if (comboCounter == maxComboCount)
      {
        CameraController.ShakeCamera(0.5f);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(14, parent.attackOriginTrans.position + (Vector3)inputVector * 3f, SmokeEmitter.SmokeSecondaryOverride, null, 0.1f);
      }
    }
  }
  public class FreezingLungeState : SkillState
  {
    // Static
    public static string staticID = "FreezingLunge";

    // Variables
    private FreezingLungeFist currentFL;
    /// <summary>
    /// Where the current lunge began. The snow trail is drawn from here to the attack origin when
    /// the lunge completes.
    /// </summary>
    private Vector2 startPosition;
    private float calcVelocity;
    private float initKbMultiplier;
    /// <summary>
    /// These three flags mark the stages of one lunge inside ExecuteSkill. SetInitVars clears them
    /// for each new lunge.
    /// </summary>
    private bool dashInitiated;
    private bool attackActivated;
    private bool attackCompleted;
    /// <summary>
    /// Counts the extra lunge phases in the ultimate. OnTargetHit ignores hits once it reaches
    /// maxHitCount.
    /// </summary>
    private int hitCount;
    /// <summary>
    /// Set by OnTargetHit. ConcludeSkill uses it to choose between a normal conclusion and
    /// switching to PlayerSlide.
    /// </summary>
    private bool movementStopped;
    private bool ultCompleted;

    // Properties
    private float velocityMagnitude = 60f;
    private int maxHitCount = 3;

    // Lifecycle
    public FreezingLungeState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      isMovementSkill = true;
      isMeleeSkill = true;
      isHoldSkill = true;
      hasEmpowered = true;
      hasSignatureVariant = true;
      SetAnimTimes(0f, 0.2f, 0.3f, 0.6f);
    }

    public override string OnEnterAnimStr => parent.ForehandAnimStr;

    public override void OnEnter()
    {
      base.OnEnter();
      
      // Ultimate counters are reset only for the ultimate. The normal lunge never reads them.
      if (isUltimate)
      {
        ultCompleted = false;
        hitCount = 0;
      }

      // The ultimate opens with a level 3 fist; the normal lunge uses level 1.
      CreateFreezingLunge(isUltimate ? 3 : 1);

      // Enemy floor collisions and the fall-prevention collider are turned off for the dash.
      // OnExit turns both back on, so the two places must stay paired.
      parent.ToggleEnemyFloorCollisions(false);
      parent.TogglePreventFallCollider(false);

      SetInitVars(velocityMagnitude);

      parent.movement.moveVector = inputVector;
      parent.movement.dashVector = inputVector;
    }
    public override void HandleHoldButton()
    {
      // In the ultimate, once at least one follow-up has started, a successful dash cancel leaves
      // the method before holdReleased is updated.
      if (isUltimate && hitCount > 0 && CancelToDash(true)) return;

      holdReleased = parent.anim.AnimPlayed(animExecTime);
    }
    /// <summary>
    /// Works as a staged sequence driven by flags. It launches the dash once, executes the fist
    /// once, then scales knockback with speed until cancelThreshold. After that, the ultimate
    /// chains its follow-ups and everything else falls through to the base.
    /// </summary>
    public override void ExecuteSkill()
    {
      if (!dashInitiated)
      {
        dashInitiated = true;
        // Speed is calcVelocity × the dash duration stat × 8. With a unit input, a stat of 1 and
        // calcVelocity 60, the speed is 480; the follow-ups at half velocity give 240.
        parent.rigidbody2D.velocity = inputVector * calcVelocity * parent.movement.dashDurationStat.CurrentValue * 8f;
        SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
      }

      if (!attackActivated)
      {
        attackActivated = true;
        if (currentFL != null)
        {
          currentFL.Execute();
        }
      }

      if (!attackCompleted)
      {
        // At cancelThreshold the fist is reset and released, and a snow trail marks the path
        // taken.
        if (parent.anim.AnimPlayed(cancelThreshold))
        {
          attackCompleted = true;
          if (currentFL != null)
          {
            currentFL.Reset();
            currentFL = null;
          }
          this.ChaosInst<SnowTrail>(SnowTrail.Prefab).EmitTrail(startPosition, parent.attackOriginTrans.position);
        }
        else if (currentFL != null)
        {
          // Knockback follows current speed: initKbMultiplier × speed × 0.025. For example, 2 ×
          // 480 × 0.025 = 24.
          currentFL.attack.atkInfo.knockbackMultiplier = initKbMultiplier * parent.rigidbody2D.velocity.magnitude * 0.025f;
        }
      }
      else if (isUltimate && !ultCompleted)
      {
        // hitCount advances once per completed lunge. SetInitVars clears attackCompleted, so the
        // next calls return to the dash stage.
        hitCount += 1;
        switch (hitCount)
        {
          case 1:
            parent.anim.PlayDirectional(parent.KickAnimStr, -1, 0.2f);
            CreateFreezingLunge(3);
            // A kick-animated level 3 fist at half velocity. SetInitVars restarts the dash,
            // execute and completion stages.
            SetInitVars(velocityMagnitude * 0.5f);
            break;
          case 2:
            parent.anim.PlayDirectional(OnEnterAnimStr, -1, animStartTime);
            CreateFreezingLunge(1);
            SetInitVars(velocityMagnitude * 0.5f);
            // Applied after CreateFreezingLunge, which resets initKbMultiplier. Reversing the
            // order would lose the ×1.75 on the last lunge.
            initKbMultiplier *= 1.75f;
            break;
          case 3:
            // Later calls reach the else branch and run base.ExecuteSkill.
            ultCompleted = true;
            break;
        }
      }
      else
      {
        base.ExecuteSkill();
      }
    }
    public override void ConcludeSkill()
    {
      // If no target stopped the lunge, the state hands over to PlayerSlide instead of concluding
      // normally.
      if (movementStopped)
      {
        base.ConcludeSkill();
      }
      else
      {
        fsm.ChangeState("PlayerSlide");
      }
    }
    public override void OnExit()
    {
      base.OnExit();

      // Ensure current rigidbody movement cancels out and EndMovement is called
      parent.movement.EndMovement();

      parent.ToggleEnemyFloorCollisions(true);
      parent.TogglePreventFallCollider(true);

      if (currentFL != null)
      {
        currentFL.Reset();
        currentFL = null;
      }
    }

    // Additional Methods
    private void SetInitVars(float givenVelocity)
    {
      // Clears the stage flags and holdReleased so ExecuteSkill starts a fresh lunge at the given
      // velocity.
      calcVelocity = givenVelocity;
      dashInitiated = false;
      attackActivated = false;
      attackCompleted = false;
      holdReleased = false;
    }
    private void CreateFreezingLunge(int givenLevel = 1)
    {
      startPosition = parent.attackOriginTrans.position;
      // The fist spawns one input vector behind the attack origin and keeps that offset while
      // following it.
      currentFL = this.ChaosInst<FreezingLungeFist>(FreezingLungeFist.Prefab, startPosition - inputVector, Globals.GetRotationQuaternion(inputVector));
      currentFL.parentObject = parent.gameObject;
      currentFL.parentEntity = parent;
      currentFL.followTrans = parent.attackOriginTrans;
      currentFL.followOffset = -inputVector;
      currentFL.SetSkillInfo(parent.skillCategory, skillID, givenLevel, isUltimate);
      currentFL.attackVec = inputVector;
      currentFL.isEmpowered = IsEmpowered;
      currentFL.iceShardAttackLevel = 2;

      // The multiplier has a floor of 1: a skill-data value of 0.5 becomes 1.
      initKbMultiplier = Mathf.Max(1f, skillData.GetValue<float>("knockbackMultiplier", givenLevel));

      // Only ultimate fists with a level other than 1, meaning the level 3 ones, subscribe the hit
      // handler that can stop movement.
      if (isUltimate && givenLevel != 1)
      {
        currentFL.attack.entityCollisionEventHandlers += OnTargetHit; // Event occurs when an enemy is hit
      }

      movementStopped = false;

      SoundManager.PlayAudioWithDistance("IceForm", parent.transform.position);
    }

    private void OnTargetHit(Entity entity)
    {
      // Does nothing once movement is already stopped, after maxHitCount phases, or for null or
      // Destructible targets.
      if (movementStopped || hitCount >= maxHitCount || entity == null || entity is Destructible) return;
      movementStopped = true;
      parent.movement.EndMovement();
      // Stops the dash, then moves along the move vector with 6.
      parent.movement.MoveToMoveVector(6f);
    }
  }
  public class HealState : SkillState
  {
    private GameObject healEffectPrefab;
    /// <summary>
    /// Percent of modified health per skill level. There are four entries, so currentLevel must be
    /// 0–3, or indexing throws IndexOutOfRangeException.
    /// </summary>
    private int[] healValues = { 10, 10, 12, 15 };

    public HealState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
    {

    }

    public override bool IsReady()
    {
      // Usable only while current health is below the modified value.
      return base.IsReady() && parent.health.healthStat.CurrentValue < parent.health.healthStat.ModifiedValue;
    }
    public override void OnEnter()
    {
      BaseOnEnter();

      Instantiate(HealthPowerup.EffectPrefab, parent.transform.position, Quaternion.identity);

      int healAmount = healValues[currentLevel];
      // A percent of modified health, rounded up. At level 2 with 105 health: 12 × 0.01 × 105 =
      // 12.6, which gives 13.
      int roundedHealthRegenAmount = Mathf.CeilToInt(healAmount * 0.01f * parent.health.healthStat.ModifiedValue);
      float duration = skillData.GetValue<float>("duration", currentLevel);

      // The int total divided by the float duration gives a float rate: 13 over 5 gives 2.6. The
      // third argument is a fifth of the duration.
      parent.StartCoroutine(parent.health.RegenHealth(roundedHealthRegenAmount, roundedHealthRegenAmount / duration, duration * 0.2f, healAmount));

      // The heal runs as a coroutine on the player, so the state returns to the default state at
      // once.
      fsm.ChangeState(fsm.defaultStateName);
    }
  }
  public class IceDaggerBasic : MeleeAttackState
  {
    public static string staticID = nameof(IceDaggerBasic);

    private bool fireProjectile;
    public Projectile currentProjectile;
    public string projectileSkillID = "IceDaggerProjectile";

    // Initialization
    public IceDaggerBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      hasEmpowered = true;
      
      isBasic = true;
      isMeleeSkill = true;

      attackPrefab = IceDagger.Prefab;
      destroyAttackObjectOnExit = false;

      maxComboCount = 4;

      animStartTime = 0.12f;
      animExecTime = 0.2f;
      baseCancelThreshold = 0.3f;
      finalCancelThreshold = 0.35f;
      baseRunThreshold = 0.6f;
      finalRunThreshold = 0.8f;
      baseExitThreshold = 1f;
      finalExitThreshold = 1f;
      // Attack scales by combo position: 1.125 base, 1.1875 for the penultimate hit, 1.25 for the
      // final hit.
      baseAttackScale = 1.125f;
      penultimateAttackScale = 1.1875f;
      finalAttackScale = 1.25f;

      flipObjectForBackhand = false;

      attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 14f, 10, VarStatModType.OverrideWithMods);
      finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 20f, 10, VarStatModType.OverrideWithMods);

      // autoHoldCombo is enabled, and one sound name is stored per combo hit (four).
      autoHoldCombo = true;

      sfxNames = new string[maxComboCount];
      for (int i = 0; i < maxComboCount; i++)
      {
        sfxNames[i] = "IceDaggerBasic";
      }
    }

    // Set empowered status
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
    {
      base.SetEmpowered(givenStatus, givenMod);
      fireProjectile = IsEmpowered;
    }

    public override void PlayAnimation(int attackCount)
    {
      // Different override compared to MeleeAttackState to always start with backhand on up and down directions
      flipObjectForBackhand = parent.facingDirection == FacingDirection.Up || parent.facingDirection == FacingDirection.Down;
      base.PlayAnimation(attackCount);
    }
    
    public override void HandleComboCount(int attackCount)
    {
      base.HandleComboCount(attackCount);

      // Only when empowered and calcComboCounter is 0 does it stop the dagger's break animation
      // and launch the projectile.
      if (IsEmpowered && calcComboCounter == 0)
      {
        (currentAttackObject as IceDagger).playBreakAnim = false;

        // The projectile is rotated to the input and moves along it, with knockback forced along
        // the same vector.
        currentProjectile = this.ChaosInst<Projectile>(IceDaggerProjectile.Prefab, givenQuaternion: Globals.GetRotationQuaternion(inputVector));
        currentProjectile.parentObject = parent.gameObject;
        currentProjectile.parentEntity = parent;
        currentProjectile.moveVector = inputVector;

        // Special attack process from scratch
        currentProjectile.attackBox.SetAttackInfo(parent.skillCategory, projectileSkillID, currentLevel);
        currentProjectile.attackBox.knockbackOverwriteVector = inputVector;
        currentProjectile.moveSpeed = 48f;
        currentProjectile.flyTime = 0.25f;
        // The projectile keeps flying after hits and is enlarged to 1.5 times its scale.
        currentProjectile.disableOnHit = false;
        currentProjectile.transform.localScale *= 1.5f;

        CameraController.ShakeCamera(0.3f);
      }
    }
  }
  public class IceDashState : BaseDashState
  {
    public static string staticID = "IceDash";

    private Vector2 dashOrigin;
    private IceDecoy currentID;

    /// <summary>
    /// Written to the decoy material's _PaletteIndex.
    /// </summary>
    private const int decoyColorIndex = 19;
    private Vector2 spawnLocation;
    private float decoyDuration = 1.25f;

    // Initialization
    public IceDashState(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
    {
      hasEmpowered = true;
      InitChargeSkillSettings(1, 0f, skillData, this);
    }
    // Enter, Update, and Exit
    public override void OnEnter()
    {
      base.OnEnter();

      if (cooldownReady)
      {
        dashOrigin = parent.attackOriginTrans.position;
        // The first decoy stands at the player's position at the start of the dash.
        spawnLocation = parent.transform.position;

        CreateIceDecoy(spawnLocation, decoyDuration);
        SoundManager.PlayAudioWithDistance("IceDash", spawnLocation, overridePitch: SoundManager.StandardPitchRange);
      }
    }
    public override void OnExit()
    {
      base.OnExit();

      if (cooldownReady && IsEmpowered)
      {
        // Empowered dashes leave a second decoy one input vector behind the end position, lasting
        // 1.25 × 1.5 = 1.875.
        CreateIceDecoy((Vector2)parent.transform.position - inputVector, decoyDuration * 1.5f);
      }
    }

    // Additional Methods
    private void CreateIceDecoy(Vector2 givenLocation, float givenDuration)
    {
      currentID = this.ChaosInst<IceDecoy>(IceDecoy.Prefab, givenPosition: givenLocation);
      // The decoy is named from the skill ID plus the skill category.
      currentID.gameObject.name = skillID + parent.skillCategory;
      currentID.parentGroup = GameController.allies;
      currentID.attack.SetAttackInfo(parent.skillCategory, skillID);
      currentID.duration = givenDuration;
      currentID.facingDirection = parent.facingDirection;
      currentID.isFacingRight = parent.isFacingRight;

      // Copies the player's current sprite frame. new Material creates a copy, so the palette and
      // flash changes below do not alter the player's material.
      currentID.spriteRenderer.sprite = parent.spriteRenderer.sprite;
      currentID.spriteRenderer.material = new Material(parent.spriteRenderer.material);

      currentID.spriteRenderer.material.SetFloat("_PaletteIndex", decoyColorIndex);
      currentID.spriteRenderer.material.SetColor("_OutlineColor", Globals.transparentColor);
      currentID.spriteRenderer.material.SetColor("_FlashColor", Color.white);
      currentID.spriteRenderer.material.SetFloat("_FlashAmount", 0f);

      currentID.shadowTrans.localPosition = parent.shadowSprite.transform.localPosition;
      currentID.shadowTrans.localScale = parent.shadowSprite.transform.localScale;

      // The hurt box and floor contact are renamed, and the floor contact is moved to the
      // AllyFloorContact layer.
      currentID.hurtBoxTransform.name = "AllyHurtBox";
      currentID.floorContact.name = "AllyFloorContact";
      currentID.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");

      PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(30, givenLocation);

      PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(5, givenLocation + Vector2.up * 1.25f, ParticleEffectOverrides.RadiusOne);

      PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, givenLocation);
    }
  }
  public class LightningDashState : BaseDashState
  {
    public static string staticID = "LightningDash";

    private ShockLine currentSL;

    // Initialization
    public LightningDashState(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
    {
      hasEmpowered = true;
      InitChargeSkillSettings(1, 0f, skillData, this);
    }

    // Enter, Update, and Exit
    public override void OnEnter()
    {
      base.OnEnter();

      if (cooldownReady)
      {
        // Empowered dashes spawn a second, faster and wider line. currentSL then holds only that
        // last line.
        SpawnShockLine();

        if (IsEmpowered)
        {
          SpawnShockLine(true);
        }
      }
    }
    public override void OnExit()
    {
      base.OnExit();

      if (cooldownReady)
      {
        // StopLerp reaches only the line still referenced; the field is cleared either way.
        if (currentSL != null)
        {
          currentSL.StopLerp();
        }

        currentSL = null;
      }
    }

    private void SpawnShockLine(bool status = false)
    {
      currentSL = this.ChaosInst<ShockLine>(ShockLine.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));
      currentSL.parentObject = parent.gameObject;
      currentSL.parentEntity = parent;
      currentSL.attackBox.SetAttackInfo(parent.skillCategory, skillID);
      currentSL.moveVector = inputVector;

      // The status flag picks speed 64 and end width 3, or 32 and 2.5. Both variants fly for 1,
      // start at width 0.5 and expand over odPauseValue.
      if (status)
      {
        currentSL.moveSpeed = 64f;
        currentSL.endWidth = 3f;
      }
      else
      {
        currentSL.moveSpeed = 32f;
        currentSL.endWidth = 2.5f;
      }

      currentSL.flyTime = 1f;
      currentSL.expandTime = odPauseValue;
      currentSL.startWidth = 0.5f;
    }
  }
  public partial class MeleeAttackState : SkillState
  {
    // Public references
    public ExecuteAttackEvent executeAttackEventHandler;
    /// <summary>
    /// Set by subclass constructors, either from a bundle path or from a prefab field.
    /// </summary>
    public GameObject attackPrefab;
    /// <summary>
    /// Subclasses read it right after base hooks: EarthSpike casts it, and IceDagger changes its
    /// break animation.
    /// </summary>
    public MeleeAttackObject currentAttackObject;

    // Properties
    public bool setParent;
    public bool destroyAttackObjectOnExit;
    public bool updateSkillLevel;
    public bool attackExecuted;

    // Combo properties
    public int maxComboCount;
    /// <summary>
    /// IceDaggerBasic spawns its empowered projectile when this is 0.
    /// </summary>
    public int calcComboCounter;
    /// <summary>
    /// Adds one hit to EarthSpike's combo length in both empowered and normal modes.
    /// </summary>
    public bool repeatFinalHit;

    /// <summary>
    /// Base and final pairs for the cancel, run and exit animation thresholds. Subclasses set them
    /// in constructors and may swap them in SetEmpowered.
    /// </summary>
    public float baseCancelThreshold;
    public float finalCancelThreshold;
    public float baseRunThreshold;
    public float finalRunThreshold;
    public float baseExitThreshold;
    public float finalExitThreshold;

    /// <summary>
    /// Per-position attack scales. IceDaggerBasic sets all three; EarthSpike sets finalAttackScale
    /// and divides by it.
    /// </summary>
    public float finalAttackScale;
    public float penultimateAttackScale;
    public float baseAttackScale;
    public float scaleValue;
    public Vector3 scaleVector;
    public Vector3 calcScaleVector;

    // Target
    public bool flipObjectForBackhand;
    public bool alwaysStartForehand;
    public bool alwaysStartBackhand;

    public string attackMoveModString;
    public NumVarStatMod attackMoveSpeedMod;
    public NumVarStatMod finalAttackMoveSpeedMod;

    public bool allowDirectionChange;
    public bool continueMovement;
    public bool forceMovement;  // Similar to continue but will move even when stop movement is called
    public Vector2 rotationVector;

    public Vector2 movementVector;
    public bool movementApplied;

    public bool autoHoldCombo;
    public bool autoSingleCombo;

    /// <summary>
    /// The shown constructors size sfxNames to maxComboCount, with one name per hit.
    /// </summary>
    public string[] sfxNames;
    public string[] animNames;
  }
}
