/*
 * Drives the fire boss: it wires up the boss's child objects and fire wings, builds its state
 * machine and, in Start, the attack patterns that are picked by difficulty. Every frame it also
 * places the hair fire emitters according to hairOffsetMode. The nested state classes hold the
 * intro, idle, ready, hurt, death and outro behaviour and seven attack skills. Each state reaches
 * back through its parent to the boss's shared pieces (movement, animator, throw script, fire
 * wings, stage center), so one state's changes to them stay in place until that state, or another,
 * resets them. InitFSM creates the skill instances that InitAttackPatterns then groups into lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;
using static Chaos.AnimatorExtensions.AnimationExtension;
using static ChaosStopwatch;
using static Chaos.VectorExtensions.VectorExtension;

/// <summary>
/// A Boss subclass whose attack skills are the nested BossSkillState classes below, run by the
/// inherited FSM and attack-pattern fields it fills in.
/// </summary>
public class FireBoss : Boss
{
    #region Skill States
    /// <summary>
    /// Shared with the heel-drop state, which sets its throw height, flight time and falling
    /// threshold and subscribes to its landing event; InitComponents points it at the floor-contact
    /// child and at every collision layer.
    /// </summary>
    private ThrownItem throwScript;
    /// <summary>
    /// Each skill field holds the single instance registered in InitFSM, and InitAttackPatterns
    /// puts these same instances into several lists, so a pattern refers to a state rather than
    /// holding a copy.
    /// </summary>
    private BossSkillState comboState;
    private BossSkillState heelState;
    private BossSkillState vacuumState;
    private BossSkillState dashState;
    private BossSkillState lineState;
    private BossSkillState barrageState;
    private BossSkillState flareState;
    #endregion

    #region ObjectTransforms
    /// <summary>
    /// Filled in by InitComponents from fixed child paths; UpdateHairPosition moves the two
    /// emitters to follow the hair sprite every frame.
    /// </summary>
    private Transform hairSpriteTrans;
    private Transform hairEffectTrans;
    private GameObject hairSideEffectObj;
    /// <summary>
    /// The two sorters belong to the front emitter and its "FireSecondaryBlast" child; both get the
    /// same yValueOffset, -1.75 in mode 0 and 0 otherwise.
    /// </summary>
    private SortParticleLayer hairEffectSorter0;
    private SortParticleLayer hairEffectSorter1;
    private Transform hairSideSpriteTrans;
    private Transform hairSideEffectTrans;
    private GameObject hairEffectObj;
    #endregion

    #region ComponentObjects
    /// <summary>
    /// World-space offsets added to the hair sprite position; the X offset is multiplied by the
    /// boss's localScale.x so it flips with the sprite, and the rotation is applied with its sign
    /// flipped in mode 3.
    /// </summary>
    private Vector3 hairEffectYOffset;
    private Vector3 hairSideEffectYOffset;
    private Vector3 hairEffectXOffset;
    private Vector3 hairSideEffectRotation;

    /// <summary>
    /// Spawned under bossObjects in InitComponents and set to follow the boss; the ready, combo,
    /// flare and heel-drop states open it and the ready state hides it again.
    /// </summary>
    protected FireWings fireWings;
    #endregion

    #region CommonVariables
    /// <summary>
    /// Read every frame by UpdateHairPosition: 0 and 2 show the front emitter (0 also lowers its
    /// sort offset), any other value shows the side emitter, placed left for 1 and right for 3 once
    /// truncated to an int.
    /// </summary>
    public float hairOffsetMode = 2.0f;
    #endregion

    /// <summary>
    /// animFacingDirections of 4 is what the skill states pass to FaceTarget when they want
    /// four-way facing; their other FaceTarget calls pass 2.
    /// </summary>
    public override void Awake()
    {
        bossDisplayName = TextManager.GetUIText("enemyName-bossFire");
        animFacingDirections = 4;
        base.Awake();
    }

    #region Initializers
    /// <summary>
    /// Runs base setup first, then looks up children by fixed path names, so a renamed child in the
    /// prefab makes Find return null and the following GetComponent or gameObject access fail.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();
        throwScript = GetComponent<ThrownItem>();
        // The throw script is aimed at the floor contact object, which the skill states switch off
        // with ToggleFloorContact while the boss dashes or jumps.
        throwScript.layerMask = ChaosCollisions.layerAll;
        throwScript.floorContact = transform.Find("EnemyFloorContact").gameObject;

        #region ObjectTransforms
        // The front emitter's GameObject and both sorters are cached here so UpdateHairPosition
        // can toggle and re-sort them without further lookups.
        hairSpriteTrans = transform.Find("EnemySprite/HairSprite");
        hairEffectTrans = transform.Find("FireHairEmitter");
        hairEffectObj = hairEffectTrans.gameObject;
        hairEffectSorter0 = hairEffectTrans.GetComponent<SortParticleLayer>();
        hairEffectSorter1 = hairEffectTrans.Find("FireSecondaryBlast").GetComponent<SortParticleLayer>();
        hairSideEffectTrans = transform.Find("FireSideHairEmitter");
        hairSideEffectObj = hairSideEffectTrans.gameObject;
        #endregion

        #region ComponentObjects
        // Fixed offsets in world units used by UpdateHairPosition: the front emitter sits 0.25
        // above the hair sprite and the side emitter 0.5 above and 0.25 to one side.
        hairEffectYOffset = new Vector3(0f, 0.25f, 0f);
        hairSideEffectYOffset = new Vector3(0f, 0.5f, 0f);
        hairEffectXOffset = new Vector3(0.25f, 0f, 0f);
        hairSideEffectRotation = new Vector3(0f, 0f, 100f);

        // The wings follow the boss's transform 1.625 units higher; followTrans is set here
        // because the wings are parented under bossObjects rather than under the boss.
        fireWings = Globals.ChaosInst<FireWings>(FireWings.Prefab, bossObjects);
        fireWings.followTrans.followTransform = transform;
        fireWings.followTrans.followOffset = new Vector3(0f, 1.625f, 0f);
        #endregion
    }

    public override void InitAudio()
    {
        // Pitch range for the boss's sounds, from unchanged up to five percent higher.
        minPitch = 1.0f;
        maxPitch = 1.05f;

        // One of these three IDs is used for the hurt sound by the base Boss code.
        hurtAudioIDs = new string[] {
            "FireBossHurt0",
            "FireBossHurt1",
            "FireBossHurt2"
        };
    }

    /// <summary>
    /// Registers every state under the name that ChangeState and fsm.currentStateName use; the
    /// skill states are also kept in fields so InitAttackPatterns can list them.
    /// </summary>
    public override void InitFSM()
    {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";

        // "Idle" is the default, and the last call enters either "Intro" or the default depending
        // on transitionToIntro.
        fsm.AddState(new FireBossIntroState("Intro", fsm, this));
        fsm.AddState(new FireBossOutroState("Outro", fsm, this));
        fsm.AddState(new FireBossIdleState("Idle", fsm, this));

        fsm.AddState(new FireBossDeadState("Dead", fsm, this));
        // Ready and Hurt are also stored in the base class's bossReadyState and bossHurtState
        // fields.
        fsm.AddState(bossReadyState = new FireBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new FireBossHurtState("Hurt", fsm, this));

        // Skill States
        fsm.AddState(heelState = new FireBossHeelDropState("FireBossHeelDrop", fsm, this));
        fsm.AddState(lineState = new FireBossDragonLineState("FireBossDragonLine", fsm, this));

        fsm.AddState(comboState = new FireBossFireComboState("FireBossFireCombo", fsm, this));
        fsm.AddState(barrageState = new FireBossFireBarrageState("FireBossFireBarrage", fsm, this));
        fsm.AddState(flareState = new FireBossFlareFadeState("FireBossFlareFade", fsm, this));
        fsm.AddState(vacuumState = new FireBossVacuumExplosionState("FireBossVacuumExplosion", fsm, this));
        fsm.AddState(dashState = new FireBossFireDashState("FireBossFireDash", fsm, this));

        // FireBossHeelDropState derives from BossUltimateState, so this cast yields the same
        // heel-drop instance; it then serves both as a regular skill in the patterns and as the
        // boss's ultimate.
        bossUltimateState = heelState as BossUltimateState;
        
        // Config initial state
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName);
    }

    /// <summary>
    /// stageCenter is taken from myOrigin, which the dragon line, flare and meteor skills use as
    /// the arena middle; the patterns are built here, after InitFSM has filled the skill fields.
    /// </summary>
    public override void Start()
    {
        base.Start();
        stageCenter = myOrigin;
        InitAttackPatterns();
    }
    #endregion

    #region Supplementary Functions
    /// <summary>
    /// Builds three five-skill patterns, adds two more when CurrentDifficulty is above 0 and two
    /// more above 1, giving 3, 5 or 7 patterns; attackPatternCount is set to match.
    /// </summary>
    private void InitAttackPatterns()
    {
        attackPatternList = new List<List<BossSkillState>>();

        // Each inner list is an ordered sequence of skill state instances; the same instance can
        // appear in many lists and is entered again each time.
        attackPatternList.Add(new List<BossSkillState> {
            comboState,
            barrageState,
            lineState,
            flareState,
            dashState
        });

        attackPatternList.Add(new List<BossSkillState> {
            heelState,
            lineState,
            barrageState,
            vacuumState,
            flareState
        });

        attackPatternList.Add(new List<BossSkillState> {
            flareState,
            heelState,
            comboState,
            barrageState,
            dashState
        });

        // Hard Mode Patterns
        if (CurrentDifficulty > 0)
        {
            attackPatternList.Add(new List<BossSkillState> {
                vacuumState,
                lineState,
                barrageState,
                comboState,
                dashState
            });

            attackPatternList.Add(new List<BossSkillState> {
                barrageState,
                flareState,
                vacuumState,
                heelState,
                comboState
            });
        }

        // Super Hard Mode Patterns
        if (CurrentDifficulty > 1)
        {
            attackPatternList.Add(new List<BossSkillState> {
                dashState,
                flareState,
                comboState,
                heelState,
                lineState
            });

            attackPatternList.Add(new List<BossSkillState> {
                lineState,
                vacuumState,
                dashState,
                heelState,
                barrageState
            });
        }
        
        // Kept equal to the list size so code that picks a pattern by index stays in range.
        attackPatternCount = attackPatternList.Count;
    }

    /// <summary>
    /// Hair placement runs after base.Update so it uses the hair sprite position from this frame's
    /// movement.
    /// </summary>
    public override void Update()
    {
        base.Update();
        UpdateHairPosition();
    }

    /// <summary>
    /// Re-places and re-enables the hair emitters every frame; both are first put 0.25 above the
    /// hair sprite and the sort offsets reset to 0, so nothing from an earlier mode carries over.
    /// </summary>
    private void UpdateHairPosition()
    {
        hairEffectTrans.position = hairSpriteTrans.position + hairEffectYOffset;
        hairSideEffectTrans.position = hairSpriteTrans.position + hairEffectYOffset;
        hairEffectSorter0.yValueOffset = 0;
        hairEffectSorter1.yValueOffset = 0;
        // Truncation only matters for the switch: 1.5 fails the 0/2 test and then counts as case
        // 1, while values like 4 reach neither case and leave the side emitter at its default
        // spot.
        int offsetMode = (int)hairOffsetMode;

        // The test uses the float, so only exact 0 or 2 show the front emitter; the extra -1.75
        // sort offset applies in mode 0 alone.
        if (hairOffsetMode == 0 || hairOffsetMode == 2)
        {
            if (hairOffsetMode == 0)
            {
                hairEffectSorter0.yValueOffset = -1.75f;
                hairEffectSorter1.yValueOffset = -1.75f;
            }
            hairEffectObj.SetActive(true);
            hairSideEffectObj.SetActive(false);
        }
        else
        {
            // Example: with localScale.x = -1 in case 1, the side emitter lands at hair + (0.25,
            // 0.5, 0), the opposite side from the same case at scale 1.
            switch (offsetMode)
            {
                case 1:
                    hairSideEffectTrans.position = hairSpriteTrans.position + hairSideEffectYOffset - (hairEffectXOffset * transform.localScale.x);
                    hairSideEffectTrans.transform.localEulerAngles = hairSideEffectRotation;
                    break;
                case 3:
                    hairSideEffectTrans.position = hairSpriteTrans.position + hairSideEffectYOffset + (hairEffectXOffset * transform.localScale.x);
                    hairSideEffectTrans.transform.localEulerAngles = -hairSideEffectRotation;
                    break;
            }
            // Exactly one emitter is active in any branch, so switching modes swaps them within
            // one frame.
            hairSideEffectObj.SetActive(true);
            hairEffectObj.SetActive(false);
        }
    }
    
    /// <summary>
    /// Static so both the intro and outro states can call it at the boss's position: a 30-particle
    /// floor burst, a 70-particle dust ring, a blast sound and a camera shake.
    /// </summary>
    public static void PlaySpawnEffects(Vector3 spawnPos)
    {
        PoolManager.GetPoolItem<ParticleEffect>("FloorFlameBurstEffect").Emit(30, spawnPos);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, 0.5f, -1, -1, spawnPos);
        SoundManager.PlayAudioWithDistance("FireBlast", spawnPos);
        CameraController.ShakeCamera(1f);
    }
    #endregion

    #region Boss States
    /// <summary>
    /// Intro sequence: hidden for revealDelay, Idle for idleDelay, then StretchLeft, StretchRight,
    /// Squat and Idle, each started once the previous one has played; after that Update does
    /// nothing further.
    /// </summary>
    public class FireBossIntroState : BossIntroState
    {
        public new FireBoss parent;

        /// <summary>
        /// Flags are cleared in OnEnter so the sequence restarts from Hidden each time the state is
        /// entered.
        /// </summary>
        bool bossRevealed;
        bool idlePausePlayed;
        bool stretchLeftPlayed;
        bool stretchRightPlayed;
        bool squatPlayed;

        /// <summary>
        /// The stopwatches are created in OnEnter and after the reveal; Update tests IsRunning, so
        /// the idle one is only read once bossRevealed is true.
        /// </summary>
        ChaosQuickStopwatch revealStopwatch;
        ChaosQuickStopwatch idleStopwatch;

        float revealDelay = 0.2f;
        float idleDelay = 0.75f;
        
        public FireBossIntroState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Starts hidden with the spawn effects at the boss's position, then counts down 0.2
        /// seconds before the reveal.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            bossRevealed = false;
            idlePausePlayed = false;
            stretchLeftPlayed = false;
            stretchRightPlayed = false;
            squatPlayed = false;
            parent.anim.Play("Hidden", -1, 0f);
            
            PlaySpawnEffects(parent.transform.position);
            
            // Setting IsRunning starts the countdown; it reports false again once revealDelay has
            // elapsed, which is what Update waits for.
            revealStopwatch = new ChaosQuickStopwatch(revealDelay);
            revealStopwatch.IsRunning = true;
        }
        
        /// <summary>
        /// Each branch advances at most one step per frame, so a newly started animation is not
        /// tested in the same frame that started it.
        /// </summary>
        public override void Update()
        {
            if (!bossRevealed)
            {
                // When the reveal delay ends, Idle starts and the 0.75-second idle countdown
                // begins.
                if (!revealStopwatch.IsRunning)
                {
                    parent.anim.Play("Idle", -1, 0f);
                    idleStopwatch = new ChaosQuickStopwatch(idleDelay);
                    idleStopwatch.IsRunning = true;
                    bossRevealed = true;
                }
            }
            else
            {
                // The first stretch waits for the idle countdown; later steps wait on
                // anim.AnimPlayed instead of time.
                if (!idlePausePlayed)
                {
                    if (!idleStopwatch.IsRunning)
                    {
                        parent.anim.Play("StretchLeft", -1, 0f);
                        idlePausePlayed = true;
                    }
                }
                else
                {
                    // The flags are tested in this order, so the chain is StretchRight, then
                    // Squat, then Idle; once all three are set further AnimPlayed results are
                    // ignored.
                    if (parent.anim.AnimPlayed())
                    {
                        if (!stretchRightPlayed)
                        {
                            stretchRightPlayed = true;
                            parent.anim.Play("StretchRight", -1, 0f);
                        }
                        else if (!stretchLeftPlayed)
                        {
                            stretchLeftPlayed = true;
                            parent.anim.Play("Squat", -1, 0f);
                        }
                        else if (!squatPlayed)
                        {
                            squatPlayed = true;
                            parent.anim.Play("Idle", -1, 0f);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Plays a stomp, fires the spawn effects, then destroys the boss's GameObject after hideDelay;
    /// it is a plain State and calls no base OnEnter.
    /// </summary>
    public class FireBossOutroState : State<FireBoss>
    {
        /// <summary>
        /// frameSkipped makes the first Update after entry do nothing, so the stomp timing checks
        /// begin from the second frame.
        /// </summary>
        bool frameSkipped;
        bool stompPlayed;
        
        ChaosQuickStopwatch hideStopwatch;
        ChaosQuickStopwatch stompStopwatch;

        float stompDelay = 0.4f;
        float hideDelay = 0.2f;
        
        public FireBossOutroState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
        }

        /// <summary>
        /// Example timing: the 0.4-second stomp countdown holds the pose at frame 0 for its first
        /// 0.3 seconds, then at the last frame until it ends.
        /// </summary>
        public override void OnEnter()
        {
            frameSkipped = false;
            stompPlayed = false;
            parent.anim.Play("Stomp", -1, 0f);
            stompStopwatch = new ChaosQuickStopwatch(stompDelay);
            stompStopwatch.IsRunning = true;
        }

        public override void Update()
        {
            // Only the first Update takes this branch.
            if (!frameSkipped)
            {
                frameSkipped = true;
            }
            else
            {
                if (!stompPlayed)
                {
                    if(!stompStopwatch.IsRunning)
                    {
                        PlaySpawnEffects(parent.transform.position);
                        stompPlayed = true;
                        hideStopwatch = new ChaosQuickStopwatch(hideDelay);
                        hideStopwatch.IsRunning = true;
                    }
                    else
                    {
                        // Playing with normalized time 0 or 1 every frame pins the stomp on its
                        // first or last frame instead of letting it run, switching once 75 percent
                        // of stompDelay has passed.
                        if (stompStopwatch.TimePercentage > 0.75f)
                        {
                            parent.anim.Play("Stomp", -1, 1f);
                        }
                        else
                        {
                            parent.anim.Play("Stomp", -1, 0f);
                        }
                    }
                }
                else
                {
                    // After the effects, the 0.2-second hide countdown runs and then the whole
                    // boss GameObject, including this state machine, is destroyed.
                    if (!hideStopwatch.IsRunning)
                    {
                        if(parent.gameObject != null)
                        {
                            GameObject.Destroy(parent.gameObject);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Loops the three flex animations while notHurt holds, never repeating the one just played,
    /// and turns the boss to match any left or right stretch.
    /// </summary>
    public class FireBossIdleState : BossIdleState
    {
        public new FireBoss parent;
        /// <summary>
        /// Names are matched by substring in PlayAnimation, so "Left" and "Right" in a name also
        /// set the facing direction.
        /// </summary>
        string[] animNames = new string[] {
            "Squat",
            "StretchRight",
            "StretchLeft"
        };

        int animCount;
        int animIndex;
        string currentAnimName;
    
        /// <summary>
        /// Set on entry so the first Update skips the AnimPlayed check and a new flex is chosen
        /// from the second frame on.
        /// </summary>
        bool firstFrame;
    
        AudioSource flexAudio;
        
        public FireBossIdleState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            animCount = animNames.Length;
        }

        /// <summary>
        /// The first flex starts right away only when notHurt is true; otherwise Update keeps
        /// checking notHurt every frame.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (notHurt)
            {
                PlayAnimation();
            }
            firstFrame = true;
        }

        public override void Update()
        {
            base.Update();
            // A new flex begins when the current animation has played and the boss is not hurt.
            if (!firstFrame)
            {
                if (notHurt && parent.anim.AnimPlayed())
                {
                    PlayAnimation();
                }
            }
            else
            {
                firstFrame = false;
            }
        }
        
        /// <summary>
        /// Stops a flex sound still playing when the state is left, so it doesn't run into the next
        /// state.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (flexAudio != null)
            {
                flexAudio.Stop();
                flexAudio = null;
            }
        }

        void PlayAnimation()
        {
            // Random.Range with ints excludes the maximum, so the step is 1 or 2 of 3 and the
            // index always changes; from 0, a step of 2 gives index 2, "StretchLeft".
            animIndex = (animIndex + Random.Range(1, animCount)) % animCount;
            currentAnimName = animNames[animIndex];
            // "Squat" contains neither word, so it keeps whatever facing the boss already had.
            if (currentAnimName.Contains("Left"))
            {
                parent.isFacingRight = false;
                parent.facingDirection = FacingDirection.Left;
            }
            else if (currentAnimName.Contains("Right"))
            {
                parent.isFacingRight = true;
                parent.facingDirection = FacingDirection.Right;
            }
            parent.anim.PlayDirectional(currentAnimName);
            // Random.Range(0, 2) yields 0 or 1, choosing between "FireBossFlex0" and
            // "FireBossFlex1"; the source is kept so OnExit can stop it.
            flexAudio = SoundManager.PlayAudio("FireBossFlex" + Random.Range(0,2).ToString());
        }

    }

    /// <summary>
    /// Adds the fire wings to the base ready flair: they open with a fireball sound at the start
    /// and return to "Hidden" at the end.
    /// </summary>
    public class FireBossReadyState : BossReadyState
    {
        public new FireBoss parent;

        public FireBossReadyState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void PlayFlair()
        {
            base.PlayFlair();
            parent.fireWings.anim.Play("Open", -1, 0f);
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
        }
        
        public override void PlayEndFlair()
        {
            base.PlayEndFlair();
            parent.fireWings.anim.Play("Hidden", -1, 0f);
        }
    }

    public class FireBossHurtState : BossHurtState
    {
        public new FireBoss parent;

        public FireBossHurtState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
    }

    /// <summary>
    /// Same as the base death state, plus the fire boss achievement unlock on entry.
    /// </summary>
    public class FireBossDeadState : BossDeadState
    {
        public new FireBoss parent;

        public FireBossDeadState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            AchievementManager.UnlockAchievement(Achievement.DefeatFireBoss);
        }
    }
    #endregion

    #region Skill States
    /// <summary>
    /// Skill class for Fire Combo boss ability.
    /// 
    /// Boss State Parent Class is BossSkillState.
    /// </summary>
    public class FireBossFireComboState : BossSkillState
    {
        /// <summary>
        /// chasing is true from entry until MoveToTarget reports true; the combo strikes, counted
        /// by comboCounter against maxComboCount, only run after that.
        /// </summary>
        public new FireBoss parent;
        bool chasing;
        int comboStopwatchID;
        float comboInterval;
        int comboCounter;
        bool switchAnim;
        FireBurst currentFB;
        Vector2 currentPosition;
        
        /// <summary>
        /// The boss chases at 32 and lunges at 20 during each 0.1-second moveStopwatch window after
        /// a strike.
        /// </summary>
        float chaseMoveSpeed = 32f;
        float atkMoveSpeed = 20f;
        ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.1f);
        
        int maxComboCount = 3;
        string roundAnimStr = "RoundhouseKick";
        string spinAnimStr = "SpinKick";

        /// <summary>
        /// Paces the fire trail while chasing: each time this 0.0625-second stopwatch stops,
        /// FixedUpdate restarts it and emits one more burst and sound.
        /// </summary>
        ChaosQuickStopwatch effectStopwatch = new ChaosQuickStopwatch(0.0625f); 
        
        public FireBossFireComboState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
        }

        /// <summary>
        /// Floor contact goes off for the whole skill and OnExit turns it back on; comboInterval is
        /// half the windup, so with windupTime W strikes are spaced W/2 apart.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            parent.movement.EndMovement();
            parent.ToggleFloorContact(false);

            windupTime = StdWindupTime;
            comboInterval = windupTime * 0.5f;
            comboCounter = 0;
            chasing = true;
            switchAnim = true;

            // One FireBurst instance is made per entry and reused for every trail emission during
            // the chase.
            currentFB = this.ChaosInst<FireBurst>(FireBurst.Prefab);
            currentFB.SetSortLayer("Effect");
        }
        
        /// <summary>
        /// Chase steering runs here because MoveToTarget is physics-step movement; the lunge after
        /// each strike also runs here while moveStopwatch is running.
        /// </summary>
        public override void FixedUpdate()
        {
            if (chasing)
            {
                if(parent.closestTargetInfo.transform != null)
                {
                    parent.FaceTarget(parent.closestTargetInfo.transform.position, parent.animFacingDirections);
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection, -1, 0.5f);
                    currentPosition = parent.transform.position;

                    // When MoveToTarget reports true the chase ends: the move vector is fixed
                    // toward the target, the boss stops and slides, and the combo stopwatch begins
                    // with a 0.75W delay, W/2 interval and a count of 4.
                    if (parent.movement.MoveToTarget(parent.closestTargetInfo.transform.position, 2, chaseMoveSpeed))
                    {
                        chasing = false;
                        parent.movement.moveVector = UpdateTargetVector(false, true);
                        parent.movement.EndMovement();
                        parent.FaceTarget(currentPosition + targetVector, 2);
                        parent.anim.Play("Slide");
                        comboStopwatchID = Begin(windupTime * 0.75f, true, comboInterval, maxComboCount + 1);
                        parent.PlayFireEffect(currentPosition);
                        parent.fireWings.anim.Play("Open");
                    }

                    // This is still inside the chasing branch, so the frame the chase ends can
                    // emit one last burst; the burst sits 1.5 units along the move vector, rotated
                    // to face back along it.
                    if (!effectStopwatch.IsRunning)
                    {
                        effectStopwatch.IsRunning = true;
                        SoundManager.PlayAudioWithDistance("FireArcEnd", currentPosition);
                        currentFB.EmitSingle(5, parent.attackOriginTrans.position + ((Vector3)parent.movement.moveVector * 1.5f), null, Globals.GetRotationVector(-parent.movement.moveVector));
                    }
                }
            }

            if (moveStopwatch.IsRunning)
            {
                parent.movement.MoveToMoveVector(atkMoveSpeed);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }

        /// <summary>
        /// Returns while chasing, because comboStopwatchID is only assigned when the chase ends.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (chasing)
            {
                return;
            }

            switch (CheckInterval(comboStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // After three strikes comboCounter equals 3, so a further Ready tick reverses
                    // the move vector and pushes the boss back along it instead of striking.
                    if (comboCounter == maxComboCount)
                    {
                        parent.movement.moveVector *= -1f;
                        parent.movement.MoveToMoveVector(atkMoveSpeed);
                    }
                    else
                    {
                        // The third strike plays "FireBlast" (counter 2 before the increment); the
                        // first two play "FlameStrikeBasic".
                        SoundManager.PlayAudioWithDistance(comboCounter == maxComboCount - 1 ? "FireBlast" : "FlameStrikeBasic", parent.transform.position);
                        parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
                        // Strikes alternate roundhouse and spin kick, starting with the
                        // roundhouse, each from 55 percent into the clip.
                        parent.anim.Play(switchAnim ? roundAnimStr : spinAnimStr, -1, 0.55f);
                        switchAnim = !switchAnim;
                        ++comboCounter;
                        CreateFlameCombo();
                        moveStopwatch.IsRunning = true;
                        CameraController.ShakeCamera(0.5f);
                    }
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// Called after comboCounter is incremented, so the swing's attack info gets 1, 2 or 3, and
        /// only the third strike, where the count equals maxComboCount, adds an explosion one
        /// target-vector length ahead.
        /// </summary>
        private void CreateFlameCombo()
        {
            var swing = this.ChaosInst<FlameSwing>(FlameSwing.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector));
            swing.attack.SetAttackInfo(parent.skillCategory, skillID, comboCounter);
            swing.attack.knockbackOverwriteVector = targetVector;

            if (comboCounter == maxComboCount)
            {
                FireExplosion.SpawnExplosion((Vector2)parent.attackOriginTrans.position + targetVector, 1f, 1, 80, 100);
            }
        }
    }

    /// <summary>
    /// Skill class for Vacuum Explosion boss ability.
    /// 
    /// Boss State Parent Class is BossSkillState.
    /// </summary>
    public class FireBossVacuumExplosionState : BossSkillState
    {
        /// <summary>
        /// Stomps through a windup, then drops a fuse explosion on the nearest target and four more
        /// in a ring around it.
        /// </summary>
        public new FireBoss parent;
        
        private VacuumExplosion currentVS;
        
        private Vector2 spawnPosition;

        /// <summary>
        /// A ring of 8 slots stepped by 2 yields four explosions 5 units from the target.
        /// </summary>
        private float spawnDistance = 5f;
        private int totalPosition = 8;
        private int countOffset = 2;
        
        public FireBossVacuumExplosionState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();

            windupTime = StdWindupTime;
            windupStopwatchID = Begin(windupTime);

            // Exit time is twice the standard, longer than the windup.
            exitTime = StdExitTime * 2;

            parent.anim.Play("Stomp");
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Stomp");
        }

        /// <summary>
        /// The base ExecuteSkill runs before the target check, so a missing target skips only the
        /// explosions, sound and effects.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            
            if(parent.UpdateTargetInfo() == null)
            {
                return;
            }

            spawnPosition = parent.closestTargetInfo.position;
            
            CreateVacuumExplosion(spawnPosition);
            // A coin flip picks the even slots 0,2,4,6 or the odd slots 1,3,5,7 of the 8-slot
            // circle from GetCirclePositionVector.
            var axisOffset = Random.value < 0.5f ? 0 : 1;
            for(var i = axisOffset; i < totalPosition; i += countOffset)
            {
                CreateVacuumExplosion(spawnPosition + spawnDistance * Globals.GetCirclePositionVector(totalPosition, i));
            }

            SoundManager.PlayAudioWithDistance("EarthExplosion", parent.transform.position);

            parent.anim.Play("Stomp", -1, 0.5f);

            parent.PlayFireEffect(parent.transform.position);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, 0.5f, -1, -1, parent.transform.position);
        }

        private void CreateVacuumExplosion(Vector2 givenPosition)
        {
            // Position is passed through Randomize before spawning; each explosion waits twice the
            // windup, then fuses for one windup.
            currentVS = this.ChaosInst<VacuumExplosion>(VacuumExplosion.Prefab, givenPosition.Randomize(1f, 1.5f, 1f));
            currentVS.attack.SetAttackInfo(parent.skillCategory, skillID, 1);

            currentVS.delayDuration = windupTime * 2;
            currentVS.fuseDuration = windupTime;
        }
    }

    /// <summary>
    /// Three dashes toward the target, each followed by a slide and a fire burst; the burst after
    /// the third dash hands over to the base ExecuteSkill.
    /// </summary>
    public class FireBossFireDashState : BossSkillState
    {
        public new FireBoss parent;
        /// <summary>
        /// Stat mods are built once with priority 10 and OverrideWithMods, then added to the
        /// movement's dash stats on entry and removed on exit.
        /// </summary>
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        
        private int dashCounter;
        private bool dashStarted;
        private bool isDashing;

        private Attack burstAttack;
        private Vector3 fireRotationVector;

        private int maxDashCount = 3;
        private float dashSpeed = 32f;
        private float dashDuration = 0.25f;

        public FireBossFireDashState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            dashSpeedMod = new NumVarStatMod(newName, dashSpeed, 10, VarStatModType.OverrideWithMods, false);
            dashDurationMod = new NumVarStatMod(newName, dashDuration, 10, VarStatModType.OverrideWithMods, false);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Dash" + parent.facingDirection);

            // modValue is reset before AddMod so the dash speed and duration stats get this
            // state's values on every entry.
            dashSpeedMod.modValue = dashSpeed;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);

            dashDurationMod.modValue = dashDuration;
            parent.movement.dashDurationStat.AddMod(dashDurationMod);

            parent.ToggleFloorContact(false);

            // Windup is 1.25 times the standard; later dashes reuse half of it.
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = Begin(windupTime);
            dashCounter = 0;
            dashStarted = false;
            isDashing = false;
        }

        /// <summary>
        /// DashToTarget runs each physics step and reports true when the dash is over, which clears
        /// isDashing and lets ExecuteSkill continue.
        /// </summary>
        public override void FixedUpdate()
        {
            if (isDashing)
            {
                isDashing = !parent.movement.DashToTarget(ignoreWalls:true);
            }
        }

        /// <summary>
        /// Fire is emitted every windup frame using fireRotationVector, which is refreshed whenever
        /// UpdateTargetVector runs; the first dash shows the directional dash pose, later ones the
        /// slide.
        /// </summary>
        public override void WindupUpdate()
        {
            PoolManager.GetPoolItem<FireBurst>().EmitDouble(1, parent.transform.position, null, fireRotationVector);
            if (!isDashing)
            {
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
                if (dashCounter == 0)
                {
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection);
                }
                else
                {
                    parent.anim.Play("Slide");
                }
            }
        }

        /// <summary>
        /// ExecuteSkill alternates two phases, dash and burst, using dashStarted, and does nothing
        /// while a dash is under way.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (isDashing)
            {
                return;
            }

            // Burst phase: slide on at half dash speed (16), spawn the fire burst, then either
            // retarget and start a half-length windup or, after the third dash, call the base
            // ExecuteSkill.
            if (dashStarted)
            {
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
                parent.anim.Play("Slide");
                parent.movement.MoveToMoveVector(dashSpeed * 0.5f);
                CreateFireBurst(parent.transform.position);

                // dashCounter is incremented when each dash starts, so it reads 1 or 2 after the
                // first two bursts and 3 after the last.
                if (dashCounter < maxDashCount)
                {
                    dashStarted = false;
                    UpdateTargetVector(true);
                    windupStopwatchID = Begin(windupTime * 0.5f);
                }
                else
                {
                    base.ExecuteSkill();
                }
            }
            else
            {
                // Dash phase: UpdateMovementVars sets the dash direction and timer, and a 12-piece
                // fire trail is laid with 0.025 seconds between pieces.
                dashStarted = true;
                isDashing = true;
                UpdateMovementVars();
                parent.CreateFireTrail(12, 0.025f);
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections);
                parent.anim.PlayDirectional("Dash" + parent.facingDirection, -1, 0.5f);
            }
        }

        /// <summary>
        /// Undoes everything OnEnter set up: movement stopped, both stat mods removed and floor
        /// contact restored.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.ToggleFloorContact(true);
        }

        /// <summary>
        /// Keeps fireRotationVector pointing opposite the latest target vector so the windup fire
        /// trails behind the boss.
        /// </summary>
        public override Vector2 UpdateTargetVector(bool updateInfo = false, bool updateTranform = false)
        {
            targetVector = base.UpdateTargetVector(updateInfo, updateTranform);
            fireRotationVector = Globals.GetRotationVector(-targetVector);
            return targetVector;
        }

        /// <summary>
        /// Retargets with fresh info and copies the direction into both move and dash vectors
        /// before the dash timer starts.
        /// </summary>
        private void UpdateMovementVars()
        {
            UpdateTargetVector(true);

            parent.movement.moveVector = targetVector;
            parent.movement.dashVector = targetVector;
            parent.movement.dashTimer = dashDuration;

            ++dashCounter;
        }

        /// <summary>
        /// A circle attack scaled to 4 units lives for 0.125 seconds at the boss's position, with
        /// explosion, sound and a large burn mark for 2 seconds.
        /// </summary>
        private void CreateFireBurst(Vector2 givenPosition)
        {
            burstAttack = this.ChaosInst<Attack>(Attack.CirclePrefab, givenPosition);
            burstAttack.transform.localScale = Vector3.one * 4;
            burstAttack.SetAttackInfo(parent.skillCategory, skillID, 1);
            // Removing the handler before adding it keeps OnTargetHit registered just once on this
            // attack.
            burstAttack.entityCollisionEventHandlers -= OnTargetHit;
            burstAttack.entityCollisionEventHandlers += OnTargetHit;

            parent.PlayFireEffect(givenPosition);

            FireExplosion.SpawnExplosion(givenPosition, 2f, 1, 40, 50);

            SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);

            PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect").Activate(givenPosition, BurnMark.BurnMarkType.Large, 2f);

            GameObject.Destroy(burstAttack.gameObject, 0.125f);
        }

        #region Attack Delegates
        /// <summary>
        /// Only a hit on a Player counts; it calls the base ExecuteSkill directly, skipping this
        /// class's dash and burst logic.
        /// </summary>
        void OnTargetHit(Entity givenEntity)
        {
            if (givenEntity == null || !(givenEntity is Player))
            {
                return;
            }
            
            base.ExecuteSkill();

        }
        #endregion
    }

    /// <summary>
    /// Skill class for Dragon Line boss ability.
    /// 
    /// Boss State Parent Class is BossSkillState.
    /// </summary>
    public class FireBossDragonLineState : BossSkillState
    {
        /// <summary>
        /// Teleports the boss to one edge of the stage, warns along a line through the stage
        /// center, sweeps the boss across it and fires alternating fans of fire arcs.
        /// </summary>
        Vector2 warningPosition;
        Vector2 startPosition;
        Vector2 endPosition;
        int lerpStopwatchID;
        bool isLerping;
        FireArc currentFA;
        Vector2 spawnPosition;
        Vector2 secondaryOffset;
        int shotCount = 10;
        float shotInterval = 0.1f;
        int shotStopwatchID;
        bool shotArc;
        bool shotStarted;
        float travelDistance = 10f;
        int totalIntDistance = 20;
        float arcSpeed;
        float arcTime;

        /// <summary>
        /// These three are read in PlayAnim status 2 for the end pose; the constructor sets a
        /// non-directional "Slide" from time 0.
        /// </summary>
        protected string slideAnimName;
        protected float slideAnimTime;
        protected bool slideAnimDirectional;

        /// <summary>
        /// Takes a plain Boss and declares no FireBoss parent, so it only uses members reached
        /// through the base parent type.
        /// </summary>
        public FireBossDragonLineState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
        {
            slideAnimName = "Slide";
            slideAnimTime = 0f;
            slideAnimDirectional = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The line runs through stageCenter toward the nearest target; example: center (0,0)
            // and target (3,4) give targetVector (0.6,0.8).
            targetVector = ((Vector2)parent.closestTargetInfo.position - parent.stageCenter).normalized;

            // The perpendicular offset, 0.75 long, spaces the five arcs of a volley side by side.
            secondaryOffset = Globals.GetPerpendicular(targetVector) * 0.75f;
            spawnPosition = parent.stageCenter + Vector2.up - (targetVector * 12) - (secondaryOffset * 2);
            // Start and end are 10 units either side of the center, so the sweep covers 20 units;
            // spawnPosition for the arcs is 12 behind the center, one unit up and two offsets to
            // the side.
            startPosition = parent.stageCenter - (targetVector * travelDistance);
            endPosition = parent.stageCenter + (targetVector * travelDistance);
            
            parent.PlayFireEffect(parent.transform.position);
            parent.PlayFireEffect(startPosition);

            parent.transform.position = startPosition;
            parent.movement.moveVector = targetVector;
            parent.FaceTarget(endPosition, parent.animFacingDirections);
            PlayAnim(0);

            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position);

            var currentFB = PoolManager.GetPoolItem<FireBurst>();

            // Marks 20 points one unit apart from the start; with targetVector (1,0) and center
            // (0,0) they run from x = -10 to x = 9.
            for(var i = 0; i < totalIntDistance; ++i)
            {
                warningPosition = startPosition + (targetVector * i);
                currentFB.EmitSingle(1, warningPosition);
                PoolManager.GetPoolItem<BurnMark>().Activate(warningPosition, BurnMark.BurnMarkType.Small, 0.5f);
            }
            

            // The windup uses StdExitTime, not StdWindupTime, and the same windupTime later sets
            // how long the sweep lasts.
            windupTime = StdExitTime * 0.75f;
            windupStopwatchID = Begin(windupTime);

            exitTime = StdExitTime * 2;
            shotStarted = false;

            parent.ToggleFloorContact(false);
            // Mathf.Lerp clamps currentDiffValue to 0..1, so arc speed runs 28 to 32 and arc fly
            // time 1 to 0.8 as difficulty rises.
            arcSpeed = Mathf.Lerp(28f, 32f, currentDiffValue);
            arcTime = Mathf.Lerp(1f, 0.8f, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            if (!shotStarted)
            {
                PlayAnim(0);
            }
        }
        
        /// <summary>
        /// The first call starts the volley stopwatch (10 ticks, 0.1 seconds apart, no delay), the
        /// sweep over windupTime and a 20-piece fire trail timed to match.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!shotStarted)
            {
                shotStarted = true;
                shotStopwatchID = Begin(0f, true, shotInterval, shotCount);

                lerpStopwatchID = Begin(windupTime);
                isLerping = true;

                parent.CreateFireTrail(totalIntDistance, windupTime / totalIntDistance);

                CameraController.ShakeCamera(0.6f);
            }

            switch (CheckInterval(shotStopwatchID))
            {
                case StopwatchState.Running:

                    break;
                case StopwatchState.Ready:
                    // shotArc flips before each volley, so volleys alternate sides; it is not
                    // reset on entry, so the starting side follows the previous use.
                    shotArc = !shotArc;
                    CreateFireArcs(spawnPosition, targetVector, shotArc);
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// Moves the boss by setting its position directly from the sweep stopwatch's completion
        /// fraction, independent of movement speed.
        /// </summary>
        public override void FixedUpdate()
        {
            if (!isLerping)
            {
                return;
            }
            
            parent.transform.position = Vector2.Lerp(startPosition, endPosition, ChaosStopwatch.GetTimePercentage(lerpStopwatchID));
            PlayAnim(1);

            // When the sweep stopwatch finishes the boss is stopped at the end point, turned along
            // the line and shown in the end pose, with a camera shake.
            if (ChaosStopwatch.Check(lerpStopwatchID))
            {
                isLerping = false;
                parent.movement.MoveToMoveVector(0f);
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
                PlayAnim(2);
                CameraController.ShakeCamera(1f);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }

        #region Attack Spawners

        /// <summary>
        /// Status 0 is the dash pose from its start, 1 the dash pose held at its last frame, and 2
        /// the configurable end pose.
        /// </summary>
        public virtual void PlayAnim(int givenStatus)
        {
            switch (givenStatus)
            {
                case 0:
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection);
                    break;
                case 1:
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection, -1, 1f);
                    break;
                case 2:
                    if (slideAnimDirectional)
                    {
                        parent.anim.PlayDirectional(slideAnimName + parent.facingDirection, -1, slideAnimTime);
                    }
                    else
                    {
                        parent.anim.Play(slideAnimName, -1, slideAnimTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// Spawns five arcs stepped 0.75 apart sideways from the spawn position, all flying along
        /// the line and passing through walls.
        /// </summary>
        private void CreateFireArcs(Vector2 givenPosition, Vector2 givenVector, bool givenArc)
        {
            float finalOffset = givenArc ? -0.25f : 0.25f;

            for (var i = 0; i < 5; ++i)
            {
                currentFA = this.ChaosInst<FireArc>(FireArc.Prefab, givenPosition + secondaryOffset * i, Globals.GetRotationQuaternion(givenVector));
                currentFA.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
                currentFA.targetVector = givenVector;
                currentFA.positiveApproach = givenArc;
                // A positive arc shrinks the range by 0.25 per arc (5, 4.75, 4.5, 4.25, 4); a
                // negative one grows it (5 up to 6).
                currentFA.arcRange = 5 + (i * finalOffset);
                // Speeds climb in steps of 2 across the fan, in reverse order on the other side;
                // at arcSpeed 28 a positive arc gives 28, 30, 32, 34, 36.
                currentFA.moveSpeed = arcSpeed + ((givenArc ? i : (4 - i)) * 2);
                currentFA.flyTime = arcTime;
                currentFA.attackBox.knockbackOverwriteVector = givenVector;
                currentFA.goThroughWalls = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Skill class for Fire Barrage boss ability.
    /// 
    /// Boss State Parent Class is BossSkillState.
    /// </summary>
    public class FireBossFireBarrageState : BossSkillState
    {
        /// <summary>
        /// Forms five still fireballs in a fan in front of the boss, holds them through the windup,
        /// then launches them one by one from the center outward.
        /// </summary>
        public new FireBoss parent;
        Vector2 currentPosition;
        private float spawnRange = 3;
        private int spawnCount = 5;
        private int counter;
        private int totalCount;
        private int halfCount;

        Transform fbContainer;
        Fireball currentFB;
        List<Fireball> fbList = new List<Fireball>();

        private float fireballSpeed = 32f;
        int barrageStopwatchID;

        /// <summary>
        /// fbList indices 0..4 match fan positions -2..2, so this order fires the center first,
        /// then alternates outward; its five entries match the barrage stopwatch count of
        /// spawnCount.
        /// </summary>
        private int[] fireSequence = new int[] { 2, 1, 3, 0, 4 };

        public FireBossFireBarrageState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Clears the previous volley's list, builds the fan inside a container and starts a
        /// stopwatch that gives five launch ticks a quarter windup apart after the windup.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Point" + parent.facingDirection);

            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = Begin(windupTime);

            exitTime = StdExitTime * 1.25f;

            fbList.Clear();

            // The container is created once and reused on later entries, then placed under
            // bossObjects.
            if (fbContainer == null)
            {
                fbContainer = new GameObject().transform;
            }
            fbContainer.SetParent(parent.bossObjects);

            // totalCount 10 makes circle slots 36 degrees apart; halfCount is (int)2.5 = 2, so the
            // loop runs -2..2 and yields five fireballs at radius 3.
            totalCount = spawnCount * 2;
            halfCount = (int)(spawnCount * 0.5f);
            currentPosition = parent.attackOriginTrans.position;
            for (var i = -halfCount; i <= halfCount; ++i)
            {
                currentFB = CreateFireball(currentPosition, targetVector);
                currentFB.transform.localPosition = spawnRange * Globals.GetCirclePositionVector(totalCount, i);
                fbList.Add(currentFB);
            }
            SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position);
            // The fireballs are children of the container, so setting its position and rotation
            // here moves and turns the whole fan: centered one unit behind the attack origin and
            // rotated toward the target.
            fbContainer.transform.position = currentPosition - targetVector;
            fbContainer.localEulerAngles = Globals.GetRotationVector(targetVector);
            CameraController.ShakeCamera(0.5f);
            barrageStopwatchID = Begin(windupTime, true, windupTime * 0.25f, spawnCount);
            counter = 0;
        }

        /// <summary>
        /// Calls RefreshFlightTime on every held fireball each windup frame, while they sit still
        /// with speed 0.
        /// </summary>
        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional("Point" + parent.facingDirection);
            foreach (var givenFB in fbList)
            {
                givenFB.RefreshFlightTime();
            }
        }

        public override void ExecuteSkill()
        {
            parent.anim.PlayDirectional("Point" + parent.facingDirection, -1, 0.5f);
            switch (CheckInterval(barrageStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // counter picks the next fan slot from fireSequence and rises once per Ready
                    // tick.
                    ShootFireball(fbList[fireSequence[counter]]);
                    SoundManager.PlayAudioWithDistance("FireballCast", parent.transform.position);
                    CameraController.ShakeCamera(0.3f);
                    ++counter;
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// Each fireball starts motionless with its attack box off, so it cannot hit anything until
        /// ShootFireball arms it.
        /// </summary>
        private Fireball CreateFireball(Vector2 givenPosition, Vector2 givenVector)
        {
            currentFB = this.ChaosInst<Fireball>(Fireball.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector), fbContainer);
            currentFB.parentObject = parent.gameObject;
            currentFB.parentEntity = parent;
            currentFB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentFB.attackBox.gameObject.SetActive(false);
            currentFB.moveVector = givenVector;
            currentFB.moveSpeed = 0.0f;
            currentFB.flyTime = 1f;
            currentFB.goThroughWalls = true;
            return currentFB;
        }

        /// <summary>
        /// Skips a slot whose fireball is already gone; otherwise it gives the ball speed 32, moves
        /// it out of the container, arms its attack box and lets it ignore walls for 0.125 seconds.
        /// </summary>
        private void ShootFireball(Fireball givenFB)
        {
            if(givenFB == null)
            {
                return;
            }
            
            givenFB.moveSpeed = fireballSpeed;

            // Reparenting to bossObjects detaches the ball from the fan container while it flies.
            givenFB.transform.SetParent(parent.bossObjects);
            givenFB.attackBox.gameObject.SetActive(true);
            givenFB.SetTimedIgnoreWalls(0.125f);

            FireExplosion.SpawnExplosion(givenFB.transform.position, 1f);
        }
    }

    /// <summary>
    /// Skill class for Fire Flare boss ability.
    /// 
    /// Boss State Parent Class is BossSkillState.
    /// </summary>
    public class FireBossFlareFadeState : BossSkillState
    {
        /// <summary>
        /// Dashes away along a computed line, then throws five homing fire shurikens around the
        /// target direction and recoils backward.
        /// </summary>
        public new FireBoss parent;
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        private bool dashStarted;
        private bool isDashing;
        
        private Vector2 perpendVector;

        private float flareSpeed;
        private float flareBias;

        private float dashSpeed = 32f;
        private float dashDuration = 0.125f;
        private float homingDuration = 0.5f;

        public FireBossFlareFadeState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            dashSpeedMod = new NumVarStatMod(newName, dashSpeed, 10, VarStatModType.OverrideWithMods, false);
            dashDurationMod = new NumVarStatMod(newName, dashDuration, 10, VarStatModType.OverrideWithMods, false);
        }

        /// <summary>
        /// Both dash stat mods are reset and added as in the fire dash state; here the dash lasts
        /// 0.125 seconds.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            
            // 2c - t - b points from the midpoint of target t and boss b toward stage center c;
            // example: c (0,0), t (3,0), b (1,0) gives (-4,0), normalized (-1,0).
            targetVector = (2f * (Vector3)parent.stageCenter - parent.closestTargetInfo.position - parent.transform.position).normalized;
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = Begin(windupTime);
            exitTime = StdExitTime * 2;

            dashSpeedMod.modValue = dashSpeed;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);

            dashDurationMod.modValue = dashDuration;
            parent.movement.dashDurationStat.AddMod(dashDurationMod);

            parent.ToggleFloorContact(false);

            dashStarted = false;

            // With the clamped difficulty value, shuriken speed runs 8 to 12 and homing bias 5 to
            // 7.
            flareSpeed = Mathf.Lerp(8f, 12f, currentDiffValue);
            flareBias = Mathf.Lerp(5f, 7f, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }

        /// <summary>
        /// The first call starts the dash and returns; after the dash ends, the next call throws
        /// the shurikens and calls the base ExecuteSkill.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (isDashing)
            {
                return;
            }

            if (dashStarted)
            {
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
                parent.fireWings.anim.Play("Open");

                targetVector = UpdateTargetVector(true);
                perpendVector = Globals.GetPerpendicular(targetVector);

                // Five shurikens: straight at the target, both perpendiculars and the two
                // 45-degree diagonals between them.
                CreateFlare(targetVector);
                CreateFlare(perpendVector);
                CreateFlare(- perpendVector);
                CreateFlare((targetVector + perpendVector).normalized);
                CreateFlare((targetVector - perpendVector).normalized);

                // After the throw the boss is pushed away from the target at speed 20.
                parent.movement.moveVector = -targetVector;
                parent.movement.MoveToMoveVector(20f);

                parent.PlayFireEffect(parent.transform.position);

                base.ExecuteSkill();
            }
            else
            {
                dashStarted = true;
                isDashing = true;
                parent.movement.dashVector = targetVector;
                parent.movement.dashTimer = dashDuration;

                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections);
                // Trail length comes from the dash distance: (int)(32 × 0.125) = 4 pieces, 0.03
                // seconds apart.
                parent.CreateFireTrail((int)(dashSpeed * dashDuration), 0.03f);
            }
        }

        public override void FixedUpdate()
        {
            if (isDashing)
            {
                isDashing = !parent.movement.DashToTarget(ignoreWalls:true);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.ToggleFloorContact(true);
        }
        
        /// <summary>
        /// Each shuriken starts one unit out along its direction, ignores walls for 0.5 seconds,
        /// flies for 3 seconds and homes for 0.5 seconds.
        /// </summary>
        void CreateFlare(Vector2 givenVector)
        {
            FireShuriken currentFS = this.ChaosInst<FireShuriken>(FireShuriken.Prefab, parent.attackOriginTrans.position + (Vector3)givenVector);
            currentFS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentFS.SetTimedIgnoreWalls(0.5f);
            currentFS.moveVector = givenVector;
            currentFS.flyTime = 3f;
            currentFS.moveSpeed = flareSpeed;
            currentFS.homingBias = flareBias;
            currentFS.homingDuration = homingDuration;
            
            // The homing target is set only when target info and its hurt box both exist.
            if(parent.closestTargetInfo != null && parent.closestTargetInfo.hurtBoxTransform != null)
            {
                currentFS.targetTrans = parent.closestTargetInfo.hurtBoxTransform;
            }
        }
    }

    /// <summary>
    /// Skill class for Heel Drop boss ability.
    /// 
    /// Boss State Parent Class is BossUltimateState.
    /// </summary>
    public class FireBossHeelDropState : BossUltimateState
    {
        /// <summary>
        /// Jumps with the shared throw script and lands near the target with three combustion
        /// waves, or, as the ultimate, lands at stage center and starts a meteor rain.
        /// </summary>
        public new FireBoss parent;
        bool jumpStarted;
        bool fallStarted;
        Vector2 targetLocation;
        Vector2 currentPosition;
        Vector2 perpendVector;
        /// <summary>
        /// True while the meteor rain coroutine runs; it holds off ExitTransition, and clearing it
        /// stops the coroutine loop.
        /// </summary>
        bool ultIsActive;

        /// <summary>
        /// Subscribes OnLanding to the throw script once, for the state object's lifetime, so it
        /// runs on every landing of the boss's throw script.
        /// </summary>
        public FireBossHeelDropState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            powerUpTrans = parent.spriteRenderer.transform;
            parent.throwScript.isFallingThreshold = 0.75f;
            parent.throwScript.onLandingEventHandlers += OnLanding;
        }

        /// <summary>
        /// The hurt box and floor contact are switched off for the jump; HasLanded switches them
        /// back on at landing and again on exit.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
            parent.anim.Play("Slide");

            windupTime = StdWindupTime;
            windupStopwatchID = Begin(windupTime * 0.75f);

            exitTime = StdExitTime * 1.75f;

            parent.movement.moveVector = targetVector;
            parent.hurtBoxTransform.gameObject.SetActive(false);
            parent.ToggleFloorContact(false);

            jumpStarted = false;
            fallStarted = false;
        }
        
        /// <summary>
        /// First call launches the jump; while the throw runs it holds the heel pose; once
        /// throwComplete is true it calls the base ExecuteSkill.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!jumpStarted)
            {
                jumpStarted = true;

                StartJump();
            }
            else if (!parent.throwScript.throwComplete)
            {
                parent.anim.Play("Heel");
                if (!fallStarted && parent.throwScript.isFalling)
                {
                    fallStarted = true;
                }
            }
            else
            {
                parent.anim.Play("Heel", -1, 0.5f);
                base.ExecuteSkill();
            }
        }

        /// <summary>
        /// Blocks the base exit transition while meteors are still falling.
        /// </summary>
        public override void ExitTransition()
        {
            if (!ultIsActive)
            {
                base.ExitTransition();
            }
        }

        /// <summary>
        /// OnExit calls HasLanded as well, so the sprite layer, hurt box and floor contact are
        /// restored even if the state ends mid-air; it also clears ultIsActive.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            HasLanded();
            ultIsActive = false;
        }
        
        /// <summary>
        /// Moves the sprite to the "Effect" sorting layer for the jump; HasLanded returns it to
        /// "Actor".
        /// </summary>
        void StartJump()
        {
            parent.spriteRenderer.sortingLayerName = "Effect";

            parent.anim.Play("Heel");
            SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position);
            parent.PlayFireEffect(parent.transform.position);
            UpdateTargetVector(false, true);

            if (isUltimate)
            {
                targetLocation = parent.stageCenter;
                parent.throwScript.throwHeight = 5f;
                parent.throwScript.baseFlightTime = 1f;
            }
            else
            {
                // The normal jump lands 2.5 units short of the target; with the target at (4,0)
                // and targetVector (1,0) it lands at (1.5,0), 2.5 high over one windup.
                targetLocation = (Vector2)parent.closestTargetInfo.position - (targetVector * 2.5f);
                parent.throwScript.throwHeight = 2.5f;
                parent.throwScript.baseFlightTime = windupTime;
            }

            parent.throwScript.ThrowToTargetVector(targetLocation);
        }

        /// <summary>
        /// Runs on every throw-script landing, but does nothing once the state machine is in a
        /// state whose name contains "Dead".
        /// </summary>
        public void OnLanding()
        {
            if (parent.fsm.currentStateName.Contains("Dead"))
            {
                return;
            }

            currentPosition = parent.transform.position;
            parent.PlayFireEffect(currentPosition);
            parent.fireWings.anim.Play("Open");
            HasLanded();
            SoundManager.PlayAudioWithDistance("MeteorExplosion", parent.transform.position);
            parent.anim.Play("Slide");

            // The ultimate path calls OverdriveBurst(80) and runs MeteorRain on the boss, since
            // the state itself cannot host a coroutine.
            if (isUltimate)
            {
                parent.OverdriveBurst(80);
                parent.StartCoroutine(MeteorRain(parent.facingDirection));
            }
            else
            {
                // A perpendicular of 0.75 gives side waves about 36.9 degrees off the forward wave
                // (atan 0.75); only the forward wave plays audio.
                perpendVector = Globals.GetPerpendicular(targetVector) * 0.75f;
                CreateCombustionWave(currentPosition, targetVector, true);
                CreateCombustionWave(currentPosition, (targetVector + perpendVector).normalized);
                CreateCombustionWave(currentPosition, (targetVector - perpendVector).normalized);
            }
        }

        /// <summary>
        /// Puts back the sprite layer, hurt box and floor contact; calling it both at landing and
        /// on exit does no harm, since it only sets fixed values.
        /// </summary>
        public void HasLanded()
        {
            parent.spriteRenderer.sortingLayerName = "Actor";
            parent.hurtBoxTransform.gameObject.SetActive(true);
            parent.ToggleFloorContact(true);
        }

        #region CoRoutines
        /// <summary>
        /// Drops meteors one per interval tick until the stopwatch reports Done or ultIsActive is
        /// cleared from outside.
        /// </summary>
        IEnumerator MeteorRain(FacingDirection givenDir)
        {
            // Only left and right facing add a suffix, giving "DropLeft" or "DropRight"; up and
            // down use plain "Drop".
            string dropDirectionStr = "Drop" + ((givenDir == FacingDirection.Right || givenDir == FacingDirection.Left) ? givenDir.ToString() : string.Empty);
            string meteorID = "FireBossMeteorStrike";
            float meteorInterval = windupTime * 0.3f;
            // Meteor count runs from 21 to 30 with difficulty, truncated; a value of 0.5 gives
            // 25.5, so 25 meteors, each 0.3 windups apart.
            int meteorCount = (int)Mathf.Lerp(21, 30f, currentDiffValue);
            var meteorStopwatchID = Begin(0f, true, meteorInterval, meteorCount);

            var lockOnFrequency = 5;
            var lockOnCount = lockOnFrequency;
            bool lockOn = false;
            Vector2 dropLocation = Vector2.zero;

            // ultIsActive is only set after the first yielded frame, so ExitTransition is not
            // blocked until then.
            yield return null;

            ultIsActive = true;
            while (ultIsActive)
            {
                switch (CheckInterval(meteorStopwatchID))
                {
                    case StopwatchState.Running:

                        break;
                    case StopwatchState.Ready:
                        // lockOnCount starts equal to the frequency, so the first meteor locks on
                        // and the counter resets to 0; it then climbs 1 to 5, so meteors 1, 7, 13
                        // and onward (every sixth) target the player.
                        lockOn = lockOnCount == lockOnFrequency;
                        lockOnCount = lockOn ? 0 : ++lockOnCount;
                        // A locked-on meteor falls near the nearest target if target info exists;
                        // every other meteor falls at a random spot around stage center.
                        dropLocation = lockOn && parent.UpdateTargetInfo() != null ? (Vector2)parent.closestTargetInfo.position.Randomize(1f, 2f) : parent.stageCenter.Randomize(1f, 10f, 1.5f);

                        var currentMS = this.ChaosInst<MeteorStrike>(MeteorStrike.Prefab, dropLocation);
                        currentMS.attackBox.SetAttackInfo(parent.skillCategory, meteorID, 1);
                        currentMS.castColor = CastingCircle.enemyColor;
                        currentMS.anim.speed = 7f;
                        currentMS.forceAnimDirection = dropDirectionStr;
                        break;
                    case StopwatchState.Done:
                        ultIsActive = false;
                        break;
                }

                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Every wave gets the same settings: seven pieces, 0.075 spawn rate, 1.25 spacing,
        /// starting at the origin; only playAudio differs.
        /// </summary>
        void CreateCombustionWave(Vector2 givenPosition, Vector2 givenVector, bool playAudio = false)
        {
            var currentCW = this.ChaosInst<CombustionWave>(CombustionWave.Prefab, givenPosition);
            currentCW.SetSkillData(parent.skillCategory, skillID);
            currentCW.moveVector = givenVector;
            currentCW.maxWaveCount = 7;
            currentCW.spawnRate = 0.075f;
            currentCW.spacing = 1.25f;
            currentCW.spawnAtOrigin = true;
            currentCW.playAudio = playAudio;
        }
        #endregion
    }
    #endregion
}
