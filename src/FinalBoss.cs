/*
 * Runs a two-form boss through a finite state machine whose states are nested classes that reach
 * the boss through their parent field. The boss starts in the chaos form, where
 * TransitionToNextState alternates a shield state with a randomly picked chaos attack. Entering
 * the intro state straight from the dead state turns chaosMode off, raises maximum health and
 * refills it. In the normal form, a shuffled list of five elemental attacks is walked in order. A
 * dash into range and an element-colored burst come before each attack, and the last slot is
 * swapped for the matching boss skill. Each pass ends alternately in a chaos finisher or a
 * vulnerable, evasive dash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Chaos;
using Chaos.VectorExtensions;
using Chaos.AnimatorExtensions;

using Chaos.ListExtensions;

/// <summary>
/// Controller class for FinalBoss.
/// </summary>
public class FinalBoss : Boss
{
    /// <summary>
    /// The hurtboxes and contact colliders to toggle based on the current mode.
    /// </summary>
    private Collider2D normalHurtBoxCollider;
    private Collider2D shieldHurtBoxCollider;
    private Collider2D normalFloorContactCollider;
    private Collider2D shieldFloorContactCollider;

    /// <summary>
    /// If true, execute chaotic attack patterns.
    /// </summary>
    [HideInInspector]
    public bool chaosMode;
    /// <summary>
    /// The dash state used to approach or evade the target.
    /// </summary>
    private Boss.BossSkillState bossDashState;
    /// <summary>
    /// If true, this boss should evade the player.
    /// </summary>
    [HideInInspector]
    public bool evadeMode;
    /// <summary>
    /// The stopwatch to act with evadeMode.
    /// </summary>
    [HideInInspector]
    public ChaosQuickStopwatch evadeStopwatch = new ChaosQuickStopwatch(2);

    /// <summary>
    /// A collection of attack states in the non-chaos mode.
    /// </summary>
    List<BossSkillState> standardPatternList;
    /// <summary>
    /// A collection of attack states in the chaos mode.
    /// </summary>
    List<BossUltimateState> chaosPatternList;
    /// <summary>
    /// The self-buffing Fire state.
    /// </summary>
    private Boss.BossSkillState fireAtkState;
    /// <summary>
    /// The self-buffing Air state.
    /// </summary>
    private Boss.BossSkillState airAtkState;
    /// <summary>
    /// The self-buffing Earth state.
    /// </summary>
    private Boss.BossSkillState earthAtkState;
    /// <summary>
    /// The self-buffing Lightning state.
    /// </summary>
    private Boss.BossSkillState lightningAtkState;
    /// <summary>
    /// The self-buffing Water state.
    /// </summary>
    private Boss.BossSkillState waterAtkState;
    /// <summary>
    /// The Fire Boss skill.
    /// </summary>
    private Boss.BossSkillState fireBossState;
    /// <summary>
    /// The Air Boss skill.
    /// </summary>
    private Boss.BossSkillState airBossState;
    /// <summary>
    /// The Earth Boss skill.
    /// </summary>
    private Boss.BossSkillState earthBossState;
    /// <summary>
    /// The Lightning Boss skill.
    /// </summary>
    private Boss.BossSkillState lightningBossState;
    /// <summary>
    /// The Water Boss skill.
    /// </summary>
    private Boss.BossSkillState waterBossState;
    /// <summary>
    /// The shield mode in the normal form.
    /// </summary>
    private BossSkillState idleShieldState;
    /// <summary>
    /// The shield mode in the Chaos form.
    /// </summary>
    private BossSkillState chaosShieldState;
    /// <summary>
    /// The Chaos mode's X cast state.
    /// </summary>
    private Boss.BossUltimateState chaosWaveState;
    /// <summary>
    /// The Chaos mode's E Cast state.
    /// </summary>
    private Boss.BossUltimateState chaosBeamState;
    /// <summary>
    /// The Chaos mode's W cast state.
    /// </summary>
    private Boss.BossUltimateState chaosGrabState;
    /// <summary>
    /// The Chaos mode's R cast state.
    /// </summary>
    private Boss.BossUltimateState chaosSummonState;
    /// <summary>
    /// The Chaos mode's Q cast state.
    /// </summary>
    private Boss.BossUltimateState chaosBallState;

    /// <summary>
    /// The current index in the chaos pattern list.
    /// </summary>
    int chaosIndex;
    /// <summary>
    /// The total number of available attack indexes.
    /// </summary>
    int chaosCount;
    /// <summary>
    /// If true, the Chaos finishing attack was already used in the current cycle.
    /// </summary>
    bool chaosFinisherUsed;

    /// <summary>
    /// Total duration of each chaos attack.
    /// </summary>
    public float chaosAtkDuration = 0.75f;
    /// <summary>
    /// Time between each attack in the duration.
    /// </summary>
    public float chaosAtkInterval = 0.125f;
    /// <summary>
    /// The number of hits executed before ending the attack.
    /// </summary>
    public int chaosAtkHitCount = 5;

    /// <summary>
    /// The target range of the next attack.
    /// </summary>
    [HideInInspector]
    public float nextSkillRange = 10f;
    /// <summary>
    /// The range of each skill.
    /// </summary>
    private Dictionary<string, float> skillRangeDict;
    /// <summary>
    /// The element type the boss shifts into per skill.
    /// </summary>
    private Dictionary<string, ElementType> skillEleDict;
    /// <summary>
    /// The element boss skill per element self-buff skill.
    /// </summary>
    private Dictionary<string, string> bossSkillDict;
    /// <summary>
    /// Scratch values for the normal-form pattern: the slot and state name that
    /// TransitionToNextState picks for the upcoming attack.
    /// </summary>
    int nextAttackIndex;
    string nextAttackName;
    /// <summary>
    /// Child particle system found in InitComponents. EmitElementParticles recolors it for each
    /// attack.
    /// </summary>
    ParticleSystem elementEmitter;
    /// <summary>
    /// The color corresponding to each element.
    /// </summary>
    private Dictionary<ElementType, Color> eleColorDict = new Dictionary<ElementType, Color>()
    {
        { ElementType.Fire, new Color(1f, 0.4f, 0f) },
        { ElementType.Air, Color.white },
        { ElementType.Earth, new Color(0f, 0.8f, 0f) },
        { ElementType.Water, new Color(0f, 1f, 1f) },
        { ElementType.Lightning, Color.yellow }
    };
    /// <summary>
    /// The barricade in the Chaos mode.
    /// </summary>
    protected ChaosBarrier chaosBarrier;

    /// <summary>
    /// The reusable waitForSeconds for emitting elements.
    /// </summary>
    UnityEngine.WaitForSeconds waitForEmitDelay = new WaitForSeconds(0.5f);

    /// <summary>
    /// Cast windup time for the spells based on the health.
    /// </summary>
    public float SpellStartTime => chaosMode ? Mathf.Lerp(0.375f, 0.5f, health.HealthPercentage) : Mathf.Lerp(0.35f, 0.5f, health.HealthPercentage);
    /// <summary>
    /// Cast end time for the spells based on the health.
    /// </summary>
    public float SpellExitTime => chaosMode ? Mathf.Lerp(0.5f, 0.75f, health.HealthPercentage) : Mathf.Lerp(0.325f, 0.5f, health.HealthPercentage);

    /// <summary>
    /// Makes the chaos form the starting form and turns evasion off before base.Awake runs. The
    /// health modifier flag is also cleared here, ahead of the base setup.
    /// </summary>
    public override void Awake()
    {
        element = ElementType.Chaos;

        bossDisplayName = TextManager.GetUIText("enemyName-bossChaos");
        // Four facing directions, which match the directional animation names built from
        // facingDirection throughout the states.
        animFacingDirections = 4;

        applyHealthModifier = false;

        chaosMode = true;
        evadeMode = false;

        base.Awake();
    }
    /// <summary>
    /// Finds the ElementEmitter child and fetches two hurtbox and two floor-contact colliders by
    /// type. The box hurtbox and circle floor contact belong to the normal body. The circle hurtbox
    /// and box floor contact are the shield set that ToggleShieldHurtBox swaps in.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();

        elementEmitter = transform.Find("ElementEmitter").GetComponent<ParticleSystem>();
        // Stopped right away so it only plays when EmitElementParticles starts it.
        elementEmitter.Stop();

        normalHurtBoxCollider = hurtBoxTransform.GetComponent<BoxCollider2D>();
        shieldHurtBoxCollider = hurtBoxTransform.GetComponent<CircleCollider2D>();
        normalFloorContactCollider = floorContact.GetComponent<CircleCollider2D>();
        shieldFloorContactCollider = floorContact.GetComponent<BoxCollider2D>();
    }
    public override void InitAudio()
    {
        // Builds the IDs FinalBossHurt0 to FinalBossHurt3 and narrows the hurt pitch range to
        // 1.1–1.2.
        hurtAudioIDs = new string[4];
        for(int i = 0; i < 4; i++)
        {
            hurtAudioIDs[i] = "FinalBossHurt" + i;
        }

        minPitch = 1.1f;
        maxPitch = 1.2f;
    }
    /// <summary>
    /// Registers every state, then builds three lookups keyed by state name. skillRangeDict gives
    /// the distance the dash must close before a skill. skillEleDict gives the element whose color
    /// is emitted when a skill starts. bossSkillDict maps each elemental attack to the boss skill
    /// that replaces it in the last slot of a pass. The lookups come after the AddState calls
    /// because they read the name of each newly created state.
    /// </summary>
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new FinalBossIdleState("Idle", fsm, this));
        fsm.AddState(new FinalBossDeadState("Dead", fsm, this));
        // bossReadyState and bossHurtState are inherited fields, assigned here, so any code that
        // uses them gets these subclasses.
        fsm.AddState(bossReadyState = new FinalBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new FinalBossHurtState("Hurt", fsm, this));
        fsm.AddState(bossDashState = new FinalBossDashState("Dash", fsm, this));

        fsm.AddState(fireBossState = new FinalBossFireBossState("FireBossDragonLine", fsm, this));
        fsm.AddState(airBossState = new FinalBossAirBossState("AirBossGaleBlast", fsm, this));
        fsm.AddState(earthBossState = new FinalBossEarthBossState("EarthBossRockThrow", fsm, this));
        fsm.AddState(lightningBossState = new FinalBossLightningBossState("LightningBossShockNet", fsm, this));
        fsm.AddState(waterBossState = new FinalBossWaterBossState("IceBossAquaBeam", fsm, this));

        fsm.AddState(fireAtkState = new FinalBossFireAttackState("FinalBossFireAttack", fsm, this));
        fsm.AddState(airAtkState = new FinalBossAirAttackState("FinalBossAirAttack", fsm, this));
        fsm.AddState(earthAtkState = new FinalBossEarthAttackState("FinalBossEarthAttack", fsm, this));
        fsm.AddState(lightningAtkState = new FinalBossLightningAttackState("FinalBossLightningAttack", fsm, this));
        fsm.AddState(waterAtkState = new FinalBossWaterAttackState("FinalBossWaterAttack", fsm, this));

        fsm.AddState(idleShieldState = new FinalBossIdleShieldState("FinalBossIdleShield", fsm, this));
        fsm.AddState(chaosShieldState = new FinalBossChaosShieldState("FinalBossChaosShield", fsm, this));
        fsm.AddState(chaosWaveState = new FinalBossChaosWaveState("FinalBossChaosWave", fsm, this));
        fsm.AddState(chaosBeamState = new FinalBossChaosBeamState("FinalBossChaosBeam", fsm, this));
        fsm.AddState(chaosGrabState = new FinalBossChaosGrabState("FinalBossChaosGrab", fsm, this));
        fsm.AddState(chaosSummonState = new FinalBossChaosSummonState("FinalBossChaosSummon", fsm, this));
        fsm.AddState(chaosBallState = new FinalBossChaosBallState("FinalBossChaosBall", fsm, this));

        // The fire boss skill's 50 means the dash is skipped unless the target is more than 50
        // units away. The 4-unit melee attacks make the boss close in first.
        skillRangeDict = new Dictionary<string, float>()
        {
            { fireBossState.name, 50f },
            { airBossState.name, 5f },
            { earthBossState.name, 12f },
            { lightningBossState.name, 12f },
            { waterBossState.name, 8f },
            { fireAtkState.name, 4f },
            { airAtkState.name, 4f },
            { earthAtkState.name, 6f },
            { lightningAtkState.name, 4f },
            { waterAtkState.name, 8f }
        };
        skillEleDict = new Dictionary<string, ElementType>()
        {
            { fireBossState.name, ElementType.Fire },
            { airBossState.name, ElementType.Air },
            { earthBossState.name, ElementType.Earth },
            { lightningBossState.name, ElementType.Lightning },
            { waterBossState.name, ElementType.Water },
            { fireAtkState.name, ElementType.Fire },
            { airAtkState.name, ElementType.Air },
            { earthAtkState.name, ElementType.Earth },
            { lightningAtkState.name, ElementType.Lightning },
            { waterAtkState.name, ElementType.Water }
        };
        bossSkillDict = new Dictionary<string, string>()
        {
            { fireAtkState.name, fireBossState.name },
            { airAtkState.name, airBossState.name },
            { earthAtkState.name, earthBossState.name },
            { lightningAtkState.name, lightningBossState.name },
            { waterAtkState.name, waterBossState.name }
        };

        // Intro and Outro are added last. With transitionToIntro the fight opens in Intro, and
        // because the previous state is not Dead, Intro only plays the hoodless arms-crossed idle.
        fsm.AddState(new FinalBossIntroState("Intro", fsm, this));
        fsm.AddState(new FinalBossOutroState("Outro", fsm, this));
        if (transitionToIntro)
        {
            fsm.ChangeState("Intro", false);
        }
        else
        {
            fsm.ChangeState(fsm.defaultStateName, false);
        }
    }
    /// <summary>
    /// stageCenter is taken from myOrigin after base.Start. InitAttackPatterns runs only here, so
    /// the pattern lists stay null until Start has run.
    /// </summary>
    public override void Start()
    {
        base.Start();
        stageCenter = myOrigin;

        InitAttackPatterns();
    }
    /// <summary>
    /// During the chaos states, the dragon line and the rock throw, targeting is left to the base
    /// class. In every other state the closest target is searched within rangeOverride when it is
    /// positive, otherwise within CurrentAlertRadius. The line-of-sight layer mask is passed only
    /// when reqLOS is set. The result, possibly null, is cached in closestTargetInfo and returned.
    /// </summary>
    public override TargetInfo UpdateTargetInfo(float rangeOverride = -1, bool reqLOS = false)
    {
        // Contains matches every state name holding FinalBossChaos: the five chaos attacks and
        // FinalBossChaosShield.
        if (fsm.currentStateName.Contains("FinalBossChaos") || fsm.currentStateName == "FireBossDragonLine" || fsm.currentStateName == "EarthBossRockThrow")
        {
            return base.UpdateTargetInfo(rangeOverride, reqLOS);
        }

        closestTargetInfo = GetClosestTarget(
            targetGroup, transform.position,
            rangeOverride > 0f ? rangeOverride : CurrentAlertRadius,
            onlyTargetPlayers, null, gameObject, reqLOS,
            reqLOS ? lineOfSightLayerMask : 0);

        return closestTargetInfo;
    }
    /// <summary>
    /// Picks the next state. In the chaos form, either shield state leads to a chaos attack, and
    /// any other state leads to the idle shield. In the normal form, a call made outside the dash
    /// state only switches to the dash; a call made while in the dash state advances attackIndex
    /// and starts the attack. When the pattern is used up or no target is found, the finisher
    /// branch runs instead.
    /// </summary>
    public override void TransitionToNextState()
    {
        if (chaosMode)
        {
            if (fsm.currentStateName == chaosShieldState.name || fsm.currentStateName == idleShieldState.name)
            {
                // Random.Range with int arguments excludes its upper bound, so the step is 1 to
                // chaosCount−1 and the new index always differs from the last. With five patterns,
                // index 3 plus a step of 4 gives 7 % 5 = 2.
                chaosIndex = (chaosIndex + UnityEngine.Random.Range(1, chaosCount)) % chaosCount;
                fsm.ChangeState(chaosPatternList[chaosIndex].name, true);
            }
            else
            {
                // A finished chaos attack leads back to the idle shield, whose ExitTransition only
                // moves on once a target is found.
                fsm.ChangeState(idleShieldState.name, false);
            }
        }
        else
        {
            // attackIndex and attackIndexCurrentMax are inherited; the next slot is one past the
            // current attack.
            nextAttackIndex = attackIndex + 1;
            // UpdateTargetInfo also refreshes closestTargetInfo, which the dash and attack states
            // read afterwards.
            if (UpdateTargetInfo() == null || nextAttackIndex < 0 || nextAttackIndex >= attackIndexCurrentMax)
            {
                // At the end of the pattern, alternate between a chaos finisher and a reset dash.
                if(chaosFinisherUsed)
                {
                    // This branch runs on every second end of pattern. It reshuffles for the next
                    // pass and opens the boss to hurt, which also starts evasion through
                    // AllowHurtState. nextSkillRange −1 makes UseDash true for any target at all,
                    // so the boss always dashes away.
                    chaosFinisherUsed = false;
                    standardPatternList.Shuffle();
                    AllowHurtState(true);
                    nextSkillRange = -1;
                    fsm.ChangeState(bossDashState.name, true);
                }
                else
                {
                    // This branch runs on the other end of pattern. It picks a chaos attack with
                    // the same never-repeat step as the chaos form and flags it as an ultimate
                    // before entering it.
                    chaosFinisherUsed = true;
                    chaosIndex = (chaosIndex + UnityEngine.Random.Range(1, chaosCount)) % chaosCount;
                    bossUltimateState = chaosPatternList[chaosIndex];
                    bossUltimateState.queueUltimate = true;
                    fsm.ChangeState(bossUltimateState.name, true);
                }
            }
            else
            {
                // Armor stays up during the pattern. Through AllowHurtState this also ends
                // evasion.
                AllowHurtState(false);
                nextAttackName = standardPatternList[nextAttackIndex].name;

                // If we are at the last standard attack, replace it with the corresponding boss skill.
                if (nextAttackIndex == attackIndexCurrentMax - 1)
                {
                    // Example: if attackIndexCurrentMax is 5, slot 4 is the last, and a
                    // FinalBossWaterAttack there becomes IceBossAquaBeam. All five standard states
                    // have an entry, so this lookup finds each of them.
                    nextAttackName = bossSkillDict[nextAttackName];
                }

                // The range decides whether the dash moves at all, since UseDash is true only
                // while the target is farther away than this value. Names missing from the table
                // fall back to 8 units.
                nextSkillRange = skillRangeDict.ContainsKey(nextAttackName) ? skillRangeDict[nextAttackName] : 8f;

                if(fsm.currentStateName != bossDashState.name)
                {
                    fsm.ChangeState(bossDashState.name, true);
                }
                else
                {
                    // attackIndex only advances when the attack really starts, so repeated dashes
                    // do not skip a slot.
                    ++attackIndex;
                    fsm.ChangeState(nextAttackName, true);
                    // skillEleDict holds every standard and boss skill name, so
                    // EmitElementParticles always gets one of the five colored elements.
                    EmitElement(skillEleDict[nextAttackName]);
                }
            }
        }
    }
    /// <summary>
    /// Besides the base behavior, vulnerability drives evasion: evadeMode follows status, and
    /// evadeStopwatch runs only while vulnerable. The dash state goes back to ready once evadeMode
    /// is set and that stopwatch is no longer running.
    /// </summary>
    public override void AllowHurtState(bool status)
    {
        base.AllowHurtState(status);
        // Evade while vulnerable.
        evadeMode = status;
        evadeStopwatch.IsRunning = status;

        // Show the armor dissipating in the normal form.
        if (status && !chaosMode && !fsm.currentStateName.Contains("Dead"))
        {
            // Fifteen particles at the boss position and a cleared outline show the armor
            // dropping. The ready state sets the outline again in the normal form.
            PoolManager.GetPoolItem<ParticleEffect>("ArmorDissipateEffect").Emit(15, transform.position);
            SetOutlineColor(Color.clear, Color.clear);
        }
    }
    /// <summary>
    /// Enable or disable the shield mode hitboxes.
    /// </summary>
    /// <param name="enable">If true, use the shield colliders.</param>
    public void ToggleShieldHurtBox(bool enable = true)
    {
        // Exactly one collider of each pair is enabled at a time. hurtBoxCollider is repointed so
        // that code using it reaches the active one. The shield set is switched on in
        // FinalBossChaosShieldState.ExecuteSkill and back off in the dead state.
        if(enable)
        {
            normalHurtBoxCollider.enabled = false;
            shieldHurtBoxCollider.enabled = true;
            hurtBoxCollider = shieldHurtBoxCollider;

            normalFloorContactCollider.enabled = false;
            shieldFloorContactCollider.enabled = true;
        }
        else
        {
            normalHurtBoxCollider.enabled = true;
            shieldHurtBoxCollider.enabled = false;
            hurtBoxCollider = normalHurtBoxCollider;

            normalFloorContactCollider.enabled = true;
            shieldFloorContactCollider.enabled = false;
        }
    }

    /// <summary>
    /// Initialize the attack pattern per form.
    /// </summary>
    private void InitAttackPatterns()
    {
        // Both lists hold the state objects created in InitFSM. The standard list is shuffled here
        // and again after every second pass. The chaos list keeps its order and is only indexed
        // through chaosIndex.
        standardPatternList = new List<BossSkillState>()
        {
            fireAtkState, airAtkState, earthAtkState, lightningAtkState, waterAtkState
        };
        standardPatternList.Shuffle();

        chaosPatternList = new List<BossUltimateState>()
        { 
            chaosGrabState, chaosBallState, chaosWaveState,chaosBeamState, chaosSummonState
        };
        chaosCount = chaosPatternList.Count;
        // Range(0, chaosCount) yields 0 to chaosCount−1, so the first chaos attack can be any of
        // the five.
        chaosIndex = UnityEngine.Random.Range(0, chaosCount);
    }
    /// <summary>
    /// Wrapper function for the element emitter coroutine.
    /// </summary>
    /// <param name="givenElement">The element type to check.</param>
    private void EmitElement(ElementType givenElement)
    {
        StartCoroutine(EmitElementParticles(givenElement));
    }
    /// <summary>
    /// Colors the emitter for the element, fires a 50-particle burst and keeps it playing for the
    /// half second of the cached waitForEmitDelay, then stops it. With overlapping calls, each one
    /// stops the emitter after its own delay.
    /// </summary>
    private IEnumerator EmitElementParticles(ElementType givenElement)
    {
        // Only the five elements in eleColorDict can be looked up here; the keys passed come from
        // skillEleDict.
        elementEmitter.startColor = eleColorDict[givenElement];
        elementEmitter.Emit(50);
        elementEmitter.Play();

        yield return waitForEmitDelay;

        elementEmitter.Stop();
        yield break;
    }

    /// <summary>
    /// Intro state for shifting between forms.
    /// </summary>
    public class FinalBossIntroState : BossIntroState
    {
        Health parentHealth;
        NumVarStatMod chaosHealthIncrease;
        /// <summary>
        /// Spans the health refill after the form change: Update lerps current health from 0 to
        /// full over its 1.5 seconds.
        /// </summary>
        ChaosQuickStopwatch healthStopwatch = new ChaosQuickStopwatch(1.5f);
        bool animFrameSkipped;
        bool standAnimPlayed;
        public FinalBoss parent;
        public FinalBossIntroState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Additive +1250 to the health stat for the normal form. It is built once and added in
            // OnEnter after a death.
            chaosHealthIncrease = new NumVarStatMod("FinalBossChaos", 1250f, 10, VarStatModType.Additive);
            parentHealth = parent.health;
        }
        public override void OnEnter()
        {
            animFrameSkipped = false;
            standAnimPlayed = false;

            // Reaching Intro straight from Dead is the form change. Chaos mode ends, health is
            // raised, and the boss teleports to stageCenter with a portal at both ends before
            // standing up.
            if (fsm.previousStateName == "Dead")
            {
                parent.chaosMode = false;

                parentHealth.healthStat.AddMod(chaosHealthIncrease);

                // One pooled SpawnPortal is used for both effects, at the old position and at
                // stageCenter.
                SpawnPortal sp = PoolManager.GetPoolItem<SpawnPortal>();
                sp.Spawn(parent.transform.position, SpawnPortal.enemyColor);
                sp.Spawn((Vector3)parent.stageCenter, SpawnPortal.enemyColor);
                parent.transform.position = (Vector3)parent.stageCenter;
                // Starting the stopwatch begins the health refill that Update performs.
                healthStopwatch.IsRunning = true;
                parent.anim.Play("StandUpHoodless", -1, 0f);
            }
            else
            {
                parent.anim.Play("IdleArmsCrossedHoodless", -1, 0f);
            }
        }
        /// <summary>
        /// Acts only in the normal form. Health is rebuilt each frame from the stopwatch: at 0.75 s
        /// of 1.5 s with a 3000 maximum, it is set to 1500. The stand-up clip is first checked on
        /// the second frame, after the Play call from OnEnter has taken effect. Once
        /// AnimPlayed(1.25f) is true, Hood starts, and this happens only once.
        /// </summary>
        public override void Update()
        {
            if (!parent.chaosMode)
            {
                parentHealth.healthStat.CurrentValue = Mathf.Lerp(0, parentHealth.healthStat.ModifiedValue, healthStopwatch.TimePercentage);
                if (!standAnimPlayed)
                {
                    if (!animFrameSkipped)
                    {
                        animFrameSkipped = true;
                    }
                    else if (parent.anim.AnimPlayed(1.25f))
                    {
                        standAnimPlayed = true;
                        parent.anim.Play("Hood", -1, 0f);
                    }
                }
            }
        }
        public override void OnExit()
        {
            // Always start with max health when entering either form.
            parent.health.healthStat.CurrentValue = parent.health.healthStat.ModifiedValue;

            // Reset the Ultimates under the Chaos state to prevent prolonged effects set every Fight.
            if (parent.bossUltimateState != null)
            {
                parent.bossUltimateState.UltIsReady = false;
            }
        }
    }
    /// <summary>
    /// Outro state for disposing the boss after being defeated.
    /// </summary>
    public class FinalBossOutroState : State<FinalBoss>
    {
        public FinalBoss parent;
        public FinalBossOutroState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        /// <summary>
        /// Plays the slide-down animation, a Depart portal at a random rotation and a teleport
        /// sound, then destroys the boss GameObject in the same call.
        /// </summary>
        public override void OnEnter()
        {
            parent.anim.Play("SlideDown", -1, 0f);
            PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(parent.hurtBoxTransform.position, "Depart", rotation: Vector3.forward * UnityEngine.Random.Range(0f, 360f));
            SoundManager.PlayAudioWithDistance("Teleport", parent.transform.position, null, 24f, 0.075f, 1f);
            if (parent.gameObject != null)
            {
                Destroy(parent.gameObject);
            }
        }
    }
    /// <summary>
    /// Default state of the final boss.
    /// </summary>
    public class FinalBossIdleState : BossIdleState
    {
        public FinalBoss parent;
        public FinalBossIdleState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            // If parent is in the chaos form, idle to finish the exit animation, and transition into the shield state.
            if(parent.chaosMode)
            {
                parent.anim.Play("IdleArmsCrossedHoodless", -1, 0f);
                // In the chaos form the boss is vulnerable from the start, which also sets
                // evadeMode. Chaos-form transitions never route through the dash state, though.
                parent.AllowHurtState(true);
                fsm.ChangeState(parent.chaosShieldState.name, false);
            }

            // If not, ready up until the player approaches.
            else
            {
                parent.anim.Play("IdleArmsCrossed", -1, 0f);
                parent.AllowHurtState(false);
                fsm.ChangeState(parent.bossReadyState.name, false);
            }
        }
    }
    /// <summary>
    /// Overridden boss hurt state for the final boss.
    /// Different normal form hurt durations. Always a short hurt duration in the chaos form.
    /// </summary>
    public class FinalBossHurtState : BossHurtState
    {
        float calcDuration;
        public FinalBoss parent;
        public FinalBossHurtState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Hurt timing: 2 s base, 3 s cap, a 1.5 factor on the per-hit reduction in
        /// HandleDurationIncrease, and the override value handed to the stun effect.
        /// </summary>
        public override void SetHurtVars()
        {
            baseHurtDuration = 2f;
            maxHurtDuration = 3f;
            stunOverrideValue = 1f;
            durationIncreaseMultiplier = 1.5f;
        }

        public override void OnEnter()
        {
            // Picks the hurt animation for the current form. Knockback is allowed only while hurt
            // and is switched off again in OnExit.
            if (parent.chaosMode)
            {
                animName = "HurtHoodless";
            }
            else
            {
                animName = "Hurt";
            }

            parent.AllowKnockback(true);
            base.OnEnter();
        }
        public override void OnExit()
        {
            // Only when leaving for a non-hurt state, so chained hurt states keep the hit counter
            // and the stun effect. Vulnerability is then restored per form: on in the chaos form,
            // armored in the normal form.
            if (!parent.fsm.nextStateName.Contains("Hurt"))
            {
                hitCounter = 0;
                parent.AllowHurtState(parent.chaosMode);
                parent.AllowKnockback(false);

                if (stunEffect != null)
                {
                    // Stop and null the stunEffect check variable if just transitioning to the skill state.
                    stunEffect.Stop();
                    stunEffect = null;
                }
            }
        }
        public override void ExitTransition()
        {
            if (parent.chaosMode)
            {

                // A hurt chaos form teleports back to stageCenter with portals at both ends and
                // re-enters the shield state.
                SpawnPortal sp = PoolManager.GetPoolItem<SpawnPortal>();
                sp.Spawn(parent.transform.position, SpawnPortal.enemyColor);
                sp.Spawn((Vector3)parent.stageCenter, SpawnPortal.enemyColor);
                parent.transform.position = (Vector3)parent.stageCenter;

                // If the form is in hoodless, transition to the shield state after being finished.
                parent.fsm.ChangeState(parent.chaosShieldState.name, true);
                // Velocity is cleared after the teleport so leftover knockback does not carry the
                // boss off the center.
                parent.rigidbody2D.velocity = Vector2.zero;
            }
            else
            {
                // Standard transition if still in the normal form.
                base.ExitTransition();
            }
        }
        /// <summary>
        /// The first hit starts the stun timer at 3 s in the chaos form and 2 s in the normal form.
        /// Later hits count up unless the skill ID contains Status. Each counted hit shortens the
        /// candidate duration by hitToDmgRatio × 1.5 of the attack's hitStunDurationModifier,
        /// capped at 3 s. The timer restarts only if that candidate outlasts the time left, or if
        /// ignorePrevHitStunDuration is set.
        /// </summary>
        public override void HandleDurationIncrease(bool first = false)
        {
            if (first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(parent.chaosMode ? maxHurtDuration : baseHurtDuration);
            }
            else
            {
                if (lastAttackInfo != null && !lastAttackInfo.skillID.Contains("Status"))
                {
                    hitCounter++;
                }
                // Example: with a modifier of 2 and hitCounter × hitToDmgRatio × 1.5 equal to 0.3,
                // calcDuration is min(3, 2 × 0.7) = 1.4 s.
                calcDuration = Mathf.Min(maxHurtDuration, lastAttackInfo.hitStunDurationModifier * (1 - hitCounter * hitToDmgRatio * durationIncreaseMultiplier));
                // If not, only update the stopwatch if the new hit duration is longer than the previous one to prevent stun-locking tactics.
                prevHitStunDuration = hurtStopwatchID.GetRemainingTime();
                if (parent.ignorePrevHitStunDuration || prevHitStunDuration < calcDuration)
                {
                    hurtStopwatchID = ChaosStopwatch.Begin(calcDuration);
                }
            }
        }
        /// <summary>
        /// The first call fetches a pooled stun effect 3.25 units above the boss, tied to the stun
        /// stopwatch. Later calls only rebind it to the current stopwatch ID, since
        /// HandleDurationIncrease may have started a new one.
        /// </summary>
        public override void HandleStunEffect()
        {
            if (stunEffect == null)
            {
                stunEffect = PoolManager.GetPoolItem<StunEffect>();
                stunEffect.fullStunOverride = stunOverrideValue;
                stunEffect.Play(hurtStopwatchID, parent.transform, Vector3.up * 3.25f);
            }
            else
            {
                stunEffect.Readjust(givenStopwatchID: hurtStopwatchID);
            }
        }
    }
    /// <summary>
    /// The state after the final boss dies.
    /// </summary>
    public class FinalBossDeadState : BossDeadState
    {
        public FinalBoss parent;
        public FinalBossDeadState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        /// <summary>
        /// Always restores the normal colliders and makes the boss invulnerable without damage
        /// numbers. A normal-form death unlocks the chaos spells, runs the base death and unlocks
        /// the achievement. A chaos-form death instead plays DeadHoodless with a time-scale freeze
        /// and clears the fight objects before the next form.
        /// </summary>
        public override void OnEnter()
        {
            parent.ToggleShieldHurtBox(false);
            parent.health.invulnerable = true;
            parent.health.showDamageNumbers = false;
            // Defeat in the normal form ends the fight.
            if (!parent.chaosMode)
            {
                GameDataManager.gameData.chaosSpellsAvailable = true;

                base.OnEnter();
                AchievementManager.UnlockAchievement(Achievement.DefeatFinalBoss);
            }
            else
            {
                parent.anim.Play("DeadHoodless", -1, 0f);
                TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                // Destroy the boss objects but create a new one for the actual victory code.
                if (parent.bossObjects != null)
                {
                    // bossObjects is the parent of summoned orbs and detached wind slashes, so
                    // destroying it destroys them with it. CreateBossObjects then provides a fresh
                    // container.
                    Destroy(parent.bossObjects.gameObject);
                }
                parent.CreateBossObjects();
                // Every orb in the summon state's list is also flagged queueDead.
                foreach(LaserOrb item in (parent.chaosSummonState as FinalBossChaosSummonState).orbList)
                {
                    item.queueDead = true;
                }
            }
        }
    }
    /// <summary>
    /// The ready state.
    /// </summary>
    public class FinalBossReadyState : BossReadyState
    {
        public FinalBoss parent;
        /// <summary>
        /// Ambient bursts: up to effectMax (5) per entry, each at a random point within effectRange
        /// (1.5) of attackOriginTrans. Each burst is spaced from the last by a fresh 0.08–0.125 s
        /// stopwatch.
        /// </summary>
        int effectCounter = 0;
        string idleAnimStr = "IdleArmsCrossed";
        string hoodlessAnimStr = "IdleArmsCrossedHoodless";
        int effectStopwatchID = -1;
        int effectMax = 5;
        float effectRange = 1.5f;

        public FinalBossReadyState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            castingAnimName = idleAnimStr;
            idleAnimName = idleAnimStr;
        }
        public override void OnEnter()
        {
            // Idle and cast animations follow the form: hoodless in chaos, hooded in normal.
            if (parent.chaosMode)
            {
                castingAnimName = hoodlessAnimStr;
                idleAnimName = hoodlessAnimStr;
            }
            else
            {
                castingAnimName = idleAnimStr;
                idleAnimName = idleAnimStr;

                // Show the armor outline in the normal form.
                parent.SetOutlineColor(armorCastColor, armorCastColor2);
            }

            // The ready state always arms the boss, which also ends evasion.
            parent.AllowHurtState(false);

            base.OnEnter();
            // Reset after base.OnEnter, so every entry gets a new round of five bursts.
            effectCounter = 0;
        }
        public override void Update()
        {
            base.Update();
            // Each burst starts the timer that gates the next one. After the fifth, none play
            // until the next OnEnter.
            if (effectCounter < effectMax && ChaosStopwatch.Check(effectStopwatchID))
            {
                effectCounter++;
                effectStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(0.08f, 0.125f));
                PlayEffect(parent.attackOriginTrans.position + (Vector3)UnityEngine.Random.insideUnitCircle * effectRange);
            }
        }
        void PlayEffect(Vector2 givenPosition)
        {
            // Integer Random.Range excludes 8, so ChaosBurst gets 5 to 7.
            ChaosBurst.Spawn(givenPosition, UnityEngine.Random.Range(5, 8));
            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, givenPosition);
            SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
        /// <summary>
        /// Leaves only once UpdateTargetInfo finds a target. Otherwise the exit timer restarts with
        /// exitTime and the boss keeps idling.
        /// </summary>
        public override void ExitTransition()
        {
            if (parent.UpdateTargetInfo() != null)
            {
                base.ExitTransition();
            }
            else
            {
                exitStopwatchID = ChaosStopwatch.Begin(exitTime);
            }
        }
        public override int GetAttackPatternIndex()
        {
            return 0;
        }
    }
    /// <summary>
    /// Moves the boss by one dash, then chains another dash, returns to ready after evading, or
    /// hands over through ExitTransition. When chasing, the heading blends the direct target
    /// direction with a random perpendicular. When evading, it points to a random point near
    /// stageCenter. While dashing, floor contact and the prevent-fall collider are off and an
    /// airborne stat modifier is applied.
    /// </summary>
    public class FinalBossDashState : BossSkillState
    {
        Vector2 diffVector;
        float vectorWeight;
        /// <summary>
        /// Starts on the first dash of a chain. Its elapsed fraction is the lowest possible weight
        /// of the direct heading, so later dashes in a chain bend less.
        /// </summary>
        ChaosQuickStopwatch lockStopwatch = new ChaosQuickStopwatch(1.75f);
        bool dashComplete;
        int delayStopwatchID;
        /// <summary>
        /// Pause after each dash: 0.0625 s when chasing, or 0.8 s times 1–1.5 (0.8–1.2 s) when
        /// evading.
        /// </summary>
        float chaseDelay = 0.0625f;
        float evadeDelay = 0.8f;
        BoolVarStatMod airborneStatMod;
        public FinalBoss parent;
        public FinalBossDashState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            playPowerUpAudio = false;
            useTargetHurtBox = false;
            // Airborne modifier keyed by skillID, switched on and off in SetDashVars.
            airborneStatMod= new BoolVarStatMod(skillID, true, 5);
        }
        /// <summary>
        /// False without a target, so a missing target means no dash. With nextSkillRange at −1,
        /// any target distance passes.
        /// </summary>
        public bool UseDash { get { return parent.closestTargetInfo != null && Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) > parent.nextSkillRange; } } 
        public override void OnEnter()
        {
            // Already in range: no dash, the state hands over at once.
            if(!UseDash)
            {
                ExitTransition();
                return;
            }

            // Skip the power up effect while evading.
            usePowerUpEffect = !parent.evadeMode;
            base.OnEnter();

            if (parent.evadeMode)
            {
                // Heads from the boss toward a randomized point around stageCenter, normalized.
                targetVector = (Chaos.VectorExtensions.VectorExtension.Randomize(parent.stageCenter, 1f, 1.5f, 1f) - (Vector2)parent.transform.position).normalized;
            }
            else
            {
                // Started only when coming from another state, so a chain of dashes shares one
                // timing run.
                if(fsm.previousStateName != name)
                {
                    lockStopwatch.IsRunning = true;
                }
                // vectorWeight is drawn from the elapsed fraction up to 1. Example: at 0.4, a
                // weight of 0.7 gives 0.7 × direct + 0.3 × a perpendicular whose side RandBool
                // picks, then normalized. Early in a chain a dash can veer far sideways; near the
                // end of the 1.75 s it is almost straight.
                vectorWeight = UnityEngine.Random.Range(lockStopwatch.TimePercentage, 1f);
                targetVector = (targetVector * vectorWeight + Globals.GetPerpendicular(targetVector, Globals.RandBool) * (1f - vectorWeight)).normalized;
            }
            // The heading is stored on movement for DashToTarget, then used to face the boss and
            // to aim the dash effects.
            parent.movement.dashVector = targetVector;
            parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 4, false);
            PlayDashEffects(targetVector);

            SetDashVars(true);
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
        }
        public override void Update()
        {
            // Needs both a finished dash and an expired post-dash delay.
            if(dashComplete && ChaosStopwatch.Check(delayStopwatchID))
            {
                // An evading boss stops once the evade stopwatch has stopped running, and returns
                // to ready, which arms it again.
                if (parent.evadeMode && !parent.evadeStopwatch.IsRunning)
                {
                    fsm.ChangeState(parent.bossReadyState.name, true);
                    return;
                }

                // Keep this afterwards cause the dashing towards the target also overrides the evadeMode.
                if (UseDash)
                {
                    // Re-entering the same state chains another dash. The lock stopwatch keeps
                    // running, because previousStateName is then the dash itself.
                    fsm.ChangeState(name, true);
                }
                else
                {
                    ExitTransition();
                }
            }
        }
        public override void FixedUpdate()
        {
            if(dashComplete)
            {
                return;
            }

            // DashToTarget is polled each physics step until it returns true. The boss then slides
            // and the post-dash delay begins.
            if(parent.movement.DashToTarget(null, false))
            {
                dashComplete = true;
                parent.anim.PlayDirectional("Slide" + parent.facingDirection);
                delayStopwatchID = ChaosStopwatch.Begin(parent.evadeMode ? evadeDelay * UnityEngine.Random.Range(1f, 1.5f) : chaseDelay);
            }
        }
        /// <summary>
        /// Ends the movement and restores floor contact, the prevent-fall collider and the airborne
        /// stat.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
            SetDashVars(false);
        }
        void SetDashVars(bool givenStatus)
        {
            // dashComplete is the opposite of the dashing flag: starting a dash clears it, ending
            // one sets it.
            dashComplete = !givenStatus;

            parent.ToggleFloorContact(!givenStatus);
            parent.TogglePreventFallCollider(!givenStatus);
            parent.airborneStat.Modify(airborneStatMod, givenStatus);
        }
        public void PlayDashEffects(Vector2 givenVector)
        {
            SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, maxDistFromListener: 24f);
            DashAirBurstPool.Burst(parent.hurtBoxTransform.position, givenVector, true);

            DustEmitter dust = PoolManager.GetPoolItem<DustEmitter>();
            // Fifteen dust particles are burst along an angle taken from the dash vector with its
            // y mirrored, at the boss position.
            dust.EmitDirBurst(15, Globals.Vector3AngleWithPivot(Vector3.up, Vector3.zero, new Vector3(givenVector.x, -givenVector.y, 0)), emitPosition: parent.transform.position);
        }
    }
    /// <summary>
    /// Boss version with forced units per type.
    /// </summary>
    public class FinalBossEarthBossState : EarthBoss.EarthBossRockThrowState
    {
        public FinalBoss parent;
        public FinalBossEarthBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Fixed animation choices and active time. Windup and exit follow the health-scaled
            // spell times.
            animOption0 = "Forehand";
            animOption1 = "Backhand";
            animActiveTime = 0.5f;
        }
        /// <summary>
        /// How the health scaling works: SpellStartTime lerps from 0.35 s at zero health to 0.5 s
        /// at full in the normal form. At 40% health it is 0.35 + 0.15 × 0.4 = 0.41 s. The chaos
        /// form uses 0.375–0.5. The exit times span 0.325–0.5 in the normal form and 0.5–0.75 in
        /// the chaos form.
        /// </summary>
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
    }
    /// <summary>
    /// Boss version with forced mode.
    /// </summary>
    public class FinalBossFireBossState : FireBoss.FireBossDragonLineState
    {
        public FinalBoss parent;
        public FinalBossFireBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Uses a fixed, non-directional SlideRight animation from time 0.
            slideAnimName = "SlideRight";
            slideAnimTime = 0f;
            slideAnimDirectional = false;
        }

        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();
            // Set after base.OnEnter, so the health-scaled exit time is the one in force for this
            // cast.
            exitTime = StdExitTime;
        }
    }
    /// <summary>
    /// Boss version. Just sets the windup time obviously.
    /// </summary>
    public class FinalBossWaterBossState : IceBoss.IceBossAquaBeamState
    {
        public FinalBoss parent;
        public FinalBossWaterBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnExit()
        {
            // Reset the barrier's beam animation.
            if(parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play("Beam", -1, 0f);
            }
            base.OnExit();
        }
        /// <summary>
        /// After the base step, PlayAnim(1) is called whenever lerpValue is at least 0.9.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // Play the sequence if the charging beam is nearly fully charged.
            if(lerpValue >= 0.9f)
            {
                PlayAnim(1);
            }
        }
        /// <summary>
        /// The exact values 0.5 and 1 add the boss's own two-hand animations on top of the base
        /// one: the loop while charging, and the cast from its midpoint on release.
        /// </summary>
        public override void PlayAnim(float givenTime = 0f)
        {
            base.PlayAnim(givenTime);
            if(givenTime == 0.5f)
            {
                parent.anim.PlayDirectional("TwoHandSplitCastLoop" + parent.facingDirection.ToString());
            }
            else if(givenTime == 1f)
            {
                parent.anim.PlayDirectional("TwoHandSplitCast" + parent.facingDirection.ToString(), -1, 0.5f);
            }
        }
    }
    /// <summary>
    /// Boss version. Initialize in random directions always.
    /// </summary>
    public class FinalBossLightningBossState : BossSkillState
    {
        int randomSeed;
        /// <summary>
        /// Five orbs on a circle of radius pointRange (5) around the target. randomMultiplier
        /// divides the circle into 25 slots, randomSeed shifts the whole set by 0–4 slots, and
        /// pointOffset 3 picks each orb's second link.
        /// </summary>
        int pointCount = 5;
        int pointOffset = 3;
        float pointRange = 5f;
        int randomMultiplier = 5;
        Vector2 targetLocation;
        Vector2 nextPosition;
        List<ShockNetOrb> snList = new List<ShockNetOrb>();
        public FinalBoss parent;
        public FinalBossLightningBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        /// <summary>
        /// After the base setup, exits at once without a target. Windup and exit are 1.5 times the
        /// spell times. Each orb is spawned at the boss, sent to its circle point one unit lower,
        /// and given three link targets: the next point, the point three ahead, and the target
        /// position one unit up.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            snList.Clear();

            if (parent.closestTargetInfo == null)
            {
                ExitTransition();
                return;
            }

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
            exitTime = StdExitTime * 1.5f;
            randomSeed = UnityEngine.Random.Range(0, pointCount);
            targetLocation = parent.closestTargetInfo.position + Vector3.up;
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

            for (int i = 0; i < pointCount; i++)
            {
                CreateShockNetOrb(GetCalculatedPosition(i) + Vector2.down);
                // Example for i = 3: links go to point 4 and to point (3 + 3) % 5 = 1. Each point
                // thus links to its neighbor and to the point two back, besides the target.
                snList[i].targetLocList.Add(GetCalculatedPosition((i + 1) % pointCount));
                snList[i].targetLocList.Add(GetCalculatedPosition((i + pointOffset) % pointCount));
                snList[i].targetLocList.Add(targetLocation);
            }

            parent.FaceTarget(targetLocation, 4, false);
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.25f);
        }
        void CreateShockNetOrb(Vector2 givenPosition)
        {
            ShockNetOrb so = ChaosInst<ShockNetOrb>(ShockNetOrb.Prefab, parent.transform.position);
            so.SetSkillVars(parent.skillCategory, skillID);
            so.targetPosition = givenPosition;
            so.attackDelay = 0.25f;
            snList.Add(so);
        }
        /// <summary>
        /// Slot i × 5 + seed out of 25. With seed 2, points 0–4 use slots 2, 7, 12, 17 and 22, five
        /// slots apart.
        /// </summary>
        Vector2 GetCalculatedPosition(int givenPosition)
        {
            return targetLocation + pointRange * Globals.GetCirclePositionVector(
                        pointCount * randomMultiplier,
                        (givenPosition * randomMultiplier + randomSeed)
                        );
        }
    }
    /// <summary>
    /// Boss version with a lunge and a gale blast.
    /// </summary>
    public class FinalBossAirBossState : BossSkillState
    {
        public FinalBoss parent;
        public FinalBossAirBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();

            // Windup is 0.75 of the spell start time, restarted after base.OnEnter.
            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }
        public override void ExecuteSkill()
        {
            // Lunges along targetVector with MoveToMoveVector(20). The gale blast spawns 1.5 units
            // ahead of the attack origin, rotated to the heading and knocking back along it.
            parent.movement.moveVector = targetVector;
            parent.movement.MoveToMoveVector(20);
            CameraController.ShakeCamera(0.85f, false);
            GaleBlast gb = ChaosInst<GaleBlast>(GaleBlast.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector * 1.5f, Globals.GetRotationQuaternion(targetVector));
            gb.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            gb.attackBox.knockbackOverwriteVector = targetVector;

            // Original used the forehand animation in windup. Use the backhand this time.
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
            base.ExecuteSkill();
        }
    }
    /// <summary>
    /// Self-buff version.
    /// </summary>
    public class FinalBossFireAttackState : BossSkillState
    {
        FireBlast currentFB;
        public FinalBoss parent;
        public FinalBossFireAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();
            // Stops leftover movement, then winds up for 0.75 of the spell start time.
            parent.movement.EndMovement();
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.75f);
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
            CreateFireBlast();
            CameraController.ShakeCamera(0.75f, false);
        }

        private void CreateFireBlast()
        {
            // A 1.25-scale FireBlast at the attack origin, aimed and knocking back along
            // targetVector. Blast sets it off at once.
            currentFB = ChaosInst<FireBlast>(FireBlast.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector));
            currentFB.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentFB.attack.knockbackOverwriteVector = targetVector;
            currentFB.transform.localScale = Vector3.one * 1.25f;

            currentFB.Blast();
        }
    }
    /// <summary>
    /// Self-buff version.
    /// </summary>
    public class FinalBossAirAttackState : BossSkillState
    {
        GameObject windSlashPrefab;
        GameObject projectilePrefab;
        MeleeAttackObject currentWS;
        Projectile currentProj;
        /// <summary>
        /// Three swings (maxComboCount) spaced by comboInterval, each slash at scale 1.5.
        /// </summary>
        int maxComboCount = 3;
        int comboCount;
        float comboInterval = 0.1875f;
        float attackScale = 1.5f;
        bool finalHit;
        string animName = "Forehand";
        public FinalBoss parent;
        public FinalBossAirAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Both prefabs are loaded once per state object, in the constructor.
            windSlashPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/WindSlashBasic.prefab");
            projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindSlash.prefab");
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();

            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            comboCount = 0;
            animName = "Forehand";
            parent.anim.PlayDirectional(animName + parent.facingDirection);
        }
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            // After a quarter of the windup, the swing start is replayed on each update.
            if (windupStopwatchID.GetTimePercentage() > 0.25f)
            {
                parent.anim.PlayDirectional(animName + parent.facingDirection);
            }
        }
        /// <summary>
        /// Each call is one swing: lunge, slash, then switch hands. The first two swings restart
        /// the windup stopwatch with comboInterval to schedule the next one. The third sets
        /// finalHit, adds the projectile in CreateWindSlash and finishes through base.ExecuteSkill.
        /// </summary>
        public override void ExecuteSkill()
        {
            parent.movement.moveVector = targetVector;
            parent.movement.MoveToMoveVector(20);
            CameraController.ShakeCamera(0.3f, false);

            comboCount++;
            finalHit = comboCount >= maxComboCount;

            // Play the active part of the swing animation.
            parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0.5f);

            // Switched after playing, so the next swing uses the other hand.
            animName = animName == "Forehand" ? "Backhand" : "Forehand";
            CreateWindSlash();

            // End the state at the current time if this is the `final` combo attempt.
            if (finalHit)
            {
                base.ExecuteSkill();
            }
            else
            {
                windupStopwatchID = ChaosStopwatch.Begin(comboInterval);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Detach the windslash from the boss if the state ends abruptly.
            if (currentWS != null)
            {
                currentWS.transform.SetParent(parent.bossObjects);
            }
        }
        /// <summary>
        /// The active slash is parented to attackOriginTrans so it follows the boss. The previous
        /// one is moved under bossObjects so it no longer follows. comboCount is passed to
        /// SetAttackInfo for each swing.
        /// </summary>
        void CreateWindSlash()
        {
            // If there was a previous swing, detach it from the boss.
            if (currentWS != null)
            {
                currentWS.transform.SetParent(parent.bossObjects);
            }
            currentWS = ChaosInst<MeleeAttackObject>(windSlashPrefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector), parent.attackOriginTrans);
            currentWS.attackScript.SetAttackInfo(parent.skillCategory, skillID, comboCount);
            currentWS.attackScript.knockbackOverwriteVector = targetVector;
            currentWS.transform.localScale = Vector3.one * attackScale;
            SoundManager.PlayAudioWithDistance("WindSlashBasic", currentWS.transform.position);
            
            // Fire a single windslash projectile on the final swing.
            if (finalHit)
            {
                currentProj = ChaosInst<Projectile>(projectilePrefab, currentWS.transform.position, Globals.GetRotationQuaternion(targetVector));
                currentProj.parentObject = parent.gameObject;
                currentProj.parentEntity = parent;
                currentProj.moveVector = targetVector;
                // The final projectile gets comboCount + 1, which is 4, and flies for 0.125 s.
                currentProj.attackBox.SetAttackInfo(parent.skillCategory, skillID, comboCount + 1);
                currentProj.flyTime = 0.125f;
            }
        }
    }
    /// <summary>
    /// Self-buff version.
    /// </summary>
    public class FinalBossLightningAttackState : BossSkillState
    {
        ShockNova currentSN;
        public FinalBoss parent;
        public FinalBossLightningAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();

            // Windup is 1.5× and exit 2× the spell times. The nova is created at once with
            // castTime equal to this windup.
            windupTime = StdWindupTime * 1.5f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // Increase the exit time.
            exitTime = StdExitTime * 2f;
            CreateShockNova();
            parent.anim.Play("GroundSlamDown");
        }
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            parent.anim.Play("GroundSlamDown");
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            CameraController.ShakeCamera(0.7f, false);

            // Detonate the nova if it still exists.
            if (currentSN != null)
            {
                // Force the animation to only start the remaining part.
                parent.anim.Play("GroundSlamDown", -1, 0.5f);
                currentSN.Detonate();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Remove the nova if it was never released.
            if (currentSN != null && !currentSN.isReleased)
            {
                Destroy(currentSN.gameObject);
            }
        }
        private void CreateShockNova()
        {
            currentSN = ChaosInst<ShockNova>(ShockNova.Prefab, parent.transform.position);
            currentSN.attack.SetAttackInfo(parent.skillCategory, skillID);
            // Fully charged, 5 of 5, from creation.
            currentSN.maxCharge = 5;
            currentSN.currentCharge = 5;
            currentSN.castTime = windupTime;

            // Use the enemy cast color and the empowered version.
            currentSN.castColor = CastingCircle.enemyColor;
            currentSN.isEmpowered = true;
        }
    }

    /// <summary>
    /// Self-buff version.
    /// </summary>
    public class FinalBossEarthAttackState : BossSkillState
    {
        Vector2 currentPosition;
        Vector2 perpendVector;
        DragonStomp currentDS;
        public FinalBoss parent;
        public FinalBossEarthAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();
            // Half the spell start time.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
            parent.anim.PlayDirectional("GroundSlamDown");
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            parent.anim.PlayDirectional("GroundSlamDown", -1, 0.5f);
            CameraController.ShakeCamera(0.5f, false);

            // Two stomps start half a unit to either side of the boss, perpendicular to
            // targetVector, and both travel along it. Facing right, for example, they start 0.5
            // above and 0.5 below the boss.
            currentPosition = parent.transform.position;
            perpendVector = Globals.GetPerpendicular(targetVector) * 0.5f;

            CreateDragonStomp(currentPosition + perpendVector);
            CreateDragonStomp(currentPosition - perpendVector);
        }

        private void CreateDragonStomp(Vector2 givenPosition)
        {
            currentDS = ChaosInst<DragonStomp>(DragonStomp.Prefab, givenPosition);
            currentDS.SetSkillData(parent.skillCategory, skillID);
            currentDS.moveVector = targetVector;
            // Pool and cap of ten waves per stomp.
            currentDS.wavePoolSize = 10;
            currentDS.maxWaveCount = 10;
        }
    }
    /// <summary>
    /// Self-buff version.
    /// </summary>
    public class FinalBossWaterAttackState : BossSkillState
    {
        /// <summary>
        /// Fan of five frost shots, one every 0.025 s, aimed at slots of a 24-slot circle around
        /// targetVector.
        /// </summary>
        int totalPosCount = 24;
        int shotCounter;
        int projectileCount = 5;
        int halfCount; // From 0 to N/2 with negative.
        float shotInterval = 0.025f;
        int shotStopwatchID;
        bool shotStarted;
        bool shotFinished;
        List<Vector2> targetVecList = new List<Vector2>();
        FrostFanProjectile currentFP;
        public FinalBoss parent;
        public FinalBossWaterAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            base.OnEnter();

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);

            // Update the candidate vector list based on the current targetVector list.
            targetVecList.Clear();
            // (int)(5 × 0.5) truncates 2.5 to 2. The loop runs i = 2 down to −2 and yields five
            // vectors: the center one plus two slots on each side.
            halfCount = (int)(projectileCount * 0.5f);
            for(int i = halfCount; i >= -halfCount; i--)
            {
                targetVecList.Add(Globals.GetRotatedCircleVector(totalPosCount, i, targetVector));
            }

            shotStarted = false;
            shotFinished = false;
            shotCounter = 0;

            // Left facing uses the forehand and all others the backhand, matching the pose played
            // in ExecuteSkill.
            if (parent.facingDirection == FacingDirection.Left)
            {
                parent.anim.PlayDirectional("Forehand" + parent.facingDirection);
            }
            else
            {
                parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
            }
        }
        /// <summary>
        /// The first call starts the interval stopwatch (no delay, 0.025 s interval, five
        /// intervals). Later calls only finish the skill once FixedUpdate has set shotFinished.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!shotStarted)
            {
                CameraController.ShakeCamera(0.5f, false);

                if(parent.facingDirection == FacingDirection.Left)
                {
                    parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0.5f);
                }
                else
                {
                    parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
                }
                shotStarted = true;
                shotStopwatchID = ChaosStopwatch.Begin(0f, true, shotInterval, projectileCount);
                SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            }

            if(shotFinished)
            {
                base.ExecuteSkill();
            }
        }
        public override void FixedUpdate()
        {
            if (!shotStarted || shotFinished)
            {
                return;
            }

            // Each Ready fires the next vector from targetVecList in order and overwrites
            // targetVector. Done ends the volley.
            switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    targetVector = targetVecList[shotCounter];
                    currentFP = ChaosInst<FrostFanProjectile>(FrostFanProjectile.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector, Globals.GetRotationQuaternion(targetVector));
                    currentFP.disableOnHit = false;
                    // Flight time is four times the projectile's own value.
                    currentFP.flyTime *= 4f;
                    currentFP.moveVector = targetVector;
                    currentFP.attackBox.SetAttackInfo(parent.skillCategory, skillID);
                    currentFP.attackBox.knockbackOverwriteVector = targetVector;
                    shotCounter++;
                    SoundManager.PlayAudioWithDistance("StandardThrow", currentFP.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
                    break;
                case StopwatchState.Done:
                    shotFinished = true;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Idle state between the chaos attacks.
    /// </summary>
    public class FinalBossIdleShieldState : BossSkillState
    {
        public FinalBoss parent;
        public FinalBossIdleShieldState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            disablePowerUpEffect = true;
            // Computed once at construction from the health at that moment, not on each entry.
            exitTime = parent.SpellExitTime * 3f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("IdleArmsCrossedHoodless");
        }

        /// <summary>
        /// Same rule as the ready state: without a target the exit timer restarts.
        /// </summary>
        public override void ExitTransition()
        {
            if (parent.UpdateTargetInfo() != null)
            {
                base.ExitTransition();
            }
            else
            {
                exitStopwatchID = ChaosStopwatch.Begin(exitTime);
            }
        }
    }
    /// <summary>
    /// Chaos mode version.
    /// </summary>
    public class FinalBossChaosShieldState : BossSkillState
    {
        public FinalBoss parent;
        /// <summary>
        /// A shield of 300 per cast, doubled to 600 when co-op is on at construction. The modifier
        /// is added to shieldStat on every entry.
        /// </summary>
        int shieldValue = 300;
        NumVarStatMod shieldMod;

        bool shieldAnimPlayed;
        public FinalBossChaosShieldState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            disablePowerUpEffect = true;

            // Shield value per cast, doubled in co-op.
            if (GameController.coopOn)
            {
                shieldValue *= 2;
            }
            shieldMod = new NumVarStatMod("FinalBossShield", shieldValue, 10, VarStatModType.Additive, false, true);
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            shieldAnimPlayed = false;
            base.OnEnter();
            parent.anim.Play("ShieldHoodless");
            exitTime = StdExitTime;
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // Knockback stays off while shielding.
            parent.AllowKnockback(false);
            parent.health.shieldStat.AddMod(shieldMod);
        }
        /// <summary>
        /// Holds the shield pose at frame 0 until 85% of the windup, then plays it once from 0.3625
        /// into the clip.
        /// </summary>
        public override void WindupUpdate()
        {
            if (!shieldAnimPlayed)
            {
                if(windupStopwatchID.GetTimePercentage() > 0.85f)
                {
                    parent.anim.Play("ShieldHoodless", -1, 0.3625f);
                    shieldAnimPlayed = true;
                }
                else
                {
                    parent.anim.Play("ShieldHoodless", -1, 0);
                }
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // Spawns the barrier, tied to the boss transform and health, then switches to the
            // shield colliders. While it exists, the chaos attacks drive its animations.
            parent.chaosBarrier = ChaosInst<ChaosBarrier>(ChaosBarrier.Prefab, parent.transform.position);
            parent.chaosBarrier.Initialize(parent.transform, parent.health, parent);
            parent.ToggleShieldHurtBox();
        }
    }
    /// <summary>
    /// Chaos mode version.
    /// </summary>
    public class FinalBossChaosWaveState : BossUltimateState
    {
        Vector2 ultSpawnLocation;
        Vector2 ultPerpendVector;
        Vector2 ultOffsetVector;
        float ultSpawnRange = 12f;
        float ultOffsetValue = 1.75f;
        ChaosWave currentCW;
        public FinalBoss parent;
        public FinalBossChaosWaveState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;

            // Color for the shadow markers and most spell particles.
            spellCastColor = Enemy.armorCastColor;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            // Set before base.OnEnter so it applies to this entry. Ultimates keep the state four
            // times longer.
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();

            PlayAnim();
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * (isUltimate ? 4f : 1f);
        }
        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            PlayAnim(false);

            CameraController.ShakeCamera(1f, false);

            // Play Ground Burst Effect...
            DustEmitter dEm = PoolManager.GetPoolItem<DustEmitter>();
            dEm.EmitCircle(20 * 3, 1, emitPosition: parent.transform.position);
            // Three waves from the stage edge in the ultimate, one from the boss otherwise.
            if (isUltimate)
            {
                if (parent.closestTargetInfo != null)
                {
                    // Example with the target straight right of stageCenter: the first wave starts
                    // 12 units left of center. The other two start 1.75 further left, 1.75 above
                    // and below, and all move right across the arena. Without a target, no wave is
                    // made.
                    targetVector = ((Vector2)parent.closestTargetInfo.position - parent.stageCenter).normalized;
                    ultPerpendVector = Globals.GetPerpendicular(targetVector) * ultOffsetValue;
                    ultSpawnLocation = parent.stageCenter - targetVector * ultSpawnRange; ;

                    CreateChaosWave(ultSpawnLocation);

                    ultSpawnLocation -= targetVector * 1.75f;
                    CreateChaosWave(ultSpawnLocation + ultPerpendVector);
                    CreateChaosWave(ultSpawnLocation - ultPerpendVector);
                }
            }
            else
            {
                CreateChaosWave(parent.transform.position);
            }
        }
        /// <summary>
        /// Windup plays frame 0 and the release plays from the clip midpoint. WindupUpdate skips
        /// the barrier so its windup clip is not restarted every frame. The boss body only animates
        /// in the ultimate.
        /// </summary>
        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = windup ? 0 : 0.5f;
            // Play the shield animation if the boss has a shield.
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play(windup ? "PillarWindup" : "Pillar", -1, givenTime);
            }
            if (isUltimate)
            {
                parent.anim.Play("GroundSlamDown", -1, givenTime);
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Only a non-ultimate wave is stopped when the state ends; ultimate waves keep going.
            if(!isUltimate && currentCW != null)
            {
                currentCW.StopWave();
            }
        }
        private void CreateChaosWave(Vector2 givenPosition)
        {
            currentCW = ChaosInst<ChaosWave>(ChaosWave.Prefab, givenPosition);
            currentCW.SetSkillData(parent.skillCategory, skillID);
            currentCW.moveVector = targetVector;
            // Waves are ready after 1.5× the windup, last chaosAtkDuration and hit every
            // chaosAtkInterval, up to chaosAtkHitCount + 1 times (6 with the defaults).
            currentCW.readyTime = windupTime * 1.5f;

            currentCW.attackDuration = parent.chaosAtkDuration;
            currentCW.hitInterval = parent.chaosAtkInterval;
            currentCW.maxHitCount = parent.chaosAtkHitCount + 1;

            // For the final Ultimate state, increase number of waves result for less alignment.
            if(isUltimate)
            {
                currentCW.spawnRate *= 0.5f;
            }
        }
    }
    /// <summary>
    /// Chaos mode version.
    /// </summary>
    public class FinalBossChaosBeamState : BossUltimateState
    {
        UnityEngine.Vector2 currentPosition;
        TargetLine targetLine;

        bool beamStopped;
        public FinalBoss parent;
        public FinalBossChaosBeamState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            // Color for the shadow markers and most spell particles.
            spellCastColor = Enemy.armorCastColor;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            // Captured from the attack origin before base.OnEnter. The shot stopwatch waits one
            // windup, then allows three shots one windup apart.
            currentPosition = parent.attackOriginTrans.position;
            base.OnEnter();

            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * (isUltimate ? 4f : 1f);

            shotStopwatchID = ChaosStopwatch.Begin(windupTime, true, windupTime, shotCount);
            cbList.Clear();
            beamStopped = false;
            PlayAnim();
        }
        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }
        public override void ExecuteSkill()
        {
            PlayAnim(false);
            
            // The ultimate fires once: eight beam orbs from one unit above stageCenter, spread
            // around the circle starting at the direction of the target's hurtbox. Otherwise beams
            // need the barrier: each Ready re-aims and fires one beam from one unit along the
            // heading, and Done ends the skill.
            if (isUltimate)
            {
                base.ExecuteSkill();

                if (parent.closestTargetInfo != null)
                {
                    currentPosition = parent.stageCenter + Vector2.up;
                    targetVector = ((Vector2)parent.closestTargetInfo.hurtBoxTransform.position - parent.stageCenter).normalized;
                    for (int i = 0; i < ultShotCount; ++i)
                    {
                        ultVector = Globals.GetRotatedCircleVector(ultShotCount, i, targetVector);
                        CreateChaosBeamOrb(currentPosition, ultVector);
                    }
                }
            }
            else if (parent.chaosBarrier != null)
            {
                switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        UpdateTargetVector(true);
                        CreateChaosBeamOrb(currentPosition + targetVector, targetVector);
                        break;
                    case StopwatchState.Done:
                        base.ExecuteSkill();
                        break;
                    default:
                        break;
                }
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Only non-ultimate beams are cut short when the state ends.
            if(!isUltimate)
            {
                StopBeams();
            }
        }
        // Solely for the Shield linked states if the boss has a barricade active...
        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = windup ? 0 : 0.5f;

            if(!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play(windup ? "BeamWindup" : "Beam", -1, givenTime);
            }

            if(isUltimate)
            {
                parent.anim.Play("GroundSlamDown", -1, givenTime);
            }
        }

        List<ChaosBeamOrb> cbList = new List<ChaosBeamOrb>();

        int shotStopwatchID;
        int shotCount = 3;

        private void CreateChaosBeamOrb(Vector2 givenPosition, Vector2 givenVector)
        {
            currentCB = ChaosInst<ChaosBeamOrb>(ChaosBeamOrb.Prefab, givenPosition);
            currentCB.SetSkillInfo(parent.skillCategory, skillID);
            currentCB.targetVector = givenVector;
            currentCB.targetTime = windupTime * 1.25f;

            // Removing before adding keeps exactly one OnTargetHit subscription on the orb.
            currentCB.BeamHitHandler -= OnTargetHit;
            currentCB.BeamHitHandler += OnTargetHit;

            // Ultimate beams last 1 s, others chaosAtkDuration. Hits are capped at
            // chaosAtkHitCount + 1.
            currentCB.attackDuration = isUltimate ? 1f : (parent.chaosAtkDuration);
            currentCB.hitInterval = parent.chaosAtkInterval;
            currentCB.maxHitCount = parent.chaosAtkHitCount + 1;
            cbList.Add(currentCB);
        }

        ChaosBeamOrb currentCB;
        int ultShotCount = 8;
        UnityEngine.Vector2 ultVector;
        void OnTargetHit(Entity givenEntity)
        {
            // The first beam hit on a player stops every beam from this cast and the shot
            // stopwatch, so no more non-ultimate beams fire.
            if (!beamStopped && givenEntity != null && givenEntity is Player)
            {
                StopBeams();
            }
        }
        void StopBeams()
        {
            // beamStopped makes this run once per entry. OnEnter resets it.
            if(beamStopped)
            {
                return;
            }
            beamStopped = true;
            ChaosStopwatch.Stop(shotStopwatchID);
            foreach (ChaosBeamOrb item in cbList)
            {
                if (item != null)
                {
                    item.StopBeam();
                }
            }
        }
    }
    /// <summary>
    /// Chaos mode version.
    /// </summary>
    public class FinalBossChaosGrabState : BossUltimateState
    {
        List<ChaosCoilOrb> coList = new List<ChaosCoilOrb>();
        int totalPositions = 8;
        int stormStopwatchID;
        ChaosCoilOrb currentCO;
        ChaosCircle currentCC;
        bool coilCreated;
        bool stormCreated;

        int ultStopwatchID;
        int ultShotCount = 5;
        float ultInterval = 0.25f;
        float ultSpreadVal = 0.25f;
        UnityEngine.Vector2 ultVector;
        bool forehandAnim;

        bool coilAnimPlayed;
        public FinalBoss parent;

        public FinalBossChaosGrabState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            // Color for the shadow markers and most spell particles.
            spellCastColor = Enemy.armorCastColor;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();

            windupTime = StdWindupTime;
            // The windup stopwatch runs 1.25× the windup. In the ultimate, an interval stopwatch
            // starts after one windup and gives five volleys 0.25 s apart.
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.25f);
            exitTime = StdExitTime;

            coList.Clear();
            coilCreated = false;
            stormCreated = false;
            forehandAnim = false;

            coilAnimPlayed = false;
            if (isUltimate)
            {
                ultStopwatchID = ChaosStopwatch.Begin(windupTime, true, ultInterval, ultShotCount);
            }
            PlayAnim();
        }
        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }
        /// <summary>
        /// Runs in stages and returns after each one. First the coils are created, all at once or
        /// over five volleys in the ultimate. Then the storm starts when stormStopwatchID expires.
        /// Then the state waits for the storm to complete and finishes. Non-ultimate casts also
        /// hold the release pose until the first coil's attack has begun.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!coilCreated)
            {
                if (isUltimate)
                {
                    switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
                    {
                        case StopwatchState.Running:
                            // Between volleys, the windup pose is replayed while GetRemainingTime
                            // reports more than 0.5 s.
                            if (ChaosStopwatch.GetRemainingTime(ultStopwatchID) > 0.5f)
                            {
                                PlayAnim();
                            }
                            break;
                        case StopwatchState.Ready:
                            UpdateTargetVector(true);
                            if (parent.closestTargetInfo != null)
                            {
                                parent.FaceTarget(parent.closestTargetInfo.position, 4, false);
                                // Three coils per volley: one straight at the target and two
                                // turned aside by a 0.25 perpendicular offset, about 14 degrees
                                // each way after normalizing.
                                ultVector = Globals.GetPerpendicular(targetVector) * ultSpreadVal;
                                CreateChaosCoilOrb(targetVector);
                                CreateChaosCoilOrb((targetVector + ultVector).normalized);
                                CreateChaosCoilOrb((targetVector - ultVector).normalized);
                                PlayAnim(false);
                                forehandAnim = !forehandAnim;
                            }
                            break;
                        case StopwatchState.Done:
                            coilCreated = true;
                            stormStopwatchID = ChaosStopwatch.Begin(0.25f);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Enable the storm actions in an `arbitrary` time after all coils are spread apart ...
                    coilCreated = true;
                    // Eight coils around the boss at once; the storm follows 1.3 s later.
                    stormStopwatchID = ChaosStopwatch.Begin(1.3f);

                    for (int i = 0; i < totalPositions; ++i)
                    {
                        CreateChaosCoilOrb(Globals.GetRotatedCircleVector(totalPositions, i, targetVector));
                    }
                }

                return;
            }

            // Don't play the rest of the animation until the projectiles start ...
            if(!isUltimate && !coilAnimPlayed)
            {
                // Play the remaining animations in the windup animation forced in accordance with the active
                // frames at the coil states.
                // Note that the first projectile.currentMC dictates the timing as the parent targetVector is not updated
                // after creating the ChaosCoilOrbs above ....
                if(coList != null && coList.Count > 0 && coList[0] != null && coList[0].currentMC != null && coList[0].currentMC.attackStarted)
                {
                    PlayAnim(false);
                    coilAnimPlayed = true;
                }
            }
            
            if (!stormCreated)
            {
                if (stormStopwatchID.Check())
                {
                    stormCreated = true;
                    CreateChaosStorm();
                }

                return;
            }

            // Wait for the chaos storm to finish casting ...
            if (currentCC != null && !currentCC.attackComplete)
            {
                return;
            }

            base.ExecuteSkill();
        }
        /// <summary>
        /// Coils and storm are stopped on any exit, including interruptions.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            StopCoils();
            if(currentCC != null)
            {
                currentCC.StopStorm();
            }
        }
        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = windup ? 0 : 0.5f;
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play(windup ? "CoilWindup" : "Coil", -1, givenTime);
            }

            if(isUltimate)
            {
                if(givenTime == 0.5f)
                {
                    // The ultimate's release frame moves from 0.5 to 0.3 of the forehand or
                    // backhand clip.
                    givenTime = 0.3f;
                }
                parent.anim.PlayDirectional((forehandAnim ? "Forehand" : "Backhand") + parent.facingDirection, -1, givenTime);
            }
        }
        private void CreateChaosCoilOrb(Vector2 givenVector)
        {
            currentCO = ChaosInst<ChaosCoilOrb>(ChaosCoilOrb.Prefab, (Vector2)parent.attackOriginTrans.position + givenVector);
            currentCO.skillID = skillID;
            currentCO.skillCategory = parent.skillCategory;
            currentCO.parentObject = parent.attackOriginTrans.gameObject;
            currentCO.targetVector = givenVector;
            // Coils reach their target after 1.25× the windup.
            currentCO.targetTime = windupTime * 1.25f;

            // In the ultimate, a coil hit on a player resets the ultimate cooldown.
            if (isUltimate)
            {
                currentCO.chaosCoilHitHandlers += OnChaosCoilHit;
            }
            coList.Add(currentCO);
        }
        private void CreateChaosStorm()
        {
            currentCC = ChaosInst<ChaosCircle>(ChaosCircle.Prefab, (Vector2)parent.attackOriginTrans.position);
            // The storm gets 3 as its SetAttackInfo level and 4 as finalAttackLevel. It lasts 2.25
            // s in the ultimate, or chaosAtkDuration + 0.25 (1 s with the defaults).
            currentCC.attack.SetAttackInfo(parent.skillCategory, skillID, 3);
            currentCC.finalAttackLevel = 4;

            currentCC.attackDuration = isUltimate ? 2.25f : (parent.chaosAtkDuration + 0.25f);
            currentCC.hitInterval = parent.chaosAtkInterval;
            currentCC.maxHitCount = parent.chaosAtkHitCount + 1;
        }
        /// <summary>
        /// Purge this state if a hit recording is registered.
        /// </summary>
        /// <param name="givenEnt">The entity that was hit.</param>
        private void OnChaosCoilHit(Entity givenEnt)
        {
            if (givenEnt != null && givenEnt is Player)
            {
                // Reset the ultimate cooldown stopwatch.
                ChaosStopwatch.Stop(ultCooldownStopwatchID);
            }
        }
        private void StopCoils()
        {
            foreach (ChaosCoilOrb item in coList)
            {
                if (item != null)
                {
                    item.StopCoil();
                }
            }
        }
    }
    /// <summary>
    /// Chaos mode version.
    /// </summary>
    public class FinalBossChaosBallState : BossUltimateState
    {
        ChaosBall currentCB;
        int halfCount; // From 0 to N/2 with negative.
        int shotCount = 1;
        int shotStopwatchID;
        float shotInterval = 0.25f;
        UnityEngine.Vector2 currentPosition;
        UnityEngine.Vector2 offsetVector;
        UnityEngine.Vector2 spawnPosition;
        float spawnRange = 1.5f;
        int totalSpread = 16;
        int totalCount = 5;
        float projectileSpeed = 12f;
        float ultProjectileSpeed = 30f;
        bool forehandAnim;

        List<ChaosBall> cbList = new List<ChaosBall>();
        public FinalBoss parent;
        public FinalBossChaosBallState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            // Color for the shadow markers and most spell particles.
            spellCastColor = Enemy.armorCastColor;
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        /// <summary>
        /// Ultimate: five releases, windup 1.25×, exit 2.5×. Otherwise: one release, windup 1.5×,
        /// exit 1×. The shot stopwatch waits one windup, then fires every 0.25 s. The first batch
        /// is built here from the targetVector of base.OnEnter and stays frozen until released.
        /// </summary>
        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();

            PlayAnim();
            forehandAnim = false;
            if (isUltimate)
            {
                shotCount = 5;
                windupTime = StdWindupTime * 1.25f;
                exitTime = StdExitTime * 2.5f;
            }
            else
            {
                shotCount = 1;
                windupTime = StdWindupTime * 1.5f;
                exitTime = StdExitTime;
            }

            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            shotStopwatchID = ChaosStopwatch.Begin(windupTime, true, shotInterval, shotCount);

            cbList.Clear();
            CreateAllChaos(targetVector);
        }
        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }
        /// <summary>
        /// Each Ready re-aims and releases the pending batch at speed 30 (ultimate) or 12. It then
        /// builds the next batch while intervals remain.
        /// </summary>
        public override void ExecuteSkill()
        {
            switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    PlayAnim(false);
                    CameraController.ShakeCamera(0.75f, false);
                    UpdateTargetVector(true);
                    ReleaseAllChaos(isUltimate ? ultProjectileSpeed : projectileSpeed);

                    if (ChaosStopwatch.GetRemainingIntervals(shotStopwatchID) > 0)
                    {
                        CreateAllChaos(targetVector);
                    }
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
                default:
                    break;
            }
        }
        // Solely for the Shield linked states if the boss has a barricade active...
        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            // The ultimate faces the target and switches between forehand and backhand on each
            // release. The windup always shows the backhand at frame 0.
            float givenTime = windup ? 0 : 0.5f;
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play(windup ? "BallWindup" : "Ball", -1, givenTime);
            }

            if (isUltimate)
            {
                if(givenTime > 0)
                {
                    // Force facing direction for a better aesthetic
                    if(parent.closestTargetInfo != null)
                    {
                        parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                    }

                    parent.anim.PlayDirectional((forehandAnim ? "Forehand" : "Backhand") + parent.facingDirection, -1, givenTime);
                    forehandAnim = !forehandAnim;
                }
                else
                {
                    parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, givenTime);
                }
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Pending balls are reset on exit unless WindupCheck is true.
            if(!WindupCheck)
            {
                ResetAllChaos();
            }
        }
        private void OnProjectileHit(Entity givenEnt)
        {
            // Ultimate only: a player hit ends the remaining releases and resets the balls still
            // waiting.
            if(givenEnt != null && givenEnt is Player)
            {
                ChaosStopwatch.Stop(shotStopwatchID);
                ResetAllChaos();
            }
        }
        private void CreateChaosBall(Vector2 givenPosition, Vector2 givenVector)
        {
            currentCB = ChaosInst<ChaosBall>(ChaosBall.Prefab, givenPosition);
            currentCB.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            currentCB.attackBox.knockbackOverwriteVector = givenVector;
            currentCB.moveVector = givenVector;
            // Balls start still, with speed 0 and colliders off, so they are shown before release.
            // subProjCount takes chaosAtkHitCount.
            currentCB.moveSpeed = 0;
            currentCB.subProjCount = parent.chaosAtkHitCount;
            if (isUltimate)
            {
                currentCB.attackBox.entityCollisionEventHandlers += OnProjectileHit;
            }
            currentCB.EnableColliders(false);
            cbList.Add(currentCB);
        }
        // For a good FX, build the entire pool at the start and release them all.
        private void CreateAllChaos(Vector2 givenVector)
        {
            currentPosition = parent.attackOriginTrans.position;
            if (isUltimate)
            {
                // Ultimate batch: two balls one unit ahead, 0.75 to either side of the heading.
                offsetVector = Globals.GetPerpendicular(givenVector) * 0.75f;
                currentPosition += givenVector;
                CreateChaosBall(currentPosition + offsetVector, givenVector);
                CreateChaosBall(currentPosition - offsetVector, givenVector);
            }
            else
            {
                // (int)2.5 is 2, so i runs −2 to 2: five balls up to two slots either side of the
                // heading on a 16-slot circle. Each starts from a randomized point around the
                // attack origin.
                halfCount = (int)(totalCount * 0.5f); // From -N/2 to N/2 ...
                for (int i = -halfCount; i <= halfCount; ++i)
                {
                    offsetVector = Globals.GetRotatedCircleVector(totalSpread, i, givenVector);
                    spawnPosition = currentPosition.Randomize(1f, 1f, 1f);
                    CreateChaosBall(spawnPosition, offsetVector);
                }
            }
        }
        void ReleaseAllChaos(float givenSpeed)
        {
            SoundManager.PlayAudioWithDistance("ChaosBall", parent.transform.position, null, 24f, 0.5f, 1f);
            foreach (ChaosBall item in cbList)
            {
                if (item != null)
                {
                    item.RefreshFlightTime(false);
                    item.moveSpeed = givenSpeed;
                    item.EnableColliders();
                }
            }
            // Cleared after release, so later resets only touch the next batch.
            cbList.Clear();
        }
        void ResetAllChaos()
        {
            foreach (ChaosBall item in cbList)
            {
                if (item != null)
                {
                    item.ResetProjectile();
                }
            }
        }
    }
    /// <summary>
    /// Chaos mode version.
    /// </summary>
    public class FinalBossChaosSummonState : BossUltimateState
    {
        int minionCount = 5;
        int ultMinionCount = 7;
        int spawnCount;
        float spawnRange = 5f;
        UnityEngine.Vector2 currentPosition;
        UnityEngine.Vector2 spawnPosition;
        UnityEngine.Vector2 offsetVector;
        NumVarStatMod healthMod;
        public FinalBoss parent;
        public List<LaserOrb> orbList = new List<LaserOrb>();
        public FinalBossChaosSummonState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            // Color for the shadow markers and most spell particles.
            spellCastColor = Enemy.armorCastColor;

            // Override the minion health to a single hit.
            healthMod = new NumVarStatMod(newName, 1f, 10, VarStatModType.Override, true, true);
        }
        public override float StdWindupTime => parent.SpellStartTime;
        public override float StdExitTime => parent.SpellExitTime;
        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();

            // Orbs from the last cast are queued dead before this one. Ultimates keep the state
            // four times longer.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
            exitTime = StdExitTime * (isUltimate ? 4f : 1f);
            CleanMinionList();
            PlayAnim();
        }
        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }
        public override void ExecuteSkill()
        {
            PlayAnim(false);

            CameraController.ShakeCamera(1f, false);
            // Five orbs, or seven in the ultimate, indexed evenly around targetVector. Normal
            // casts place them on a ring of radius 5 around the boss. Ultimate casts linecast from
            // stageCenter 20 units out to the first wall and pull back 2.5 units, so the orbs line
            // the arena walls.
            spawnCount = isUltimate ? ultMinionCount : minionCount;
            currentPosition = parent.transform.position;
            for (int i = 0; i < spawnCount; ++i)
            {
                offsetVector = Globals.GetRotatedCircleVector(spawnCount, i, targetVector);
                if(isUltimate)
                {
                    spawnPosition = Globals.GetLinecastVector(parent.stageCenter, parent.stageCenter + offsetVector * 20, ChaosCollisions.layerAllWall) - offsetVector * 2.5f;
                }
                else
                {
                    spawnPosition = currentPosition + offsetVector * spawnRange;
                }
                SpawnLaserOrb(spawnPosition);
            }

            base.ExecuteSkill();
        }

        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = windup ? 0 : 0.5f;
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play(windup ? "OrbWindup" : "Orb", -1, givenTime);
            }

            if (isUltimate)
            {
                parent.anim.Play("GroundSlamDown", -1, givenTime);
            }
        }

        private void SpawnLaserOrb(Vector2 givenPosition)
        {
            // Turn off movables, rangelimit, adjustable.
            LaserOrb currentLO = (LaserOrb)Enemy.Spawn(Enemy.EName.LaserOrb, givenPosition, parent.transform.parent, false, true, true, false, true);
            currentLO.health.healthStat.AddMod(healthMod);
            if (isUltimate)
            {
                // Ultimate orbs get attackTime 1 and attackCD 7.5, and do not roam.
                currentLO.attackTime = 1f;
                currentLO.attackCD = 7.5f;
                currentLO.allowRoam = false;
            }
            // Parented to bossObjects and tracked in orbList, so a chaos-form death clears them.
            currentLO.transform.SetParent(parent.bossObjects);
            orbList.Add(currentLO);
        }

        // Remove the orbs left from the previous cast.
        void CleanMinionList()
        {
            // Only orbs that still exist are flagged. The list is emptied either way, so each cast
            // tracks only its own orbs.
            foreach (LaserOrb item in orbList)
            {
                if (item != null)
                {
                    item.queueDead = true;
                }
            }

            orbList.Clear();
        }
    }
}
