  /*
   * Runs the player's core finite-state-machine states: skill states, paused, idle, run, slide,
   * hurt and dead. Input reaches a skill through HandleSkills, which scans the six slots in order,
   * and TransitionToSkill, which reads the slot's button before asking the skill's Transition.
   * That call checks IsReady before changing the FSM state. Each SkillState registers itself in
   * parent.skillsDict and the cooldown manager when it is constructed. It then runs one pattern
   * every time it is entered: OnEnter plays the animation, Update waits for the hold or execute
   * point, and ConcludeSkill leaves through skill, run or idle thresholds. The movement states
   * hand off by state name and share fields such as movement.dashVector, which RunState writes
   * just before switching to the slide.
   */
  using Chaos.AnimatorExtensions;
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;

  public partial class Player : Entity {
    /// <summary>
    /// Applies ApplyResult, with givenStatus, to each skill state that ApplyCondition accepts. A
    /// null ApplyCondition accepts every skill. A null player or null ApplyResult makes the call do
    /// nothing.
    /// </summary>
    public static void ModifySkills(Player givenPlayer, SkillApplyCondition ApplyCondition = null, SkillApplyResult ApplyResult = null, bool givenStatus = true)
    {
      if (givenPlayer == null || ApplyResult == null)
        return;

      // WARNING: You must loop backwards, because newer skills are appended to the end of the skillStates array.
      for (int skillStatesIndex = givenPlayer.skillStates.Length - 1; skillStatesIndex > -1; skillStatesIndex--)
      {
          modifiedSkillState = givenPlayer.skillStates[skillStatesIndex];
          if (ApplyCondition == null || ApplyCondition.Invoke(modifiedSkillState))
            ApplyResult.Invoke(modifiedSkillState, givenStatus);
      }
    }

    /// <summary>
    /// With checkButtonHeld the slot button only has to be down this frame, so a held button can
    /// chain into the skill. Otherwise it must be newly pressed. The input check runs first, so an
    /// empty slot is only looked up when its button is active.
    /// </summary>
    public bool TransitionToSkill(int skillNo, bool checkButtonHeld = false) {
      bool buttonPressed = checkButtonHeld ? inputDevice.GetButton("Skill" + skillNo) : inputDevice.GetButtonDown("Skill" + skillNo);
      if (!buttonPressed) {
        return false;
      }
      return assignedSkills[skillNo] != null && assignedSkills[skillNo].Transition();
    }

    /// <summary>
    /// Slots are tried from 0 to 5, and the first skill whose transition succeeds wins. A lower
    /// slot therefore takes priority when two buttons are active. ignoreStr skips one skill by
    /// name; SlideState uses it to keep its dash skill out.
    /// </summary>
    public bool HandleSkills(bool allowButtonHeld = false, string ignoreStr = "") {
      for (int skillIndex = 0; skillIndex < 6; skillIndex++) {
        if (assignedSkills[skillIndex] == null || assignedSkills[skillIndex].name == ignoreStr) {
          continue;
        }
        if (TransitionToSkill(skillIndex, allowButtonHeld)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A player FSM state for a single skill. Subclasses override the virtual hooks (IsReady,
    /// IsOverdriveReady, ExecuteSkill, ConcludeSkill, HandleHoldButton and the animation names).
    /// They reuse the base flow, which enters, waits for the animation, executes once and then
    /// exits through the thresholds.
    /// </summary>
    public class SkillState : State<Player> {
      public string skillID = "UnnamedSkill";
      public StatData skillData;
      public ElementType element;
      public bool isUnlocked;
      public bool hasSignatureVariant;
      public bool signatureUnlocked;
      public bool isSignature;
      public int currentLevel;
      public bool isUltimate;

      /// <summary>
      /// Written only through SetEmpowered, which passes a stat modifier. IsEmpowered reads the
      /// stat's resulting value rather than a plain flag.
      /// </summary>
      public BoolVarStat empoweredStat;
      public bool IsEmpowered {
        get { return empoweredStat.CurrentValue; }
      }

      public bool hasEmpowered;
      public bool isBasic;
      public bool isDash;
      public bool isMovementSkill;
      public bool isMeleeSkill;
      public bool isProjectileSkill;
      public bool isWaveSkill;
      public bool isBuffSkill;
      public bool isSummonSkill;
      public bool isWardSkill;
      /// <summary>
      /// These three thresholds are compared against parent.anim.GetAnimTime() in
      /// ExitToSkillOrRunOrIdle and CancelToSkills. Their field defaults of 1 keep every early exit
      /// closed until SetAnimTimes lowers them.
      /// </summary>
      public float cancelThreshold = 1f;
      public float runThreshold = 1f;
      public float exitThreshold = 1f;
      public float currentAnimTime = 0f;
      public float animStartTime;
      public float animHoldTime;
      public float animExecTime;
      public Vector2 inputVector;
      public int skillSlot;
      public bool alwaysOn = false;

      public bool isChargeSkill = false;
      public bool disableStartCooldown = false;
      public bool startCooldownOnEnter = true;
      public bool updateHoldAnim = true;

      public Cooldown cooldownRef;
      
      public bool allowSelfTransition;
      public bool allowRepeating;
      public bool repeatLock; // To prevent repeating skills by holding skill buttons.

      // Hold skill variables
      public bool isHoldSkill;
      /// <summary>
      /// Together these flags track the phases of a hold skill. holdStarted turns on once the
      /// animation passes animHoldTime, and holdReleased turns on once the slot button is no longer
      /// held. OnEnter resets both.
      /// </summary>
      public bool holdStarted;
      public bool holdReleased;

      /// <summary>
      /// Set in BaseOnEnter only when the FSM's previous state was also a skill. Otherwise it keeps
      /// its older value.
      /// </summary>
      public SkillState prevSkillState;
      private SkillState cancelToDashSkill;

      public virtual bool SkillExecuted { get; set; }
      public virtual string OnEnterAnimStr => parent.NextHandAnimStr;
      public virtual string OnHoldAnimStr => parent.LastHandAnimStr;

      /// <summary>
      /// The call order matters. SetSkillData needs skillID, and RegisterSkill needs the skillData
      /// and the level-0 currentLevel that InitializeSkill and SetSkillData leave behind.
      /// </summary>
      public SkillState(string newName, FSM newFSM, Player newEnt) : base(newName, newFSM, newEnt) {
        InitializeSkill();
        skillID = newName;
        SetSkillData();
        RegisterSkill();
      }

      public void InitializeSkill() {
        currentLevel = 0;
        isUltimate = false;
        isUnlocked = false;
        signatureUnlocked = false;
        empoweredStat = new BoolVarStat(false);
      }

      public void SetSkillData() {
        // When no data exists, the method logs and returns early. element then keeps its default,
        // and RegisterSkill later skips the cooldown setup, so cooldownRef stays unset.
        skillData = StatManager.GetSkillData(parent.skillCategory, skillID);
        if (skillData == null) {
          Debug.Log("No skillData found in StatManager for skillID: " + skillID + " in category: " + parent.skillCategory);
          return;
        }
        // Enum.Parse throws if the data's "elementType" text is not an ElementType name. The
        // Contains check keeps one entry per skillID in the element list, even when several states
        // share an ID.
        element = (ElementType)Enum.Parse(typeof(ElementType), skillData.GetValue<string>("elementType"));
        if (!elementSkillDict[element].Contains(skillID))
        {
          elementSkillDict[element].Add(skillID);
        }
      }

      public void RegisterSkill() {
        // The indexer overwrites any earlier state registered under the same skillID, so the last
        // one constructed wins.
        parent.skillsDict[skillID] = this;
        if (skillData == null) {
          return;
        }
        // The cooldown is registered at currentLevel, which is always 0 at this point in
        // construction. cooldownRef is then read back from the manager by skillID.
        parent.cooldownManager.Add(skillID, skillData.GetValue<float>("cooldown", currentLevel), skillData, this);
        cooldownRef = parent.cooldownManager.cooldowns[skillID];
      }

      public void SetAnimTimes(float newStart = 0f, float newHold = 0.2f, float newExecute = 0.3f, float newCancel = 0.6f, float newRun = 0.8f, float newExit = 1f) {
        animStartTime = newStart;
        animHoldTime = newHold;
        animExecTime = newExecute;
        cancelThreshold = newCancel;
        runThreshold = newRun;
        exitThreshold = newExit;
      }

      /// <summary>
      /// Requires cooldownRef, which means RegisterSkill must have found skill data. The cooldown
      /// starts full, with chargeCount equal to maxCharges.
      /// </summary>
      public void InitChargeSkillSettings(int maxCharges, float delayBetweenCharges, StatData statData, SkillState skillState) {
        isChargeSkill = true;
        cooldownRef.isChargeSkill = true;
        cooldownRef.chargeCount = maxCharges;
        cooldownRef.MaxChargeCount = maxCharges;
        cooldownRef.chargeDelayTime = delayBetweenCharges;

        // Set Charge Cooldown parameters.
        cooldownRef.statData = statData;
        cooldownRef.skillState = skillState;
        cooldownRef.remainingTimeStopwatchID = -1;
        cooldownRef.delayStopwatchID = -1;
      }

      public virtual void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
        empoweredStat.Modify(givenMod, givenStatus);
      }

      /// <summary>
      /// Ultimates skip the cooldown check and depend only on IsOverdriveReady. Movement skills are
      /// blocked while parent movement is disabled. A skill that may re-enter itself but not repeat
      /// is also blocked while repeatLock is set.
      /// </summary>
      public virtual bool IsReady() {
        if ((isMovementSkill && !parent.MovementEnabled) || (isUltimate && !IsOverdriveReady()) || (!isUltimate && !cooldownRef.Ready)) {
          return false;
        }

        if (allowSelfTransition && !allowRepeating && repeatLock) {
          return false;
        }

        return true;
      }

      public virtual bool IsOverdriveReady() {
        return true;
      }

      public bool Transition() {
        if (!IsReady()) {
          return false;
        }
        // This filter already rejects re-entry into the current skill when it is not allowed. That
        // lets the ChangeState call below always pass allowSelfTransition: true.
        if (!allowSelfTransition && fsm.currentStateName == skillID) {
          return false;
        }
        fsm.ChangeState(skillID, allowSelfTransition: true);
        return true;
      }

      /// <summary>
      /// Caches the index of the first assigned slot holding this skillID. It stores -1 when the
      /// skill is not equipped. UpdateRepeatLock and HandleHoldButton use the cached value to pick
      /// their button.
      /// </summary>
      public int SetSkillSlot() {
        for (int skillIndex = 0; skillIndex < parent.assignedSkills.Length; skillIndex++) {
          if (parent.assignedSkills[skillIndex] == null) {
            continue;
          }
          if (parent.assignedSkills[skillIndex].skillID == skillID) {
            skillSlot = skillIndex;
            return skillSlot;
          }
        }
        skillSlot = -1;
        return skillSlot;
      }

      public void SetRepeatLock(bool setLock = true) {
        repeatLock = setLock;
      }

      /// <summary>
      /// BaseOnEnter sets repeatLock, and only this button-up check clears it during the skill.
      /// Example: a skill in slot 2 with allowSelfTransition and no allowRepeating cannot be
      /// re-entered while "Skill2" stays held. The lock clears on the frame "Skill2" is released.
      /// </summary>
      public void UpdateRepeatLock(string buttonName = "") {
        if (skillSlot == -1) return;
        if (buttonName == string.Empty) {
          buttonName = "Skill" + skillSlot;
        }
        if (parent.inputDevice.GetButtonUp(buttonName)) {
          SetRepeatLock(false);
        }
      }

      public void UpdateSkillUseCount() {
      }

      public void StartCooldownTimer(float overrideValue = -1f, bool expendCharge = true) {
        // Because && binds tighter than ||, the method returns early in two cases. One is when the
        // data's cooldown is 0 and no override was passed. The other is when the parent or its
        // GameObject is missing or inactive, since a coroutine cannot start on an inactive
        // GameObject.
        if (skillData.GetValue<float>("cooldown", -1) == 0 && overrideValue == -1f || parent == null || parent.gameObject == null || !parent.gameObject.activeSelf) {
          return;
        }
        if (isChargeSkill) {
          // A positive overrideValue counts as the number of charges to spend, otherwise one
          // charge is spent. Example: 3 charges with override 2 leaves 1. One charge with override
          // 2 clamps to 0.
          if (expendCharge && cooldownRef.chargeCount > 0) {
            cooldownRef.chargeCount = Mathf.Max(0, cooldownRef.chargeCount - (overrideValue > 0 ? (int)overrideValue : 1));
          }
          parent.StartCoroutine(parent.cooldownManager.StartChargeCounter(skillID));
        }
        else {
          parent.cooldownManager.StartCooldownTimer(skillID, overrideValue);
        }
      }

      /// <summary>
      /// Sets the repeat lock and caches the slot before anything else, so Update and
      /// HandleHoldButton can read skillSlot. A dash entered from a basic skill raises
      /// cancelFromBasic and not cancelToDash, because the branches are exclusive.
      /// </summary>
      public void BaseOnEnter() {
        SetRepeatLock();
        SetSkillSlot();
        UpdateSkillUseCount();
        if (parent.skillEnterEventHandlers != null) {
          parent.skillEnterEventHandlers(this);
        }
        if (fsm.previousState is SkillState) {
          prevSkillState = fsm.previousState as SkillState;
          if (isBasic) {
            if (!prevSkillState.isBasic && parent.cancelToBasicEventHandlers != null) {
              parent.cancelToBasicEventHandlers(this, prevSkillState);
            }
          }
          else {
            if (prevSkillState.isBasic && parent.cancelFromBasicEventHandlers != null) {
              parent.cancelFromBasicEventHandlers(this, prevSkillState);
            }
            else if (isDash && parent.cancelToDashEventHandlers != null) {
              parent.cancelToDashEventHandlers(this, prevSkillState);
            }
          }
        }
        // Always-on skills never start a cooldown here. The cooldown starts either here or in
        // OnExit, depending on startCooldownOnEnter.
        if (alwaysOn) {
          return;
        }
        if (!disableStartCooldown && startCooldownOnEnter) {
          StartCooldownTimer();
        }
      }

      /// <summary>
      /// The hold and execute flags are reset after the animation starts, so every entry, including
      /// a self-transition, runs the full sequence again.
      /// </summary>
      public override void OnEnter() {
        BaseOnEnter();
        inputVector = parent.GetInputVector();
        parent.anim.PlayDirectional(OnEnterAnimStr, startTime: animStartTime);
        holdStarted = false;
        holdReleased = false;
        SkillExecuted = false;
      }

      /// <summary>
      /// Each frame the method first refreshes the repeat lock. Once SkillExecuted is set, every
      /// later Update only calls ConcludeSkill until a threshold lets the state exit. A hold skill
      /// moves from waiting for animHoldTime, to tracking the held button, to executing on release.
      /// A plain skill executes once the animation passes animExecTime.
      /// </summary>
      public override void Update() {
        UpdateRepeatLock(string.Empty);
        if (SkillExecuted) {
          ConcludeSkill();
          return;
        }
        if (isHoldSkill) {
          if (holdReleased) {
            ExecuteSkill();
          }
          else if (holdStarted) {
            HandleHoldButton();
          }
          else {
            holdStarted = parent.anim.AnimPlayed(animHoldTime);
          }
        }
        else {
          if (parent.anim.AnimPlayed(animExecTime)) {
            ExecuteSkill();
          }
        }
      }

      /// <summary>
      /// Aim is re-read every frame while the skill is held. Release is detected from the cached
      /// skillSlot button.
      /// </summary>
      public virtual void HandleHoldButton() {
        inputVector = GetInputVector();
        if (updateHoldAnim) {
          parent.anim.PlayDirSimple(OnHoldAnimStr);
        }
        holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);
      }

      /// <summary>
      /// Setting the flag is what makes the next Update hand over to ConcludeSkill.
      /// </summary>
      public virtual void ExecuteSkill() {
        SkillExecuted = true;
      }

      public virtual void ConcludeSkill() {
        ExitToSkillOrRunOrIdle();
      }

      public override void OnExit() {
        if (parent.skillExitEventHandlers != null) {
          parent.skillExitEventHandlers(this);
        }
        // The repeat lock is cleared only when the next state is a different class. A transition
        // into another instance of the same class keeps it.
        if (allowSelfTransition && !allowRepeating && GetType() != fsm.nextState.GetType()) {
          SetRepeatLock(false);
        }
        if (!disableStartCooldown && !startCooldownOnEnter) {
          StartCooldownTimer();
        }
      }

      public void SetSkillLevel(int skillLevel) {
        currentLevel = skillLevel;
        skillData.currentLevel = skillLevel;
      }

      public Vector2 GetInputVector(bool faceInputVector = true, bool useAimVector = true, bool ignoreZero = true) {
        return parent.GetInputVector(faceInputVector, useAimVector, ignoreZero);
      }

      /// <summary>
      /// SetSkillSlot refreshes the dash skill's cached slot before its button is checked. A held
      /// button counts only when enableButtonHeld is set.
      /// </summary>
      public bool CancelToDash(bool enableButtonHeld = false) {
        cancelToDashSkill = parent.GetDashSkill();
        if (cancelToDashSkill != null && parent.TransitionToSkill(cancelToDashSkill.SetSkillSlot(), enableButtonHeld)) {
          return true;
        }
        return false;
      }

      public bool CancelToSkills(bool overrideThresholdReq = false) {
        // HandleSkills is only evaluated once the cancel threshold has passed, or when the caller
        // overrides that requirement. It always accepts held buttons here.
        if ((overrideThresholdReq || parent.anim.AnimPlayed(cancelThreshold)) && parent.HandleSkills(true)) {
          return true;
        }
        return false;
      }

      /// <summary>
      /// The exits are checked in priority order: another skill, then Run, then the default state.
      /// Example with the SetAnimTimes defaults of 0.6, 0.8 and 1: at time 0.7 only a skill can
      /// interrupt. At 0.85 with raw movement input the state goes to Run. At 1.0 with no input it
      /// returns to the default state.
      /// </summary>
      public virtual bool ExitToSkillOrRunOrIdle() {
        currentAnimTime = parent.anim.GetAnimTime();
        if (currentAnimTime >= cancelThreshold && parent.HandleSkills(true)) {
          return true;
        }
        if (currentAnimTime >= runThreshold && GetInputVector(false, false, false) != Vector2.zero) {
          fsm.ChangeState("Run");
          return true;
        }
        if (currentAnimTime >= exitThreshold) {
          fsm.ChangeState(fsm.defaultStateName);
          return true;
        }
        return false;
      }

      /// <summary>
      /// Arguments left null fall back to the player's transform parent as the container, the
      /// attack origin as the position, and no rotation.
      /// </summary>
      public T ChaosInst<T>(GameObject givenPrefab, Vector2? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTransform = null) {
        return Globals.ChaosInst<T>(givenPrefab
                                  , parentTransform ?? parent.transform.parent
                                  , givenPosition ?? parent.attackOriginTrans.position
                                  , givenQuaternion ?? Quaternion.identity);
      }

      public void SetTargetLineVars(bool groundBased = true, bool stopOnDestructible = true, bool stopOnEnemy = true) {
        // Picks the ground or air layer set. The target names come from skill data, or are null
        // when the skill has no data.
        parent.targetLine.SetCollisionLayerMask(groundBased ? "TargetLineGround" : "TargetLineAir", stopOnDestructible, stopOnEnemy, 
                                                skillData == null ? null : skillData.GetValue<List<string>>("targetNames"));
      }

      /// <summary>
      /// Static, so every SkillState shares one value. SlideState declares its own constant with
      /// the same name.
      /// </summary>
      public static string staticID = string.Empty;
    }

    public class PausedState : State<Player> {
      private bool equipMenuDisabled;
      public PausedState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity) { }

      public override void OnEnter() {
        parent.movement.EndMovement();
        parent.isFacingRight = parent.facingDirection != FacingDirection.Left;
        parent.anim.PlayDirectional("Idle" + parent.facingDirection);

        // When entering pause state, disable Lower Left HUD's equip menu if equipMenuActive is true to avoid player opening multiple menus.
        equipMenuDisabled = !parent.lowerHUD.equipMenuActive;
        if (equipMenuDisabled) {
          parent.lowerHUD.disableEquipMenu = true;
        }
      }

      public override void OnExit() {
        if (equipMenuDisabled) {
          parent.lowerHUD.disableEquipMenu = false;
        }
      }
    }

    public class IdleState : State<Player> {
      private Color baseColor = Color.white;
      private Color camoColor = new Color(.2f, .2f, .2f, .2f);
      private float camoLerpVal;
      private bool camoStarted = false;
      private bool camoCompleted = false;
      private ChaosQuickStopwatch camoStopwatch = new ChaosQuickStopwatch(1.25f);

      public IdleState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity) { }

      /// <summary>
      /// Resetting both camo flags means the camouflage fade restarts from the beginning on every
      /// new entry into Idle.
      /// </summary>
      public override void OnEnter() {
        parent.isFacingRight = parent.facingDirection != FacingDirection.Left;
        parent.anim.PlayDirectional(name + parent.facingDirection);
        camoStarted = false;
        camoCompleted = false;
      }

      /// <summary>
      /// Skills take priority over running. Camouflage only advances on frames when the player
      /// stays idle.
      /// </summary>
      public override void Update() {
        if (parent.HandleSkills()) {
          return;
        }
        if (GetInputDirection(parent.inputDevice) != FacingDirection.Neutral && parent.MovementEnabled) {
          fsm.ChangeState("Run");
          return;
        }
        HandleStatueCamo();
      }

      /// <summary>
      /// Undoes the camouflage once it has started. It restores the sprite color and returns the
      /// player to GameController.allies, with a guard against adding a duplicate.
      /// </summary>
      public override void OnExit() {
        base.OnExit();
        if (camoStarted) {
          parent.spriteRenderer.color = baseColor;
          if (!GameController.allies.Contains(parent.gameObject)) {
              GameController.allies.Add(parent.gameObject);
          }
        }
      }

      /// <summary>
      /// Fades the sprite from white toward camoColor over the 1.25 second stopwatch. Example: at
      /// 50% each channel lerps from 1 to 0.2, giving 0.6. At 100% the player is removed from
      /// GameController.allies until OnExit.
      /// </summary>
      private void HandleStatueCamo() {
        if (!parent.statueCamoStat.CurrentValue) {
          return;
        }
        if (!camoStarted) {
          camoStarted = true;
          camoStopwatch.IsRunning = true;
        }
        
        if (!camoCompleted) {
          camoLerpVal = camoStopwatch.TimePercentage;
          parent.spriteRenderer.color = Color.Lerp(baseColor, camoColor, camoLerpVal);
          if (camoLerpVal >= 1) {
            camoCompleted = true;
            GameController.allies.Remove(parent.gameObject);
          }
        }
      }
    }

    public class RunState : State<Player> {
      private int speedupStopwatchID = -1;
      private SkillState dashSkill;
      private bool moveSpeedApplied;
      private NumVarStatMod moveSpeedMod;
      private float currentMSPercentage;
      private NumVarStatMod animSpeedMod;
      private ChaosQuickStopwatch animStopwatch = new ChaosQuickStopwatch(0.25f);
      private ChaosQuickStopwatch parryStopwatch;
      private FacingDirection inputDir;

      /// <summary>
      /// The modifiers are built once and reused. Each entry adds and removes the same instances.
      /// </summary>
      public RunState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity) {
        moveSpeedMod = new NumVarStatMod("PlayerRunState", .4f, 10, VarStatModType.LateMultiplicative);
        animSpeedMod = new NumVarStatMod("PlayerRunState", 1f, 1, VarStatModType.Override);
        parryStopwatch = new ChaosQuickStopwatch(parent.parryAllowedTime);
      }

      /// <summary>
      /// Each entry starts a new speed-up timer from runSpeedupStat and opens the parry window for
      /// parent.parryAllowedTime.
      /// </summary>
      public override void OnEnter() {
        parent.anim.PlayDirectional(name + parent.facingDirection);
        speedupStopwatchID = ChaosStopwatch.Begin(parent.runSpeedupStat.CurrentValue);
        moveSpeedApplied = false;
        dashSkill = parent.GetDashSkill();
        parent.parryAllowed = true;
        parryStopwatch.IsRunning = true;
      }

      public override void Update() {
        // parryAllowed only ever falls from true to false within a run. It stays false after the
        // window ends, until the next entry reopens it.
        if (parent.parryAllowed) {
          parent.parryAllowed = parryStopwatch.IsRunning;
        }
        if (parent.HandleSkills()) {
          return;
        }
        inputDir = GetInputDirection(parent.inputDevice);
        // Releasing the direction after the speed-up carries the current move vector into the
        // slide through dashVector. Releasing it before the speed-up returns straight to the
        // default state.
        if (inputDir == FacingDirection.Neutral) {
          if (moveSpeedApplied) {
            parent.movement.dashVector = parent.movement.moveVector;
            fsm.ChangeState("PlayerSlide");
          }
          else {
            fsm.ChangeState(fsm.defaultStateName);
          }
          return;
        }
        if (parent.facingDirection != inputDir) {
          parent.facingDirection = inputDir;
          parent.anim.PlayDirectional(name + parent.facingDirection);
        }
        parent.movement.MoveOnInput(parent.inputDevice);

        // The speed-up needs an equipped dash skill. It fires once per run, adding the move speed
        // modifier, the air burst and the sound together.
        if (dashSkill != null && !moveSpeedApplied && ChaosStopwatch.Check(speedupStopwatchID)) {
          moveSpeedApplied = true;
          parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
          DashAirBurstPool.Burst(parent.attackOriginTrans.position, parent.GetInputVector(false, false, false), offset: true);
          SoundManager.PlayAudioWithDistance("RunSpeed", parent.transform.position, maxDistFromListener:24f);
        }
        HandleAnimSpeed();
      }

      public override void OnExit() {
        parent.movement.EndMovement();
        parent.movement.moveSpeedStat.RemoveMod(moveSpeedMod);
        parent.animSpeedHandler.Modify(animSpeedMod, false);
        parent.parryAllowed = false;
      }

      /// <summary>
      /// Runs at most once every 0.25 seconds. It sets animation speed to the ratio of current to
      /// base move speed; for example, current 7 over base 5 plays the animation at 1.4.
      /// </summary>
      private void HandleAnimSpeed() {
        if (animStopwatch.IsRunning) {
          return;
        }
        animStopwatch.IsRunning = true;
        currentMSPercentage = parent.movement.moveSpeedStat.CurrentValue / parent.movement.moveSpeedStat.BaseValue;
        animSpeedMod.modValue = currentMSPercentage;
        parent.animSpeedHandler.Modify(animSpeedMod);
      }
    }

    public class SlideState : State<Player> {
      /// <summary>
      /// RunState switches to the slide by this same name.
      /// </summary>
      public const string staticID = "PlayerSlide";
      private ChaosQuickStopwatch slideStopwatch = new ChaosQuickStopwatch(.25f);
      private NumVarStatMod slideMoveSpeedMod;
      private BoolVarStatMod airborneMod;
      public float slideSpeed = 5f;
      private bool finishedSliding;
      private bool ignoreSlide;
      private int currentIgnoreCount;
      private int maxIgnoreCount = 2;
      private SkillState dashSkill;

      private float dustAngle;

      public SlideState(FSM fsm, Player ent) : base(staticID, fsm, ent) {
        slideMoveSpeedMod = new NumVarStatMod(staticID, 0, 10, VarStatModType.OverrideWithMods);
        airborneMod = new BoolVarStatMod(staticID, true, 10);
      }

      public override void OnEnter() {
        parent.anim.PlayDirectional(parent.SlideAnimStr);
        parent.movement.moveVector = parent.movement.dashVector;
        // The slide is ignored only for up to maxIgnoreCount chained dashes in a row. While it is
        // ignored, the player counts as airborne, the fall-prevention collider is off, and the
        // dash can be re-triggered before the slide finishes.
        ignoreSlide = parent.ignoreDashSlide.CurrentValue && currentIgnoreCount < maxIgnoreCount;
        if (ignoreSlide) {
          parent.airborneStat.AddMod(airborneMod);
          parent.TogglePreventFallCollider(false);
        }
        dashSkill = parent.GetDashSkill();
        dustAngle = Globals.GetRotationVector(parent.movement.dashVector).z;
        slideStopwatch.IsRunning = true;
        finishedSliding = false;
      }

      /// <summary>
      /// After the slide ends, any skill except the dash may be chosen. Otherwise the state moves
      /// to Run if there is input, or to the default state if there is none.
      /// </summary>
      public override void Update() {
        if (finishedSliding) {
          if (!parent.HandleSkills(true, parent.GetDashSkill().name)) {
            if (parent.MovementEnabled && parent.inputDevice.GetMoveVector() != Vector2.zero) {
              fsm.ChangeState("Run");
            }
            else {
              fsm.ChangeState(fsm.defaultStateName);
            }
          }
        }
        else if (ignoreSlide && dashSkill != null && parent.TransitionToSkill(dashSkill.skillSlot, true)) {
          return;
        }
      }

      public override void FixedUpdate() {
        if (finishedSliding) {
          return;
        }
        // The finished flag is set before this step's movement, so the step on which the stopwatch
        // stops still moves once. The next FixedUpdate then returns early.
        finishedSliding = !slideStopwatch.IsRunning;
        // Speed ramps from half to full slideSpeed over the 0.25 second stopwatch. With slideSpeed
        // 5, it is 2.5 at the start, 3.75 halfway and 5 at the end.
        slideMoveSpeedMod.modValue = Mathf.Lerp(slideSpeed * .5f, slideSpeed, slideStopwatch.TimePercentage);
        parent.movement.moveSpeedStat.AddMod(slideMoveSpeedMod);
        parent.movement.MoveToMoveVector(0);
        parent.dustEmitter.EmitDirBurst(1, -dustAngle, 10f, startSize: odPauseValue);
      }

      public override void OnExit() {
        // Counts consecutive exits into a dash skill. Example: two dash chains raise the count to
        // 2, so the third slide is not ignored. Any exit to a state other than a dash resets the
        // count to 0.
        if (fsm.nextState is SkillState && (fsm.nextState as SkillState).isDash) {
          currentIgnoreCount++;
        }
        else {
          currentIgnoreCount = 0;
        }
        parent.airborneStat.RemoveMod(airborneMod);
        parent.TogglePreventFallCollider(true);
        parent.movement.moveSpeedStat.RemoveMod(slideMoveSpeedMod);
        parent.movement.EndMovement();
      }
    }

    public class PlayerHurtState : HurtState {
      private float minDuration;
      private Vector2 lastAtkVec;
      private Vector2 currentVec;
      private float maxAngleDiff = 25f;
      private bool allowRecovery;
      private bool inputCleared;
      private bool recoveryQueued;
      /// <summary>
      /// Keeps the entity as a Player, so player-only members such as the input and recovery
      /// handlers can be reached.
      /// </summary>
      public Player parent;

      public PlayerHurtState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity) {
        parent = parentEntity;
        useStunRecoveryFX = true;
      }

      public override void OnEnter() {
        base.OnEnter();
        inputCleared = false;
        recoveryQueued = false;
        // Recovery needs both the stat and a recorded last attack. Example: a
        // hitStunDurationModifier of 1 gives minDuration 0.25 and leaves the modifier at 2.
        // base.OnEnter has already run before the doubling.
        allowRecovery = parent.allowHurtRecover.CurrentValue && parent.health.lastAttack != null;
        if (allowRecovery) {
          lastAtkVec = -parent.health.lastAttack.knockbackVector;
          minDuration = parent.hitStunDurationModifier * .25f;
          parent.hitStunDurationModifier *= 2;
        }
      }

      public override void FixedUpdate() {
        if (firstFrame) {
          return;
        }
        base.FixedUpdate();
        if (allowRecovery) {
          currentVec = parent.GetInputVector(false, true, false);
          if (inputCleared) {
            if (!recoveryQueued) {
              recoveryQueued = Vector2.Angle(lastAtkVec, currentVec) < maxAngleDiff;
            }
            if (recoveryQueued && parent.anim.AnimPlayed(minDuration)) {
              parent.hurtRecoverEventHandlers();
              ExitTransition();
            }
          }
          else {
            // Recovery works in two steps. First the input has to clear, either by going neutral
            // or by pointing at least 120 degrees from lastAtkVec. Then pointing within 25 degrees
            // of lastAtkVec queues recovery, which fires once the animation passes minDuration.
            // Example: with knockback (-1,0), the player holds left or releases, then pushes
            // right.
            inputCleared = currentVec == Vector2.zero || Vector2.Angle(lastAtkVec, currentVec) >= 120;
          }
        }
      }
    }

    public class DeadState : State<Player> {
      private GameObject ghostPrefab;
      private GameObject currentGhost;
      private ResurrectItem currentResItem;
      private bool resAvailable;
      private bool resQueued;
      private ChaosQuickStopwatch resurrectStopwatch = new ChaosQuickStopwatch(1.5f);
      private bool deathSummaryQueued;
      private bool deathSummaryActivated;
      private int deathSummaryStopwatchID;
      private float deathSummaryDelay = 1f;
      private bool kneesHitFloor;
      private bool bodyHitFloor;

      public DeadState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity) {
        ghostPrefab = ChaosBundle.Get("Assets/Prefabs/Player/Ghost.prefab");
        currentGhost = null;
      }

      public override void OnEnter() {
        // Dying over a pit hands off to the Fall state before any of the death setup below runs.
        if (parent.fall.CheckOnPit()) {
          fsm.ChangeState("Fall");
          return;
        }
        parent.facingDirection = FacingDirection.Right;
        parent.isFacingRight = true;
        parent.anim.PlayDirectional("DeadDown", startTime: 0);
        GameController.players.Remove(parent.gameObject);
        GameController.allies.Remove(parent.gameObject);
        parent.hud.ToggleBars(false);
        deathSummaryQueued = false;
        deathSummaryActivated = false;
        kneesHitFloor = false;
        bodyHitFloor = false;
        parent.hurtBoxCollider.enabled = false;
        parent.floorCollider.enabled = false;

        // The resurrection, time-scale, ghost and death-summary handling applies only outside PvP.
        // The death statistic is recorded and saved only when no resurrect item is available.
        if (!Application.loadedLevelName.Contains("PvP") && !GameController.pvpOn) {
          TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
          currentResItem = parent.inventory.GetResurrectItem();
          resAvailable = currentResItem != null;
          if (resAvailable) {
            resQueued = false;
            resurrectStopwatch.IsRunning = true;
          }
          else {
            // Once every player is dead, the game queues the death summary after
            // deathSummaryDelay. Otherwise it may spawn a single ghost, which is bound to this
            // player's input.
            if (GameController.AllPlayersDead()) {
              SoundManager.BGMPaused = true;
              deathSummaryQueued = true;
              deathSummaryStopwatchID = ChaosStopwatch.Begin(deathSummaryDelay);
            }
            else if (parent.spawnGhostOnDeath && currentGhost == null) {
              Ghost newGhost = Instantiate(ghostPrefab, parent.transform.position, Quaternion.identity).GetComponent<Ghost>();
              currentGhost = newGhost.gameObject;
              newGhost.parentPlayer = parent;
              newGhost.inputDevice = parent.inputDevice;
            }
            GameDataManager.gameData.UpdateIntStat(GameData.Stat.Death, 1);
            GameDataManager.Save(true, false);
          }
        }
      }

      public override void Update() {
        // Each dust burst fires once per death, keyed to points in the DeadDown animation.
        if (!kneesHitFloor && parent.anim.AnimPlayed(.33f)) {
          kneesHitFloor = true;
          PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, .25f, 3f, -1, parent.transform.position);
        }
        if (!bodyHitFloor && parent.anim.AnimPlayed(.94f)) {
          bodyHitFloor = true;
          PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, .25f, 3f, -1, parent.transform.position);
        }
        // While a resurrect item exists, the death summary never runs, even if it is queued.
        if (resAvailable) {
          HandleResurrect();
          return;
        }
        if (deathSummaryQueued && !deathSummaryActivated && ChaosStopwatch.Check(deathSummaryStopwatchID)) {
          deathSummaryActivated = true;
          MomentsManager.ScreenShotPlayer(parent, MomentType.Death);
          GameUI.deathSummary.Activate();
          parent.inventory.ClearInventory();
        }
      }

      /// <summary>
      /// Re-enables the colliders disabled in OnEnter. It does not put the player back into the
      /// players or allies lists.
      /// </summary>
      public override void OnExit() {
        if (parent.deathMenu != null) {
          parent.deathMenu.SetActive(false);
        }
        parent.hurtBoxCollider.enabled = true;
        parent.floorCollider.enabled = true;
      }

      /// <summary>
      /// The method waits for the 1.5 second stopwatch, then shows the Confirm prompt until it is
      /// pressed. After confirmation it plays GetUp and calls ResurrectPlayer on each Update once
      /// that animation reports completion.
      /// </summary>
      private void HandleResurrect() {
        if (resurrectStopwatch.IsRunning) {
          return;
        }
        if (resQueued) {
          if (parent.anim.AnimPlayed(1)) {
            currentResItem.ResurrectPlayer();
          }
        }
        else {
          parent.overheadPrompt.DisplayPrompt("Confirm", true);
          if (parent.inputDevice.GetButtonDown("Confirm")) {
            resQueued = true;
            parent.overheadPrompt.HidePrompt();
            parent.anim.Play("GetUp");
            SoundManager.PlayAudio("Resurrect");
          }
        }
      }
    }
  }
