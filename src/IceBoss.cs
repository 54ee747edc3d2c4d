/*
 * Builds an ice-themed boss on top of Boss. It wires extra child transforms and animators and
 * fills a finite-state machine with intro, outro, idle, ready, hurt, dead and seven skill states,
 * then lists five-skill attack patterns whose number grows with CurrentDifficulty. Each nested
 * state drives the boss through its parent reference, playing body and ice-wheel animations and
 * spawning projectiles and particle effects, timed by ChaosStopwatch IDs or ChaosQuickStopwatch
 * instances. Skill states split work the same way: OnEnter sets windupTime, exitTime and a windup
 * stopwatch, WindupUpdate runs during the windup, and ExecuteSkill runs afterward until it calls
 * base.ExecuteSkill. InitAttackPatterns reads the skill fields that InitFSM assigns, so it needs
 * InitFSM to have run first or the patterns hold nulls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Chaos;
using Chaos.AnimatorExtensions;

/// <summary>
/// The nested state classes below reach this instance's public fields, such as the ice wheel and
/// point arm, through their parent reference.
/// </summary>
public class IceBoss : Boss {
  #region Extra Components
  /// <summary>
  /// Assigned by name lookup in InitComponents. They are public so the nested states can animate
  /// the wheel, re-layer its center sprite and rotate the pointing arm.
  /// </summary>
  public Transform iceWheelTrans;
  public Animator iceWheelAnim;
  public SpriteRenderer iceWheelCenterSprite;
  public Transform pointArmTrans;
  #endregion

  #region Skill States
  /// <summary>
  /// The same state instances are registered with the FSM and reused in several attack patterns, so
  /// any per-cast state they keep is reset in their OnEnter.
  /// </summary>
  private BossSkillState barrageState;
  private BossSkillState swordState;
  private BossSkillState lanceState;
  private BossSkillState bombState;
  private BossSkillState blizzardState;
  private BossSkillState beamState;
  private BossSkillState dashState;
  #endregion

	/// <summary>
	/// The display name and facing count are set before base.Awake so the base setup runs with
	/// these values already in place.
	/// </summary>
	public override void Awake () {
    bossDisplayName = TextManager.GetUIText ("enemyName-bossIce");
    // Four directions, matching the clips built as a name plus facingDirection, such as "Dash" or
    // "RainbowCast" followed by the direction.
    animFacingDirections = 4;
		base.Awake ();
  }
  /// <summary>
  /// Each lookup uses Transform.Find by child name. A missing IceBossSprite, IceWheel, Center or
  /// PointArm child makes Find return null, and the chained GetComponent then throws.
  /// </summary>
  public override void InitComponents() {
    base.InitComponents();
    spriteRenderer = transform.Find("IceBossSprite").GetComponent<SpriteRenderer>();
    iceWheelTrans = transform.Find("IceWheel");
    iceWheelAnim = iceWheelTrans.GetComponent<Animator>();
    iceWheelCenterSprite = iceWheelTrans.Find("Center").GetComponent<SpriteRenderer>();
    pointArmTrans = transform.Find("PointArm");
  }
  /// <summary>
  /// Hurt sounds are chosen from these two IDs, pitched within the 0.9 to 1.0 range.
  /// </summary>
  public override void InitAudio () {
    minPitch = 0.9f;
    maxPitch = 1.0f;
    hurtAudioIDs = new string[] { "IceBossHurt0", "IceBossHurt1" };
  }
  #region FSM Initializers
	/// <summary>
	/// The names passed to each state must match the strings used with ChangeState. Ready and Hurt
	/// also go into the base fields bossReadyState and bossHurtState, and "Idle" is the default the
	/// FSM falls back to.
	/// </summary>
	public override void InitFSM() {
    fsm = new FSM ();
    fsm.defaultStateName = "Idle";
    fsm.AddState(new IceBossIntroState("Intro", fsm, this));
    fsm.AddState(new IceBossOutroState("Outro", fsm, this));
    fsm.AddState(new IceBossIdleState("Idle", fsm, this));
    fsm.AddState(new IceBossDeadState("Dead", fsm, this));
    fsm.AddState(bossReadyState = new IceBossReadyState("Ready", fsm, this));
    fsm.AddState(bossHurtState = new IceBossHurtState("Hurt", fsm, this));
    fsm.AddState(barrageState = new IceBossWaterBarrageState("IceBossWaterBarrage", fsm, this));
    fsm.AddState(swordState = new IceBossIceSwordState("IceBossIceSword", fsm, this));
    fsm.AddState(lanceState = new IceBossIceLanceState("IceBossIceLance", fsm, this));
    fsm.AddState(bombState = new IceBossWaterBombState("IceBossWaterBomb", fsm, this));
    fsm.AddState(blizzardState = new IceBossBlizzardState("IceBossBlizzard", fsm, this));
    fsm.AddState(beamState = new IceBossAquaBeamState("IceBossAquaBeam", fsm, this));
    fsm.AddState(dashState = new IceBossIceDashState("IceBossIceDash", fsm, this));
    
    // The water barrage class derives from BossUltimateState, so this cast returns that same
    // instance and makes the barrage the ultimate. A state of any other type would make the cast
    // yield null.
    bossUltimateState = barrageState as Boss.BossUltimateState;

    // Starts in Intro when transitionToIntro is set, and in the default Idle state otherwise.
    fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName, false);
	}
  /// <summary>
  /// stageCenter is taken from the spawn origin here, and the blizzard skill later aims relative to
  /// it. The patterns are built after base.Start returns.
  /// </summary>
  public override void Start() {
    base.Start();
    stageCenter = (Vector2)myOrigin;
    InitAttackPatterns();    
  }
  /// <summary>
  /// Every pattern holds five skills. Difficulty 0 yields three patterns, difficulty 1 yields five,
  /// and difficulty 2 or higher yields seven, because each threshold check adds two more.
  /// </summary>
  private void InitAttackPatterns() {
    attackPatternList = new List<List<BossSkillState>> {
      //Pattern 0
      new List<BossSkillState> { bombState, lanceState, swordState, blizzardState, dashState },
      //Pattern 1
      new List<BossSkillState> { barrageState, swordState, blizzardState, beamState, lanceState },
      //Pattern 2
      new List<BossSkillState> { swordState, lanceState, barrageState, bombState, dashState }
    };
    if(CurrentDifficulty > 0) {
      attackPatternList.Add(
        //Pattern 3
        new List<BossSkillState> { beamState, barrageState, blizzardState, swordState, lanceState }
        );
      attackPatternList.Add(
        //Pattern 4
        new List<BossSkillState> { lanceState, beamState, bombState, blizzardState, dashState }
        );
    }
    if(CurrentDifficulty > 1) {
      attackPatternList.Add(
        //Pattern 5
        new List<BossSkillState> { dashState, swordState, barrageState, bombState, lanceState }
        );
      attackPatternList.Add(
        //Pattern 6
        new List<BossSkillState> { blizzardState, beamState, bombState, dashState, swordState }
        );
    }
    // Cached after all the Adds so the count matches the final list size.
    attackPatternCount = attackPatternList.Count;
  }
  #endregion
  #region Intro/Outro
	/// <summary>
	/// Starts Cast at normalized time 0.6. The -1 layer argument lets the Animator pick the first
	/// layer that has the state.
	/// </summary>
	public override void ExitIntro() {
		anim.Play("Cast", -1, 0.6f);
    SoundManager.PlayAudio("SlashIntro");
	}
  /// <summary>
  /// Runs the intro as a two-step timed sequence. After 1.5 s the boss laughs and the wheel opens,
  /// and 1.83 s later both return to Idle. introFinished then makes Update return at once.
  /// </summary>
  public class IceBossIntroState : BossIntroState {
    int delayStopwatchID;
    bool laughPlayed;
    bool introFinished;
    public IceBoss parent;
    public IceBossIntroState (string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      Vector3 spawnPos = parent.transform.position;
      // Four burst points: the boss position plus three offsets, which together form a small
      // diamond. At 30 particles each, that is 120 particles.
      Vector3[] emitOffsets = {
        spawnPos,
        spawnPos + new Vector3(-0.5f, 0.5f, 0f),
        spawnPos + new Vector3(0.5f, 0.5f, 0f),
        spawnPos + new Vector3(0, 1f, 0f),
      };
      for(int i = 0; i < emitOffsets.Length; i++) 
        PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, position: emitOffsets[i], overrides: new ParticleSystemOverride() { startSpeed = 0.8f });
      parent.anim.Play("Intro");
      parent.iceWheelAnim.Play("Fold");
      delayStopwatchID = ChaosStopwatch.Begin(1.5f);
      laughPlayed = false;
      introFinished = false;
    }
    public override void Update() {
      // One guard covers both cases: the sequence has already finished, or the current delay has
      // not elapsed yet.
      if(introFinished || !ChaosStopwatch.Check(delayStopwatchID)) return;
      if(!laughPlayed) {
        laughPlayed = true;
        SoundManager.PlayAudio("IceBossLaugh");
        delayStopwatchID = ChaosStopwatch.Begin(1.83f);
        parent.anim.Play("Laugh");
        parent.iceWheelAnim.Play("Open");
      } else if(!introFinished) {
        introFinished = true;
        parent.anim.Play("Idle");
        parent.iceWheelAnim.Play("Idle");
      }
    }
  }
  /// <summary>
  /// Plays Fortify, waits for it to finish, pauses fortifyPause seconds, then plays Outro and the
  /// shatter effect, and finally destroys the boss GameObject once Outro finishes.
  /// </summary>
  public class IceBossOutroState : State<IceBoss> {
    bool firstFrame;
    bool fortified;
    bool outroFinished;
    int fortifyPauseTimerID;
    float fortifyPause = 0.35f;

    public IceBossOutroState (string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {

    }
    public override void OnEnter () {
      parent.anim.Play ("Fortify");
      parent.iceWheelAnim.Play("Hide");
      firstFrame = true;
      fortified = false;
      outroFinished = false;
    }
    public override void Update () {
      // One frame is skipped so the AnimPlayed check below does not read the animator before the
      // Fortify Play call has taken effect.
      if(firstFrame) {
        firstFrame = false;
        return;
      }
      if(!fortified) {
        // The 0.35 s pause stopwatch starts only once Fortify has fully played.
        if(parent.anim.AnimPlayed()) {
          fortified = true;
          fortifyPauseTimerID = ChaosStopwatch.Begin(fortifyPause);
        }
        return;
      }
      if(!outroFinished) {
        if(ChaosStopwatch.Check(fortifyPauseTimerID)) {
          outroFinished = true;
          parent.anim.Play("Outro");
          parent.Unfortify();
        }
        return;
      }
      // Reached only after Outro has started. The boss object is destroyed once that clip has
      // played.
      if(parent.anim.AnimPlayed() && parent.gameObject != null) {
        Object.Destroy(parent.gameObject);
      }
    }
  }
  /// <summary>
  /// Emits three bursts rising up the body: 20 particles at the feet, 15 at 2 units and 12 at 3.5
  /// units, all with the shared overrides. Then the shatter sound plays at the hurt box at half
  /// volume.
  /// </summary>
  public void Unfortify() {
    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, transform.position, unfortifyEffectOverrides);
    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(15, transform.position + Vector3.up * 2f, unfortifyEffectOverrides);
    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(12, transform.position + Vector3.up * 3.5f, unfortifyEffectOverrides);
    SoundManager.PlayAudioWithDistance("Shatter", hurtBoxTransform.position, overrideVol: 0.5f);
  }
  /// <summary>
  /// A status of exactly 1 makes the boss invulnerable, and any other value clears it. The call
  /// does nothing while health is null.
  /// </summary>
  public void FortifyStatus(int status) {
    if(health != null) {
      SetInvulnerable(status == 1);
    }
  }
  /// <summary>
  /// Static, so every IceBoss shares one override object. Changing a field here changes the effect
  /// for all of them.
  /// </summary>
  public static ParticleSystemOverride unfortifyEffectOverrides = new ParticleSystemOverride() {
    startSpeed = 16f,
    startLifetime = 1f,
    startSize = 1f
  };
  #endregion
  #region Idle
  /// <summary>
  /// Adds the laugh and folded wheel only when the base reports notHurt. Otherwise the base idle
  /// behavior runs alone.
  /// </summary>
  public class IceBossIdleState : BossIdleState {
    public IceBoss parent;
    bool foldPlayed;

    public IceBossIdleState (string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      if(notHurt) {
        parent.anim.Play("Laugh");
        parent.iceWheelAnim.Play("Fold");
      }
    }
  }
  #endregion
  #region Ready/Hurt
  /// <summary>
  /// Forms a snowflake on the ice wheel and shatters it near the end of that animation. The wheel
  /// center's sorting layer changes partway through.
  /// </summary>
  public class IceBossReadyState : BossReadyState {
    public IceBoss parent;
    bool shatterEffectPlayed;
    bool snowFlakeFormed;

    /// <summary>
    /// idlePlayed and idleNormalizedTime are base-class fields, preset here once for every entry
    /// into the state.
    /// </summary>
    public IceBossReadyState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
      idlePlayed = true;
      idleNormalizedTime = 1f;
    }
    public override void PlayFlair() {
      base.PlayFlair();
      parent.iceWheelAnim.Play("SnowFlakeRise");
    }
    public override void OnEnter () {
      base.OnEnter ();
      // The center sprite starts on the "Actor" layer. Update moves it to "OverlayDoodad" once the
      // form animation passes 66%.
      parent.iceWheelCenterSprite.sortingLayerName = "Actor";
      parent.iceWheelAnim.Play("SnowFlakeForm");
      shatterEffectPlayed = false;
      SoundManager.PlayAudioWithDistance("StandardSpin", parent.transform.position);
      SoundManager.PlayAudioWithDistance("IceForm", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }
    public override void Update () {
      base.Update ();
      // The 0.9 check comes first, so the shatter fires exactly once. Example: at 0.7 only the
      // layer switch runs; at 0.9 the snowflake shatters. On later frames the else branch keeps
      // re-applying the same layer.
      if(!shatterEffectPlayed && parent.iceWheelAnim.AnimPlayed(0.9f)) {
        ShatterSnowFlake();
        shatterEffectPlayed = true;
      } else if(parent.iceWheelAnim.AnimPlayed(0.66f)) {
        parent.iceWheelCenterSprite.sortingLayerName = "OverlayDoodad";
      }
    }
    /// <summary>
    /// Emits four bursts of 40 particles, one unit up, down, left and right of a point 3.25 units
    /// above the wheel, for 160 particles in total.
    /// </summary>
    public void ShatterSnowFlake() {
      float heightOffset = 3.25f;
      Vector3 heightVector = new Vector3(0, heightOffset, 0);
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + heightVector + Vector3.up);
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + heightVector + Vector3.down);
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + heightVector + Vector3.left);
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + heightVector + Vector3.right);
      SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }
  }
  /// <summary>
  /// The wheel shows IceShardPrep while hurt. Open is replayed on every update in which the base
  /// exitHurtState flag is true.
  /// </summary>
  public class IceBossHurtState : BossHurtState {
    public IceBoss parent;
    public IceBossHurtState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      parent.iceWheelAnim.Play("IceShardPrep");
    }
    public override void Update() {
      base.Update();
      if(exitHurtState)
        parent.iceWheelAnim.Play("Open");
    }
  }
  #endregion
  #region Dead
  /// <summary>
  /// On death the achievement is unlocked and the wheel is lowered by iceWheelOffset. OnExit raises
  /// it by the same field, so leaving the state restores the wheel's position.
  /// </summary>
  public class IceBossDeadState : BossDeadState {
    public IceBoss parent;
    float iceWheelOffset = 0.25f;
    public IceBossDeadState(string stateName, FSM parentFSM, IceBoss parentEntity) : base(stateName, parentFSM, parentEntity) {
      parent = parentEntity;
    }
    public override void OnEnter() {
      base.OnEnter();
      AchievementManager.UnlockAchievement(Achievement.DefeatIceBoss);
      parent.iceWheelTrans.position -= new Vector3(0, iceWheelOffset, 0);
    }
    public override void OnExit() {
      base.OnExit();
      parent.iceWheelTrans.position += new Vector3(0f, iceWheelOffset, 0f);
    }
  }
  #endregion
  #region Skills
  /// <summary>
  /// The barrage, used as the ultimate. It builds a ring of water orbs that follow the attack
  /// origin, releases them one at a time at the closest target on each interval tick, and then
  /// spins until the final flourish ends the skill.
  /// </summary>
  public class IceBossWaterBarrageState : BossUltimateState {
    public IceBoss parent;
    List<WaterBarrage> wbList = new List<WaterBarrage>();
    int spawnCount;
    Vector2 spawnPosition;
    Vector2 spawnOffset;
    Transform spawnTransform;

    int releaseStopwatchID;
    float releaseInterval;
    Vector2 releaseVector;
    float moveSpeed;
    WaterBarrage currentWB;
    int attackLevel;
    bool spinStarted;
    bool finalSpinStarted;

    public IceBossWaterBarrageState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      spinStarted = false;
      finalSpinStarted = false;
      parent.anim.Play("BackhandDown");
      // The ultimate uses level 2, triple windup, 1.5× exit time and more, faster orbs. Example at
      // currentDiffValue 0.5: ultimate gets (int)22 orbs at speed 28, the normal cast gets (int)8
      // orbs at speed 24. The int cast truncates, so the normal cast reaches 9 orbs only at
      // difficulty 1.
      if(isUltimate) {
        attackLevel = 2;
        windupTime = StdWindupTime * 3;
        exitTime = StdExitTime * 1.5f;
        spawnCount = (int)Mathf.Lerp(20f, 24f, currentDiffValue);
        moveSpeed = Mathf.Lerp(24f, 32f, currentDiffValue);
      } else {
        attackLevel = 1;
        windupTime = StdWindupTime * 1.5f;
        exitTime = StdExitTime;
        spawnCount = (int)Mathf.Lerp(7, 9, currentDiffValue);
        moveSpeed = Mathf.Lerp(20f, 28f, currentDiffValue);
      }
      windupStopwatchID = ChaosStopwatch.Begin(windupTime);
      releaseInterval = StdWindupTime * 0.25f;
      // Started with the same windupTime as the windup stopwatch, plus the release interval and
      // spawnCount. ExecuteSkill polls it with CheckInterval and releases one orb on each Ready
      // result.
      releaseStopwatchID = ChaosStopwatch.Begin(windupTime, true, releaseInterval, spawnCount);
      CreateWaterBarrageRing();
    }
    public override void WindupUpdate() {
      parent.anim.Play("BackhandDown");
    }
    public override void ExecuteSkill() {
      // Spin is started once on the first execute frame. While the interval stopwatch is running,
      // Spin is replayed each time it finishes, so the spin loops.
      if(!spinStarted) {
        parent.anim.Play("Spin");
        spinStarted = true;
      }
      switch(ChaosStopwatch.CheckInterval(releaseStopwatchID, true)) {
        case StopwatchState.Running:
          if(spinStarted && parent.anim.AnimPlayed()) {
            parent.anim.Play("Spin");
          }
          break;
        case StopwatchState.Ready:
          // Each Ready tick releases the oldest orb still alive in the list. Destroyed orbs are
          // dropped first, and the guard skips the tick instead of throwing if no target is
          // available, so an orb can stay unreleased.
          while(wbList.Count > 0 && wbList[0] == null)
            wbList.RemoveAt(0);
          // The target and its hurt box are checked because the release needs a world position to
          // aim at.
          if(wbList.Count > 0 && parent.closestTargetInfo != null && parent.closestTargetInfo.hurtBoxTransform != null) {
            wbList[0].Release(parent.closestTargetInfo.hurtBoxTransform.position);
            wbList.RemoveAt(0);
            // The release sound depends on the variant: a sword swing for the ultimate and a water
            // arc for the normal cast.
            SoundManager.PlayAudioWithDistance(isUltimate ? "IceSwordSwing" :"WaterArcBasic", parent.transform.position);
          }
          break;
        case StopwatchState.Done:
          // Once every interval has passed, SpinFancy waits for the current clip to end, and
          // base.ExecuteSkill runs only after SpinFancy itself has finished.
          if(!finalSpinStarted) {
            if(parent.anim.AnimPlayed()) {
              finalSpinStarted = true;
              parent.anim.Play("SpinFancy");
            }
          } else if(parent.anim.AnimPlayed()) {
            base.ExecuteSkill();
          }
          break;
      }
    }
    /// <summary>
    /// spawnPosition is captured once, so every orb in the ring is placed around the same point.
    /// The int Random.Range excludes its upper bound, so the offset is between 0 and spawnCount - 1
    /// and is added to every index.
    /// </summary>
    void CreateWaterBarrageRing() {
      wbList.Clear();
      spawnTransform = parent.attackOriginTrans;
      spawnPosition = spawnTransform.position;
      int randomOffset = Random.Range(0, spawnCount);
      // List order is also release order. Facing left fills indices upward and facing right fills
      // them downward, so the release sweeps around the ring in opposite directions.
      if(!parent.isFacingRight) {
        for(int i = 0; i < spawnCount; i++) {
          CreateWaterBarrage(i, randomOffset);
        }
      } else {
        for(int i = spawnCount - 1; i >= 0; i--) {
          CreateWaterBarrage(i, randomOffset);
        }
      }
    }
    /// <summary>
    /// Each orb is placed at a ring offset around spawnPosition. It then follows the attack origin
    /// with the shared windupTime and moveSpeed, and spins clockwise when the boss faces right.
    /// </summary>
    void CreateWaterBarrage(int spawnIndex, int randomOffset) {
      spawnOffset = Globals.GetCirclePositionVector(spawnCount, spawnIndex + randomOffset);
      currentWB = ChaosInst<WaterBarrage>(WaterBarrage.Prefab, spawnPosition + spawnOffset);
      currentWB.clockwise = parent.isFacingRight;
      currentWB.isUltimate = isUltimate;
      currentWB.attackBox.SetAttackInfo(parent.skillCategory, skillID, attackLevel, isUltimate);
      currentWB.followTrans = spawnTransform;
      currentWB.windupTime = windupTime;
      currentWB.moveSpeed = moveSpeed;
      wbList.Add(currentWB);
    }
  }
  /// <summary>
  /// The boss dashes from its position to the closest target during the first quarter of the
  /// windup, carrying an ice sword on a rotator at the attack origin. It then swings the sword with
  /// a snow burst.
  /// </summary>
  public class IceBossIceSwordState : BossSkillState {
    public IceBoss parent;
    IceSword currentIS;
    Transform rotatorTrans;
    ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0f);
    Vector2 startLocation;
    Vector2 targetLocation;
    bool isMoving;

    public IceBossIceSwordState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    /// <summary>
    /// The rotator must exist before CreateIceSword, which zeroes and rotates it and parents the
    /// sword under it.
    /// </summary>
    public override void OnEnter() {
      CreateRotator();
      base.OnEnter();
      parent.iceWheelAnim.Play("Fold");
      parent.ToggleFloorContact(false);
      windupTime = StdWindupTime * 2f;
      windupStopwatchID = ChaosStopwatch.Begin(windupTime);
      exitTime = StdExitTime * 2f;
      // The dash uses a quarter of windupTime. Example: a 2 s windup gives a 0.5 s dash, and the
      // backhand pose follows once it stops.
      moveStopwatch.SetDelay(windupTime * 0.25f, true, true);
      isMoving = true;
      startLocation = parent.transform.position;
      // Start and end points are captured once, so the dash goes to where the target stood on
      // entry even if the target moves.
      targetLocation = parent.closestTargetInfo.position;
      CreateIceSword();
      ChaosInst<SnowTrail>(SnowTrail.Prefab).EmitTrail(startLocation, targetLocation);
      parent.FaceTarget(targetLocation, 4, false);
      parent.anim.PlayDirectional("Dash" + parent.facingDirection.ToString());
      SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position);
    }
    public override void WindupUpdate() {
      if(isMoving) {
        parent.anim.PlayDirectional("Dash" + parent.facingDirection.ToString());
      } else {
        parent.anim.Play("BackhandRight");
      }

    }
    public override void FixedUpdate() {
      if(!isMoving) {
        return;
      }
      // isMoving is sampled before the lerp, so the step on which the stopwatch stops still
      // applies the final position. FixedUpdate then returns early on later steps.
      isMoving = moveStopwatch.IsRunning;
      parent.transform.position = Vector3.Lerp(startLocation, targetLocation, moveStopwatch.TimePercentage);
      // The rotator and sword are moved to the attack origin on each step so the sword travels
      // with the boss.
      if(rotatorTrans != null) {
        rotatorTrans.position = parent.attackOriginTrans.position;
        currentIS.transform.position = rotatorTrans.position;
      }
    }
    public override void ExecuteSkill() {
      base.ExecuteSkill();
      // The swing starts at the middle of BackhandRight. The sword's emitter is stopped and then
      // fires one burst of 200 particles.
      parent.anim.Play("BackhandRight", -1, 0.5f);
      parent.iceWheelAnim.Play("Open");
      if(currentIS != null) {
        currentIS.anim.Play("BossSwing");
        currentIS.snowEmitter.Stop();
        currentIS.snowEmitter.Emit(200);
      }
    }
    /// <summary>
    /// Restores the floor contact that OnEnter turned off. Any exit path re-enables it.
    /// </summary>
    public override void OnExit() {
      base.OnExit();
      parent.ToggleFloorContact(true);
    }
    /// <summary>
    /// Created once per state instance under bossObjects and reused on every later cast.
    /// </summary>
    void CreateRotator() {
      if(rotatorTrans != null)
        return;
      rotatorTrans = new GameObject("IceSwordRotator").transform;
      rotatorTrans.SetParent(parent.bossObjects);
    }
    void CreateIceSword() {
      // The rotation is zeroed before spawning so the sword is placed in an unrotated frame. The
      // rotator then turns toward -targetVector.
      rotatorTrans.localEulerAngles = Vector3.zero;
      currentIS = ChaosInst<IceSword>(IceSword.Prefab, parent.attackOriginTrans.position, parentTransform: rotatorTrans);
      currentIS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
      rotatorTrans.localEulerAngles = Globals.GetRotationVector(-targetVector);
			// The sword's initAnimTime grows with difficulty: 0.2 at 0, 0.25 at 0.5, 0.3 at 1.
			currentIS.initAnimTime = Mathf.Lerp(0.2f, 0.3f, currentDiffValue);
			currentIS.destroyParentRotator = false;
      currentIS.anim.Play("BossSpawn");
      currentIS.snowEmitter.Play();
    }
  }
  /// <summary>
  /// Forms a fan of halfCount*2+1 lances on a shared spawn transform. During the windup they spread
  /// and aim at the target; on execute they flash, and after a short delay they launch and detach.
  /// </summary>
  public class IceBossIceLanceState : BossSkillState {
    public IceBoss parent;
    int halfCount = 1;
    List<IceLance> lanceList = new List<IceLance>();
    List<Vector2> vecList = new List<Vector2>();
    float spawnRange;
    Vector2 spawnPosition;
    Transform spawnTransform;
    Vector2 offsetVector;
    IceLance currentIL;
    float lanceSpeed;

    int delayStopwatchID;
    float delayTime;
    bool delayStarted;

    Vector3 lastTargetPos;
    float vecLerpValue;


    public IceBossIceLanceState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      windupTime = StdWindupTime;
      // The windup stopwatch runs 1.25× windupTime, while the flash-to-launch delay uses 0.35× the
      // plain windupTime.
      windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.25f);
      delayTime = windupTime * 0.35f;
      delayStarted = false;
      // Truncation sets the lance count. Difficulty 0 gives halfCount 1 (3 lances), 0.5 gives 2 (5
      // lances), and only 1 gives 3 (7 lances).
      halfCount = (int)Mathf.Lerp(1, 3, currentDiffValue);
      spawnRange = Mathf.Lerp(2f, 3f, currentDiffValue);
      lanceSpeed = Mathf.Lerp(32f, 42f, currentDiffValue);
      // Fan spacing is offsetVector.x × spawnRange per step. Example at difficulty 0: 1.25 × 2 =
      // 2.5, so three lances end at local x -2.5, 0 and 2.5.
      offsetVector = new Vector2(Mathf.Lerp(1.25f, 0.75f, currentDiffValue), 0);
      SpawnLances();
      parent.anim.PlayDirectional("RainbowCast" + parent.facingDirection.ToString());
    }
    public override void Update() {
      base.Update();
      // The spawn transform tracks the attack origin every frame. Lances stop following only when
      // ExecuteSkill reparents them to bossObjects.
      spawnTransform.position = parent.attackOriginTrans.position;
    }
    public override void WindupUpdate() {
      if(parent.closestTargetInfo.hurtBoxTransform == null) 
        return;
      // The factor 1.5 makes the spread finish at two-thirds of the windup. Vector2.Lerp clamps to
      // 1, so the lances rest at their fan points for the last third.
      vecLerpValue = ChaosStopwatch.GetTimePercentage(windupStopwatchID) * 1.5f;
      lastTargetPos = parent.closestTargetInfo.hurtBoxTransform.position;
      spawnTransform.localEulerAngles = Globals.GetRotationVector((lastTargetPos - spawnTransform.position).normalized);
      // The loop bound equals the count SpawnLances built from the same halfCount, so halfCount
      // must not change between the two.
      for(int i = 0; i < ((halfCount * 2) + 1); i++) {
        currentIL = lanceList[i];
        if(currentIL == null)
          continue;
        // Each lance aims from its own position at the target, so the lances converge. They stay
        // still because CreateLance sets moveSpeed to 0.
        currentIL.moveVector = (lastTargetPos - currentIL.transform.position).normalized;
        currentIL.isPointedAtMoveVector = false;
        currentIL.transform.localPosition = Vector2.Lerp(spawnPosition, vecList[i], vecLerpValue);
      }
      parent.FaceTarget(parent.closestTargetInfo.hurtBoxTransform.position);
      // The current clip time is kept so that changing the directional clip while turning does not
      // restart the cast animation.
      float timeS = parent.anim.GetAnimTime();
      parent.anim.PlayDirectional("RainbowCast" + parent.facingDirection.ToString(),-1, timeS);
    }
    /// <summary>
    /// The first call starts the delay, flashes the lances and returns. Later calls return until
    /// the delay ends, then give every surviving lance its speed and detach it.
    /// </summary>
    public override void ExecuteSkill() {
      if(!delayStarted) {
        delayStarted = true;
        delayStopwatchID = ChaosStopwatch.Begin(delayTime);
        foreach(IceLance il in lanceList)
          if(il != null)
            il.anim.Play("Flash");
        return;
      } else {
        if(!ChaosStopwatch.Check(delayStopwatchID))
          return;
      }

      foreach(IceLance il in lanceList) {
        if(il == null)
          continue;
        il.moveSpeed = lanceSpeed;
        il.anim.Play("Idle");
        il.transform.SetParent(parent.bossObjects);
      }
      parent.FaceTarget(lastTargetPos);
      parent.anim.PlayDirectional("TwoHandCast" + parent.facingDirection.ToString(), -1, 0.5f);
      SoundManager.PlayAudioWithDistance("FrostArcherIceArrowShower", parent.transform.position);
      base.ExecuteSkill();
    }
    void SpawnLances() {
      // The spawn transform is created lazily once and reused on later casts.
      if(spawnTransform == null) {
        spawnTransform = new GameObject().transform;
        spawnTransform.SetParent(parent.bossObjects);
      }
      lanceList.Clear();
      vecList.Clear();
      // Local positions are set in an unrotated frame, and only then is the whole transform turned
      // toward targetVector.
      spawnTransform.localEulerAngles = Vector3.zero;
      spawnPosition = Vector3.up * spawnRange;
      // i runs from -halfCount to halfCount. Every lance starts at the same point spawnRange above
      // the origin, with the center lance at index halfCount.
      for(int i = -halfCount; i <= halfCount; i++) {
        lanceList.Add(CreateLance(spawnPosition));
        vecList.Add(offsetVector * i * spawnRange);
      }
      SoundManager.PlayAudioWithDistance("IceFormQuick", parent.transform.position);
      spawnTransform.localEulerAngles = Globals.GetRotationVector(targetVector);
      // A burst of 50 particles marks the point spawnRange out along targetVector from the attack
      // origin.
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, (Vector3)((Vector2)parent.attackOriginTrans.position + targetVector * spawnRange));
    }
    /// <summary>
    /// Lances are created motionless under the spawn transform with flyTime 10. ExecuteSkill later
    /// sets their speed.
    /// </summary>
    IceLance CreateLance(Vector2 givenLocation) {
      currentIL = ChaosInst<IceLance>(IceLance.Prefab, parentTransform: spawnTransform);
      currentIL.transform.localPosition = givenLocation;
      currentIL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
      currentIL.moveSpeed = 0;
      currentIL.anim.Play("Form");
      currentIL.flyTime = 10;
      return currentIL;
    }
  }
  /// <summary>
  /// Three bombs orbit the boss's starting position while the radius widens over the windup. On
  /// execute each bomb is thrown to its own slot on a ring around the target.
  /// </summary>
  public class IceBossWaterBombState : BossSkillState {
    public IceBoss parent;
    List<WaterBomb> wbList = new List<WaterBomb>();
    int spawnCount = 3; //Orbit count
    float spawnRange = 1f;
    Vector2 spawnPosition;
    float throwTime;
    WaterBomb currentWB;
    float orbitRadius = 3f;
    float orbitLerpValue;
    int positionSeed; //This is simply for randomly offseting the starting position from the last throw to the next .
    int positionCount = 12; //Total number of spots available
    int positionOffset = 4; //offset between orbits

    public IceBossWaterBombState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      parent.anim.Play("CrossArmCast");
      windupTime = StdWindupTime;
      // throwTime must be set before CreateWaterBombs, which copies it into each bomb's
      // baseFlightTime.
      throwTime = windupTime * 1.5f;
      exitTime = StdExitTime * 2;
      windupStopwatchID = ChaosStopwatch.Begin(windupTime);
      CreateWaterBombs();
    }
    public override void WindupUpdate() {
      // The radius grows from spawnRange 1 to orbitRadius 3 with windup progress. At 50% it is 2.
      orbitLerpValue = Mathf.Lerp(spawnRange, this.orbitRadius, ChaosStopwatch.GetTimePercentage(windupStopwatchID));
      foreach(WaterBomb wb in wbList) {
        // The orbit center is the boss position captured on entry, so it does not follow the boss
        // if it moves.
        wb.movement.OrbitTarget(spawnPosition);
        wb.movement.orbitRadius = orbitLerpValue;
      }
    }
    public override void ExecuteSkill() {
      ThrowWaterBombs();
      parent.anim.Play("DoubleCast", -1, 0.67f);
      SoundManager.PlayAudioWithDistance("WaterArcBasic", parent.transform.position);
      base.ExecuteSkill();
    }
    void CreateWaterBombs() {
      wbList.Clear();
      spawnPosition = parent.transform.position;
      for(int i = 0; i < spawnCount; i++) {
        currentWB = ChaosInst<WaterBomb>(WaterBomb.Prefab);
        currentWB.initiateOnStart = false;
        currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
        currentWB.baseFlightTime = throwTime;
        currentWB.movement.InitOrbitAngle(Globals.GetCirclePositionVector(spawnCount, i));
        wbList.Add(currentWB);
      }
    }
    void ThrowWaterBombs() {
      // Falls back to the boss position when UpdateTargetInfo finds no target.
      spawnPosition = (Vector2)(parent.UpdateTargetInfo() == null ? parent.transform.position : parent.closestTargetInfo.position);
      positionSeed = Random.Range(0, positionOffset);
      for(int i = 0; i < spawnCount; i++) {
        if(wbList[i] == null)
          continue;
        currentWB = wbList[i];
        // Bomb i takes slot i*4 + seed out of 12. Example: seed 2 gives slots 2, 6 and 10, evenly
        // spaced at radius orbitRadius. The random seed shifts the set between throws.
        currentWB.targetPosition = spawnPosition + Globals.GetCirclePositionVector(positionCount, i * positionOffset + positionSeed) * orbitRadius;
        currentWB.InitThrow();
      }
    }
  }
  /// <summary>
  /// Draws two casting circles beyond the stage center on the target's side, then turns them into
  /// blizzards that travel back across the stage.
  /// </summary>
  public class IceBossBlizzardState : BossSkillState {
    public IceBoss parent;
    List<CastingCircle> ccList = new List<CastingCircle>();
    float spawnRange = 10;
    float offsetRange = 4;
    List<Blizzard> blizzardList = new List<Blizzard>();
    Blizzard currentBL;
    Vector2 spawnLocation;
    Vector2 perpendVec;
    int blizzardHitCount;
    float blizzardDuration;
    NumVarStatMod blizzardSpeedMod;

    public IceBossBlizzardState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
      useTargetHurtBox = false;
      // A single stat mod is created here and reused on every cast. OnEnter only updates its
      // modValue.
      blizzardSpeedMod = new NumVarStatMod(skillID, 6, 10, VarStatModType.Override, false);

    }
    public override void OnEnter() {
      // Both lists are cleared before base.OnEnter, so no circles or blizzards from an earlier
      // cast remain listed.
      ccList.Clear();
      blizzardList.Clear();
      base.OnEnter();
      parent.iceWheelAnim.Play("Fold");
      windupTime = StdWindupTime * 1.5f;
      windupStopwatchID = ChaosStopwatch.Begin(windupTime);
      exitTime = StdExitTime * 4;
      // targetVector points from the target toward stageCenter. Example: center (0,0) and target
      // (3,0) give (-1,0). spawnLocation is then (10,0), and the blizzards travel in -x through
      // the target's side.
      targetVector = (parent.stageCenter - (Vector2)parent.closestTargetInfo.position).normalized;
      spawnLocation = parent.stageCenter - targetVector * spawnRange;
      perpendVec = Globals.GetPerpendicular(targetVector) * offsetRange;
      // The boss faces one unit along targetVector, the blizzards' travel direction.
      parent.FaceTarget(parent.gameObject.transform.position + (Vector3)targetVector);
      parent.anim.Play("Point" + parent.facingDirection.ToString());
      // The rotation sign flips when facing left, so the mirrored sprite's arm still points along
      // targetVector.
      parent.pointArmTrans.localEulerAngles = Globals.GetRotationVector(targetVector) * (parent.isFacingRight ? 1 : -1);
      CreateCastingCircle(spawnLocation + perpendVec);
      CreateCastingCircle(spawnLocation - perpendVec);
      blizzardDuration = 4;
      // Four hits per second over 4 seconds gives 16 hits.
      blizzardHitCount = (int)(blizzardDuration * 4);
      // Overrides the mod value from 6 to 10 based on difficulty. Example: 8 at 0.5.
      blizzardSpeedMod.modValue = Mathf.Lerp(6f, 10f, currentDiffValue);
    }
    public override void WindupUpdate() {
      parent.anim.Play("Point" + parent.facingDirection.ToString());
    }
    public override void ExecuteSkill() {
      parent.anim.Play("Point" + parent.facingDirection.ToString(), -1, 0.5f);
      SoundManager.PlayAudio("Blizzard");
      // Each blizzard takes its circle, and the list is then cleared so OnExit will not reset
      // circles the blizzards now hold.
      CreateBlizzard(ccList[0].transform.position, targetVector, ccList[0]);
      CreateBlizzard(ccList[1].transform.position, targetVector, ccList[1]);
      ccList.Clear();
      base.ExecuteSkill();
    }
    /// <summary>
    /// Only circles never turned into blizzards remain in the list here, for example when the skill
    /// is cut short during the windup. Those are reset.
    /// </summary>
    public override void OnExit() {
      base.OnExit();
      parent.iceWheelAnim.Play("Open");
      foreach(CastingCircle cc in ccList)
        cc.Reset(false);
      ccList.Clear();
    }

    void CreateCastingCircle(Vector2 givenLocation) {
      // drawTime equals windupTime, so the circle finishes drawing as the windup ends. OnEnter
      // sets windupTime before calling this.
      ccList.Add(CastingCirclePool.Spawn("Draw", givenLocation, false, null, true, true, castTimeVal: 10f, color: CastingCircle.enemyColor, drawTime: windupTime));
    }
    /// <summary>
    /// Each blizzard gets the shared speed mod, moves along the given vector and keeps a link to
    /// its casting circle.
    /// </summary>
    void CreateBlizzard(Vector2 givenPosition, Vector2 givenVector, CastingCircle givenCircle) {
      currentBL = ChaosInst<Blizzard>(Blizzard.Prefab, givenPosition);
      currentBL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
      currentBL.maxHitCount = blizzardHitCount;
      currentBL.duration = blizzardDuration;
      currentBL.useMovement = true;
      currentBL.movement.moveSpeedStat.AddMod(blizzardSpeedMod);
      currentBL.movement.moveVector = givenVector;
      currentBL.castingCircle = givenCircle;
    }
  }
  /// <summary>
  /// Two water beams form at the attack origin, wait briefly, then sweep apart to either side. The
  /// virtual hooks and the type check in UpdateArmAngles let the same state run on bosses other
  /// than IceBoss.
  /// </summary>
  public class IceBossAquaBeamState : BossSkillState {
    protected float lerpValue;
    AquaBeam leftBeam;
    AquaBeam rightBeam;
    Vector2 atkTransPos;
    Vector2 spawnPos;
    Vector2 leftEndVector;
    Vector2 rightEndVector;
    Vector2 lerpVector;
    bool lerpStarted;
    bool lerpComplete;
    bool beamsCreated;

    ParticleEffect[] waterFormEffects;
    bool formEffectFrameSkipped;
    bool formEffectStarted;
    WaterBounceProjectile[] waterBounceProjs;

    /// <summary>
    /// Both stopwatches are started by setting IsRunning: the delay when the beams appear, the
    /// sweep once FixedUpdate sees the delay has ended.
    /// </summary>
    ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.5f);
    ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(1f);
    float overShootValue = 0.2f;
    float spawnRange = 1.375f;

    public IceBossAquaBeamState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt) {
      waterFormEffects = new ParticleEffect[2];
      waterBounceProjs = new WaterBounceProjectile[2];
    }
    public override void OnEnter() {
      base.OnEnter();
      PlayAnim();
      windupTime = StdWindupTime * 1.25f;
      windupStopwatchID = ChaosStopwatch.Begin(windupTime);
      beamsCreated = false;
      lerpStarted = false;
      lerpComplete = false;
      formEffectStarted = false;
      lerpValue = 0;
    }
    public override void WindupUpdate() {
      if(!formEffectFrameSkipped) {
        formEffectFrameSkipped = true;
      }
      // The hand effects are created once, on the first windup frame after entry.
      if(!formEffectStarted) {
        PlayWaterFormEffect();
        formEffectStarted = true;
      }
      PlayAnim();
    }
    public void StopWaterFormEffect() {
      // Called both when the beams appear and in OnExit, so an interrupted skill also clears the
      // hand visuals.
      for(int i = 0; i < 2; i++) {
        if(waterBounceProjs[i] != null) {
          Object.Destroy(waterBounceProjs[i].gameObject);
        }
        if(waterFormEffects[i] != null) {
          waterFormEffects[i].Stop();
        }
      }
    }
    /// <summary>
    /// Index 0 is the left hand and 1 the right. The left hand is skipped when facing Left or
    /// Right. Each hand gets a looping water effect, a frozen, collider-less WaterBounceProjectile
    /// used only as a visual, and one twirl particle.
    /// </summary>
    public virtual void PlayWaterFormEffect() {
      for(int i = 0; i < 2; i++) {
        Transform trans = parent.rightHandTrans;
        if(i == 0) {
          trans = parent.leftHandTrans;
          if(parent.facingDirection == FacingDirection.Left || parent.facingDirection == FacingDirection.Right)
            continue;
        }
        waterFormEffects[i] = PoolManager.GetPoolItem<ParticleEffect>("WaterFormEffect");
        waterFormEffects[i].followTransform = trans;
        waterFormEffects[i].Play(emissionRate: 10f, loop: true, playTime: 0.2f);
        waterBounceProjs[i] = Globals.ChaosInst<WaterBounceProjectile>(WaterBounceProjectile.Prefab, parent.bossObjects, trans.position);
        waterBounceProjs[i].DisableAllColliders();
        waterBounceProjs[i].enabled = false;
        waterBounceProjs[i].moveSpeed = 0;
        waterBounceProjs[i].flyTime = 0.4f;
        waterBounceProjs[i].anim.Play("Form");
        waterBounceProjs[i].gameObject.GetComponent<AnimationRandomizer>().enabled = false;
        ParticleEffect twirl = PoolManager.GetPoolItem<ParticleEffect>("WaterTwirlFormEffect");
        twirl.followTransform = trans;
        twirl.Emit(1); 
      }
    }
    public override void ExecuteSkill() {
      if(!beamsCreated) {
        beamsCreated = true;
        delayStopwatch.IsRunning = true;
        atkTransPos = parent.attackOriginTrans.position;
        // Both beams start at the same point 1.375 units along targetVector from the attack origin
        // captured here, so they do not move with the boss.
        spawnPos = atkTransPos + targetVector * spawnRange;
        leftBeam = CreateAquaBeam(spawnPos, targetVector);
        rightBeam = CreateAquaBeam(spawnPos, targetVector);
        lerpVector = Globals.GetPerpendicular(targetVector);
        // Each end vector is a perpendicular tilted back by overShootValue. Example: targetVector
        // (1,0) and perpendicular (0,1) give (-0.2,1) normalized ≈ (-0.196,0.981), a sweep of
        // about 101° per beam.
        leftEndVector = (lerpVector - targetVector * overShootValue).normalized;
        rightEndVector = (-lerpVector - targetVector * overShootValue).normalized;
        CameraController.ShakeCamera(1f);
        StopWaterFormEffect();
        UpdateArmAngles(parent.closestTargetInfo.position, parent.closestTargetInfo.position);
        PlayAnim(0.5f);
        return;
      } else {
        if(lerpComplete) {
          base.ExecuteSkill();
        }
      }
    }
    /// <summary>
    /// Returns without change unless both beams exist and the parent is an IceBoss or FinalBoss.
    /// Each arm is aimed at a point overShootValue along a beam's local up axis, with the pair
    /// swapped by facing and the angle sign mirrored when facing left.
    /// </summary>
    public void UpdateArmAngles(Vector2 leftTargetVec, Vector2 rightTargetVec) {
      if(rightBeam == null || leftBeam == null) {
        return;
      }
      if(!(parent is IceBoss || parent is FinalBoss))
        return;
      Vector3 leftSpawnPos = rightBeam.transform.TransformPoint(rightBeam.transform.localPosition + Vector3.up * overShootValue);
      Vector3 rightSpawnPos = leftBeam.transform.TransformPoint(leftBeam.transform.localPosition + Vector3.up * overShootValue);
      parent.rightArmTrans.transform.localEulerAngles = Globals.GetRotationVector(((parent.isFacingRight? leftSpawnPos : rightSpawnPos) - parent.rightArmTrans.position).normalized) * (parent.isFacingRight ? 1 : -1);
      parent.leftArmTrans.transform.localEulerAngles = Globals.GetRotationVector(((parent.isFacingRight? rightSpawnPos : leftSpawnPos) - parent.leftArmTrans.position).normalized) * (parent.isFacingRight ? 1 : -1);
    }
    public override void FixedUpdate() {
      if(!beamsCreated || delayStopwatch.IsRunning || lerpComplete)
        return;
      if(!lerpStarted) {
        lerpStarted = true;
        lerpStopwatch.IsRunning = true;
      }
      // lerpComplete is read from the previous step's value before refreshing it, so the step that
      // reaches 1 still places the beams at their end vectors and the next step stops them.
      lerpComplete = lerpValue >= 1;
      lerpValue = lerpStopwatch.TimePercentage;
      if(lerpComplete) {
        leftBeam.StopBeam();
        rightBeam.StopBeam();
        return;
      }
      // Example at lerpValue 0.5 with the vectors above: the lerp gives (0.402,0.490), which
      // normalizes to about (0.634,0.773). The beam sits 1.375 units out along that direction,
      // facing it.
      Vector2 leftLerp = Vector2.Lerp(targetVector, leftEndVector, lerpValue);
      lerpVector = leftLerp.normalized;
      leftBeam.transform.position = atkTransPos + lerpVector * spawnRange;
      leftBeam.transform.localEulerAngles = Globals.GetRotationVector(lerpVector);
      Vector2 rightLerp = Vector2.Lerp(targetVector, rightEndVector, lerpValue);
      lerpVector = rightLerp.normalized;
      rightBeam.transform.position = atkTransPos + lerpVector * spawnRange;
      rightBeam.transform.localEulerAngles = Globals.GetRotationVector(lerpVector);
      UpdateArmAngles(leftLerp, rightLerp);
    }
    public override void OnExit() {
      base.OnExit();
      StopWaterFormEffect();
    }
    /// <summary>
    /// Without an argument the cast clip restarts from 0 each windup frame. ExecuteSkill passes 0.5
    /// to jump to its middle.
    /// </summary>
    public virtual void PlayAnim(float givenTime = 0) {
      parent.anim.PlayDirectional("TwoHandSplitCast" + parent.facingDirection.ToString(), -1, givenTime);
    }
    AquaBeam CreateAquaBeam(Vector2 givenPosition, Vector2 givenVector) {
      AquaBeam newAquaBeam = ChaosInst<AquaBeam>(AquaBeam.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
      newAquaBeam.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
      newAquaBeam.hitCount = 40; //This entire beam will remain active for max range/move speed * hit interval (1/frequency)
      newAquaBeam.maxRange = 32;
      newAquaBeam.beamThickness = 2;
      return newAquaBeam;
    }
  }
  /// <summary>
  /// The boss fortifies and sends a homing main ice wave toward the target, with five follow waves
  /// spawning from a formation that tracks it while the boss is pulled along. Once the main wave
  /// stops spawning, the boss unfortifies and the skill ends.
  /// </summary>
  public class IceBossIceDashState : BossSkillState {
    public IceBoss parent;
    Vector2 movementVector;
    Transform targetTransform;

    List<IceWaveBase> iwList = new List<IceWaveBase>();
    List<Transform> followTransList = new List<Transform>();
    IceWaveBase currentIW;
    IceWaveBase mainIW;
    Transform containerTrans;
    int spawnCount = 5; //Number of follow waves
    int waveCount = 40; //Number of waves / total speed
    ChaosQuickStopwatch activateStopwatch = new ChaosQuickStopwatch(1f); //This duration is the delay between the start of the first wave and the start of the follow waves .
    bool iceWaveSpawned;
    bool iceWaveDone;
    bool followWave;
    Vector2 followPosition;

    public IceBossIceDashState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt) {
      parent = newEnt;
    }
    public override void OnEnter() {
      base.OnEnter();
      parent.anim.Play("Fortify");
      parent.iceWheelAnim.Play("Hide");
      windupTime = StdWindupTime;
      windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.5f);
      exitTime = StdExitTime * 1.5f;
      // The main wave homes on this transform, captured on entry.
      targetTransform = parent.closestTargetInfo.transform;
      CreateContainer();
      iceWaveSpawned = false;
      iceWaveDone = false;
      followWave = true;
      parent.ToggleFloorContact(false);
    }
    public override void ExecuteSkill() {
      // The first execute call only spawns the waves, and later calls track them.
      if(!iceWaveSpawned) {
        iceWaveSpawned = true;
        CreateAllIceWaves(); 
        return;
      }
      // A destroyed main wave counts as done, so the skill can still end.
      iceWaveDone = mainIW == null || !mainIW.IsSpawning;
      if(!iceWaveDone) {
        containerTrans.position = mainIW.activationPosition;
        movementVector = mainIW.moveVector;
        containerTrans.localEulerAngles = Globals.GetRotationVector(movementVector);
        if(followWave) {
          // With waveCount 40, following stops after 30 waves. Homing is then turned off, the
          // direction is bent once, and every follow wave stops spawning through the stop
          // layermask.
          followWave = mainIW.wavesElapsed < 0.75f * waveCount;
          mainIW.homing = followWave;
          if(!followWave) {
            mainIW.moveVector = (movementVector + UpdateTargetVector(false, true)).normalized; //UpdateTargetVector(false, true) will return the wave's current position .
            foreach(IceWaveBase iw in iwList) {
              if(iw != null)
                iw.spawnWaveThroughStopLayermask = false;
            }
          }
        }
        return;
      }
      parent.anim.Play("Unfortify", -1, 0.15f);
      parent.iceWheelAnim.Play("Open");
      base.ExecuteSkill();
    }
    public override void FixedUpdate() {
      if(iceWaveSpawned && !iceWaveDone && followWave) {
        // The boss is lerped from its current position toward the container by the activation
        // stopwatch's progress. Once that reaches 1, the boss lands on the container on every
        // step.
        parent.rigidbody2D.MovePosition(Vector2.Lerp(parent.transform.position, containerTrans.position, activateStopwatch.TimePercentage));
      }
    }
    /// <summary>
    /// Subscribed to the main wave's activation event in CreateAllIceWaves, and starts the catch-up
    /// stopwatch.
    /// </summary>
    void OnWaveActivate() {
      activateStopwatch.IsRunning = true;
    }
    public override void OnExit() {
      base.OnExit();
      parent.ToggleFloorContact(true);
    }
    /// <summary>
    /// Built once and reused. The five children form a layout mirrored across local x = 0: one
    /// point at (0,1), then pairs at x ±1 and ±2 further back. Only cases 0 to 4 set a position,
    /// matching spawnCount 5.
    /// </summary>
    void CreateContainer() {
      if(containerTrans == null) {
        containerTrans = new GameObject("IceWaveContainer").transform;
        containerTrans.SetParent(parent.bossObjects);
        Transform followTrans;
        for(int i = 0; i < spawnCount; i++) {
          followTrans = new GameObject().transform;
          followTrans.SetParent(containerTrans);
          followTransList.Add(followTrans);
          switch(i) {
            case 0:
              followTrans.localPosition = new Vector2(0, 1f);
              break;
            case 1:
              followTrans.localPosition = new Vector2(-1f, 0.5f);
              break;
            case 2:
              followTrans.localPosition = new Vector2(1f, 0.5f);
              break;
            case 3:
              followTrans.localPosition = new Vector2(-2f, -1f);
              break;
            case 4:
              followTrans.localPosition = new Vector2(2f, -1f);
              break;
          }
        }
      }
    }
    /// <summary>
    /// The container starts at the boss and is turned toward the target. The main wave is not added
    /// to iwList, so only the follow waves are touched when following ends.
    /// </summary>
    void CreateAllIceWaves() {
      containerTrans.position = parent.transform.position;
      containerTrans.localEulerAngles = Globals.GetRotationVector(UpdateTargetVector());
      iwList.Clear();
      mainIW = CreateIceWave(targetTransform, false);
      mainIW.activateEventHandler += OnWaveActivate;
      // The catch-up delay equals the main wave's spawnRate, set inside CreateIceWave.
      activateStopwatch.SetDelay(mainIW.spawnRate, false, false);
      for(int i = 0; i < spawnCount; i++) {
        CreateIceWave(followTransList[i], true);
      }
    }
    /// <summary>
    /// Follow waves spawn from a formation transform with lights off and are tracked in iwList. The
    /// main wave instead homes on the target with homingBias (int)Lerp(10,7,d), for example 8 at
    /// 0.5. All waves share the remaining settings, including spawnRate 0.085 at 0.5.
    /// </summary>
    IceWaveBase CreateIceWave(Transform givenTrans, bool setAsSpawn) {
      currentIW = ChaosInst<IceWaveBase>(IceWaveBase.Prefab);
      if(setAsSpawn) {
        currentIW.spawnTransform = givenTrans;
        currentIW.disableLights = true;
        iwList.Add(currentIW);
      } else {
        currentIW.homing = true;
        currentIW.homingBias = (int)Mathf.Lerp(10f, 7f, currentDiffValue);
        currentIW.targetTrans = givenTrans;
      }
      currentIW.SetSkillData(parent.skillCategory, skillID, -1, false, false);
      currentIW.spawnRate = Mathf.Lerp(0.1f, 0.07f, currentDiffValue);
      currentIW.wavePoolSize = 10;
      currentIW.maxWaveCount = waveCount;
      currentIW.ignoreWaveCollisions = true;
      currentIW.spawnWaveThroughStopLayermask = true;
      currentIW.spawnReturnWave = false;
      return currentIW;
    }
  }
  #endregion
}
