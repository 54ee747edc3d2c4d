/*
 * The earth boss's behaviour, built as a state machine. Awake sets his display name and four
 * facing directions before base.Awake, and InitFSM registers intro, outro, idle, ready, hurt and
 * dead states plus five skill states. The skill states are also kept in fields, and Start arranges
 * those same instances into attack patterns once the difficulty is known. Intro and outro both
 * call SpawnIntroPillars, which hands back the stopwatch ID the calling state polls. Skill states
 * that keep lists of what they spawned break those objects when the skill completes and again in
 * OnExit. Each break clears its list, so the second call finds nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// The earth boss. He rises from a ring of pillars, hurls rocks and boulders, sends pillars and
/// spike balls up under the target and claps the ground with a giant stone hand. His boulder
/// storm doubles as the ultimate. Rocks burst out of the floor around him while he is stunned.
/// </summary>
public class EarthBoss : Boss
{
    #region Skill States
    /// <summary>
    /// These hold the same instances that InitFSM adds to the FSM, so the pattern lists and the FSM
    /// refer to identical state objects.
    /// </summary>
    private BossSkillState rockThrowState;
    private BossSkillState boulderState;
    private BossSkillState clapState;
    private BossSkillState pillarState;
    private BossSkillState spikeBallState;
    #endregion

    public override void Awake()
    {
        bossDisplayName = TextManager.GetUIText("enemyName-bossEarth");
        animFacingDirections = 4;
        base.Awake();
    }

    public override void InitAudio()
    {
        minPitch = 0.9f;
        maxPitch = 1.0f;
        hurtAudioIDs = new string[] { "EarthBossHurt0", "EarthBossHurt1", "EarthBossHurt2", "EarthBossHurt3" };
    }

    #region FSM Initializers
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new EarthBossIntroState("Intro", fsm, this));
        fsm.AddState(new EarthBossOutroState("Outro", fsm, this));
        fsm.AddState(new EarthBossIdleState("Idle", fsm, this));
        fsm.AddState(new EarthBossDeadState("Dead", fsm, this));
        // Ready and Hurt are also stored in the base boss fields as they are added.
        fsm.AddState(bossReadyState = new EarthBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new EarthBossHurtState("Hurt", fsm, this));
        fsm.AddState(rockThrowState = new EarthBossRockThrowState("EarthBossRockThrow", fsm, this));
        fsm.AddState(boulderState = new EarthBossBoulderState("EarthBossBoulder", fsm, this));
        fsm.AddState(clapState = new EarthBossEarthClapState("EarthBossEarthClap", fsm, this));
        fsm.AddState(pillarState = new EarthBossPillarWaveState("EarthBossPillarWave", fsm, this));
        fsm.AddState(spikeBallState = new EarthBossSpikeBallState("EarthBossSpikeBall", fsm, this));

        // The boulder storm doubles as the ultimate.
        bossUltimateState = boulderState as BossUltimateState;

        // The boss starts in Intro only when transitionToIntro is set; otherwise he starts in
        // Idle.
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        // The boulder ultimate scatters its targets around stageCenter, so the arena centre is the
        // boss's own origin.
        stageCenter = (Vector2)myOrigin;
        // This runs after InitFSM has filled the skill state fields, and it reads
        // CurrentDifficulty.
        InitAttackPatterns();
    }

    /// <summary>
    /// Builds 3 patterns at difficulty 0, 5 at difficulty 1 and 7 above that. Each of the seven
    /// lists holds all five skills exactly once, in a different order.
    /// </summary>
    private void InitAttackPatterns()
    {
        // Pattern 0 ends on the ultimate slot (see TransitionToNextState).
        attackPatternList = new List<List<BossSkillState>> {
            new List<BossSkillState> { rockThrowState, pillarState, clapState, spikeBallState, boulderState },
            new List<BossSkillState> { spikeBallState, rockThrowState, boulderState, clapState, pillarState },
            new List<BossSkillState> { clapState, boulderState, rockThrowState, pillarState, spikeBallState }
        };
        if (CurrentDifficulty > 0)
        {
            attackPatternList.Add(new List<BossSkillState> { pillarState, spikeBallState, rockThrowState, clapState, boulderState });
            attackPatternList.Add(new List<BossSkillState> { boulderState, clapState, pillarState, rockThrowState, spikeBallState });
        }
        if (CurrentDifficulty > 1)
        {
            attackPatternList.Add(new List<BossSkillState> { rockThrowState, spikeBallState, clapState, boulderState, pillarState });
            attackPatternList.Add(new List<BossSkillState> { pillarState, rockThrowState, spikeBallState, boulderState, clapState });
        }
        // attackPatternCount must match the list, so it is set after every Add.
        attackPatternCount = attackPatternList.Count;
    }
    #endregion

    #region Intro/Outro
    public override void ExitIntro()
    {
        anim.Play("Flex", -1, 0.5f);
        SoundManager.PlayAudio("EarthBossHmph");
    }

    /// <summary>
    /// Raises a ring of pillars around centerPos for the boss to rise from or sink into. The
    /// stopwatch written to revealStopwatchID runs until the pillars stand, twice spawnDelay.
    /// Pillars go under parentTrans when it is given. They are scenery and hit nothing.
    /// </summary>
    public static void SpawnIntroPillars(Vector3 centerPos, Transform parentTrans, ref int revealStopwatchID, float spawnDelay)
    {
        // Eight pillars stand 2.5 units from centerPos, spaced by GetCirclePositionVector. With
        // the intro's spawnDelay of 0.5, each pillar gets destroyDelay 2 and the stopwatch runs 1
        // second. With the outro's 0.25, those become 1.5 and 0.5.
        int pillarCount = 8;
        float ringRadius = 2.5f;
        for (int i = 0; i < pillarCount; i++)
        {
            EarthPillar pillar = Globals.ChaosInst<EarthPillar>(EarthPillar.Prefab, parentTrans, centerPos + (Vector3)(Globals.GetCirclePositionVector(pillarCount, i) * ringRadius));
            // Disabling the attack box is what makes the ring pure scenery.
            pillar.attackBox.gameObject.SetActive(false);
            pillar.useCastCircle = false;
            pillar.spawnDelay = spawnDelay;
            pillar.destroyDelay = spawnDelay * 2f + 1f;
            // One pillar carries the sound for the whole ring.
            pillar.playAudio = i == 0;
        }
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, 0.5f, -1, -1, centerPos);
        CameraController.ShakeCamera(1f);
        // The ID is written through ref, so each calling state owns its own stopwatch and polls it
        // in Update.
        revealStopwatchID = ChaosStopwatch.Begin(spawnDelay * 2f);
    }

    public class EarthBossIntroState : BossIntroState
    {
        /// <summary>
        /// This hides the base parent field with one typed as EarthBoss, so EarthBoss members such
        /// as bossObjects can be reached; the constructor fills it.
        /// </summary>
        public new EarthBoss parent;
        private int revealStopwatchID;
        private bool revealed;
        private bool introFinished;

        public EarthBossIntroState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Both flags are reset so that re-entering the state replays the whole reveal.
            revealed = false;
            introFinished = false;
            // He stays in the Hidden animation while the pillars rise around him.
            parent.anim.Play("Hidden", -1, 0f);
            SpawnIntroPillars(parent.transform.position, parent.bossObjects, ref revealStopwatchID, 0.5f);
        }

        /// <summary>
        /// Update runs in three phases: it waits for the reveal stopwatch, then plays Intro with a
        /// grunt, then switches to the Idle animation once Intro has played. After that the
        /// introFinished flag makes every call return at once.
        /// </summary>
        public override void Update()
        {
            if (introFinished)
            {
                return;
            }
            if (!revealed)
            {
                if (ChaosStopwatch.Check(revealStopwatchID))
                {
                    revealed = true;
                    parent.anim.Play("Intro", -1, 0f);
                    SoundManager.PlayAudio("EarthBossGrunt");
                }
                return;
            }
            if (parent.anim.AnimPlayed())
            {
                introFinished = true;
                parent.anim.Play("Idle");
            }
        }
    }

    /// <summary>
    /// Sinks back into a ring of pillars; the boss object goes once they stand.
    /// </summary>
    public class EarthBossOutroState : State<EarthBoss>
    {
        /// <summary>
        /// This stopwatch is written by SpawnIntroPillars, and Update polls it.
        /// </summary>
        private int hideStopwatchID;
        private bool hidden;

        public EarthBossOutroState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            hidden = false;
            parent.anim.Play("Flex", -1, 0f);
            SoundManager.PlayAudio("EarthBossHmph");
            // A spawnDelay of 0.25 makes the hide stopwatch run 0.5 seconds, half the intro's
            // reveal time.
            SpawnIntroPillars(parent.transform.position, parent.bossObjects, ref hideStopwatchID, 0.25f);
        }

        public override void Update()
        {
            // The hidden flag makes the debris burst and the Destroy happen once, even if Update
            // keeps running.
            if (!hidden && ChaosStopwatch.Check(hideStopwatchID) && parent.gameObject != null)
            {
                hidden = true;
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(20, parent.transform.position);
                Object.Destroy(parent.gameObject);
            }
        }
    }
    #endregion

    #region Idle/Ready/Hurt/Dead
    public class EarthBossIdleState : BossIdleState
    {
        public new EarthBoss parent;

        public EarthBossIdleState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Flexes only when the idle did not come from a stun.
            if (notHurt)
            {
                parent.anim.Play("Flex", -1, 0f);
                SoundManager.PlayAudio("EarthBossFlex" + Random.Range(0, 4).ToString());
            }
        }
    }

    public class EarthBossReadyState : BossReadyState
    {
        public new EarthBoss parent;

        public EarthBossReadyState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void PlayFlair()
        {
            base.PlayFlair();
            // Adds rock debris and a positional grunt to the base flair.
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(15, parent.transform.position);
            SoundManager.PlayAudioWithDistance("EarthBossHmph", parent.transform.position);
        }
    }

    /// <summary>
    /// While stunned, rock cubes rise out of the floor around him; they burst when he recovers.
    /// </summary>
    public class EarthBossHurtState : BossHurtState
    {
        public new EarthBoss parent;
        /// <summary>
        /// This list persists across repeated Hurt entries within one combo, so cubes raised on the
        /// first hit are still held when the stun ends.
        /// </summary>
        private List<EarthBossCube> cubes = new List<EarthBossCube>();
        private int cubeCount = 4;
        private float cubeRange = 2f;

        public EarthBossHurtState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            // Only the first hit of a combo raises cubes.
            bool newCombo = fsm.previousStateName != name;
            base.OnEnter();
            if (!newCombo)
            {
                return;
            }
            // offset is 0 to 3 and is added to each index passed to GetCirclePositionVector. Every
            // cube sits cubeRange (2 units) from his position, under bossObjects.
            int offset = Random.Range(0, cubeCount);
            for (int i = 0; i < cubeCount; i++)
            {
                Vector2 cubePosition = (Vector2)parent.transform.position + Globals.GetCirclePositionVector(cubeCount, i + offset) * cubeRange;
                cubes.Add(Globals.ChaosInst<EarthBossCube>(EarthBossCube.Prefab, parent.bossObjects, cubePosition));
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Exiting into any state whose name contains "Hurt" keeps the cubes standing, so they
            // burst only when the stun truly ends.
            if (fsm.nextStateName.Contains("Hurt"))
            {
                return;
            }
            // Cubes already destroyed are skipped. The list is cleared so the next stun starts
            // empty.
            foreach (EarthBossCube cube in cubes)
            {
                if (cube != null)
                {
                    cube.Burst();
                }
            }
            cubes.Clear();
        }
    }

    public class EarthBossDeadState : BossDeadState
    {
        public EarthBossDeadState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            base.OnEnter();
            // Reaching Dead unlocks the earth boss achievement after the base death handling.
            AchievementManager.UnlockAchievement(Achievement.DefeatEarthBoss);
        }
    }
    #endregion

    #region Skills
    /// <summary>
    /// Hurls a volley of rocks at the target, one per swing, alternating between two throwing
    /// animations; the last rock is a large one. The final boss borrows this skill with its own
    /// animations and timing.
    /// </summary>
    public class EarthBossRockThrowState : BossSkillState
    {
        public string animOption0 = "ThrowRight";
        public string animOption1 = "ThrowLeft";
        /// <summary>
        /// Normalized time of the throwing clip at which the rock is released.
        /// </summary>
        public float animActiveTime = 0.4f;

        /// <summary>
        /// rockCount and rocksThrown drive the volley. throwsStarted makes sure the interval
        /// stopwatch is started only once.
        /// </summary>
        private int rockCount;
        private int rocksThrown;
        private int throwStopwatchID;
        private bool throwsStarted;
        private RockThrowProjectile currentRT;

        public EarthBossRockThrowState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            // Three rocks at the lowest difficulty, five at the highest.
            rockCount = (int)Mathf.Lerp(3f, 5f, currentDiffValue);
            rocksThrown = 0;
            throwsStarted = false;
            // rocksThrown is 0 here, so the windup holds the first frame of animOption0.
            PlayThrowAnim(0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
            exitTime = StdExitTime;
        }

        public override void WindupUpdate()
        {
            PlayThrowAnim(0f);
        }

        public override void ExecuteSkill()
        {
            // On the first ExecuteSkill call an interval stopwatch starts with interval
            // StdWindupTime * 0.6 and rockCount as its count. Each Ready result throws one rock,
            // and Done hands control to base.ExecuteSkill.
            if (!throwsStarted)
            {
                throwsStarted = true;
                throwStopwatchID = ChaosStopwatch.Begin(0f, true, StdWindupTime * 0.6f, rockCount);
            }
            switch (ChaosStopwatch.CheckInterval(throwStopwatchID))
            {
                case StopwatchState.Ready:
                    // Aim and facing are refreshed before every throw, so each rock follows the
                    // target's current position.
                    UpdateTargetVector(true);
                    if (parent.closestTargetInfo != null)
                    {
                        parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                    }
                    PlayThrowAnim(animActiveTime);
                    // The animation plays before rocksThrown is incremented. With 3 rocks, throws
                    // 0 and 2 use animOption0, throw 1 uses animOption1, and throw 2 is the large
                    // rock.
                    ThrowRock(rocksThrown == rockCount - 1);
                    rocksThrown++;
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        private void PlayThrowAnim(float givenTime)
        {
            // Even counts pick animOption0 and odd counts animOption1. The facing direction number
            // is appended to the clip name.
            string animName = rocksThrown % 2 == 0 ? animOption0 : animOption1;
            parent.anim.PlayDirectional(animName + parent.facingDirection.ToString(), -1, givenTime);
        }

        private void ThrowRock(bool isLarge)
        {
            // With no aim direction no rock spawns, but the caller still counts the throw, so the
            // volley still ends.
            if (targetVector == Vector2.zero)
            {
                return;
            }
            // The rock spawns half a unit along the aim from attackOriginTrans, rotated to face
            // the aim.
            currentRT = ChaosInst<RockThrowProjectile>(RockThrowProjectile.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector * 0.5f, Globals.GetRotationQuaternion(targetVector));
            currentRT.parentObject = parent.gameObject;
            currentRT.parentEntity = parent;
            currentRT.moveVector = targetVector;
            // A large rock passes 2 instead of 1 to SetAttackInfo, uses sprite 1 and is scaled 1.5
            // times.
            currentRT.attackBox.SetAttackInfo(parent.skillCategory, skillID, isLarge ? 2 : 1);
            currentRT.attackBox.knockbackOverwriteVector = targetVector;
            currentRT.SetSprite(isLarge ? 1 : 0);
            if (isLarge)
            {
                currentRT.transform.localScale = Vector3.one * 1.5f;
            }
            currentRT.Show();
            DashAirBurstPool.Burst(currentRT.transform.position, targetVector, false);
            SoundManager.PlayAudioWithDistance("RockThrowBasic", parent.transform.position);
        }
    }

    /// <summary>
    /// Tears boulders out of the floor around himself and hurls them at the target. As the
    /// ultimate, a ring of boulders rains across the whole arena.
    /// </summary>
    public class EarthBossBoulderState : BossUltimateState
    {
        public new EarthBoss parent;
        private List<ThrownBoulder> boulders = new List<ThrownBoulder>();
        private int boulderCount;
        private float spawnRange = 2.5f;
        private float spreadRange = 3f;

        public EarthBossBoulderState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Lift", -1, 0f);
            boulders.Clear();
            // The ultimate winds up for three standard windups instead of two, and its exit is 1.5
            // times longer.
            windupTime = StdWindupTime * (isUltimate ? 3f : 2f);
            exitTime = StdExitTime * (isUltimate ? 1.5f : 1f);
            // Both counts truncate. At currentDiffValue 0.5 the ultimate throws 10 boulders and
            // the normal skill throws 4.
            boulderCount = isUltimate ? (int)Mathf.Lerp(8f, 12f, currentDiffValue) : (int)Mathf.Lerp(3f, 5f, currentDiffValue);
            Vector2 center = parent.transform.position;
            // Without a target the boulders aim around the boss's own position.
            Vector2 targetCenter = parent.closestTargetInfo != null ? (Vector2)parent.closestTargetInfo.position : center;
            for (int i = 0; i < boulderCount; i++)
            {
                // Boulders spawn on a ring 2.5 units around him. riseTime equals windupTime, so
                // each boulder finishes rising as the windup ends.
                Vector2 circleVector = Globals.GetCirclePositionVector(boulderCount, i);
                ThrownBoulder boulder = ChaosInst<ThrownBoulder>(ThrownBoulder.Prefab, center + circleVector * spawnRange);
                boulder.attackBox.SetAttackInfo(parent.skillCategory, skillID, isUltimate ? 2 : 1, isUltimate);
                boulder.riseTime = windupTime;
                boulder.riseHeight = 2f;
                // The first boulder is aimed at the target itself; the rest land around it, or
                // around the arena for the ultimate.
                if (isUltimate)
                {
                    // For the ultimate, each boulder lands 2 to 8 units from stageCenter along its
                    // own ring direction, spreading them across the arena.
                    boulder.targetPosition = parent.stageCenter + circleVector * Random.Range(2f, 8f);
                }
                else
                {
                    // For the normal skill with 3 boulders, boulder 0 lands on the target and
                    // boulders 1 and 2 land 3 units from it along their ring directions.
                    boulder.targetPosition = i == 0 ? targetCenter : targetCenter + circleVector * spreadRange;
                }
                boulders.Add(boulder);
            }
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            SoundManager.PlayAudioWithDistance("EarthBossGrunt", parent.transform.position);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Lift", -1, 0f);
        }

        /// <summary>
        /// Waits for every boulder to land, then clears them away.
        /// </summary>
        public override void ExecuteSkill()
        {
            // The lift animation is held at its end while this waits. The method returns early on
            // every call until every boulder still alive reports throwComplete.
            parent.anim.Play("Lift", -1, 1f);
            foreach (ThrownBoulder boulder in boulders)
            {
                if (boulder != null && !boulder.throwComplete)
                {
                    return;
                }
            }
            BreakBoulders();
            base.ExecuteSkill();
        }

        public override void OnExit()
        {
            base.OnExit();
            // OnExit breaks any boulders still held, for example when the skill is left early.
            // After a normal finish the list is already empty.
            BreakBoulders();
        }

        private void BreakBoulders()
        {
            foreach (ThrownBoulder boulder in boulders)
            {
                if (boulder != null)
                {
                    boulder.Break();
                }
            }
            boulders.Clear();
        }
    }

    /// <summary>
    /// A giant stone hand forms beside him and claps down toward the target.
    /// </summary>
    public class EarthBossEarthClapState : BossSkillState
    {
        public new EarthBoss parent;

        public EarthBossEarthClapState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            // The animation is held on its first frame through the windup and jumps to the halfway
            // point when the clap executes.
            parent.anim.PlayDirectional("GroundSlam" + parent.facingDirection.ToString(), -1, 0f);
            windupTime = StdWindupTime * 1.5f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 2f;
            // The hand appears 2 units along targetVector as it stands when OnEnter runs, so a
            // later move by the target does not re-aim it.
            EarthClap clap = ChaosInst<EarthClap>(EarthClap.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector * 2f, Globals.GetRotationQuaternion(targetVector));
            clap.SetAttack(parent.skillCategory, skillID, targetVector);
            // At currentDiffValue 0.5, explodeTime is 0.425 seconds.
            clap.explodeTime = Mathf.Lerp(0.5f, 0.35f, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional("GroundSlam" + parent.facingDirection.ToString(), -1, 0f);
        }

        public override void ExecuteSkill()
        {
            // The base skill step runs before the slam frame and camera shake are shown.
            base.ExecuteSkill();
            parent.anim.PlayDirectional("GroundSlam" + parent.facingDirection.ToString(), -1, 0.5f);
            CameraController.ShakeCamera(1f);
        }
    }

    /// <summary>
    /// Stomps and sends waves of pillars out in a fan toward the target.
    /// </summary>
    public class EarthBossPillarWaveState : BossSkillState
    {
        public new EarthBoss parent;
        private int waveCount;
        private int pillarCount = 8;

        public EarthBossPillarWaveState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Stomp", -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);
            exitTime = StdExitTime * 2f;
            // One wave, or a fan of three at the highest difficulty.
            waveCount = 1 + 2 * (int)Mathf.Lerp(0f, 1f, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Stomp", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.anim.Play("Stomp", -1, 0.5f);
            // i runs from -halfCount to halfCount. One wave uses index 0 and three use -1, 0 and
            // 1, each passed with 16 and targetVector to GetRotatedCircleVector.
            int halfCount = waveCount / 2;
            for (int i = -halfCount; i <= halfCount; i++)
            {
                CreatePillarWave(Globals.GetRotatedCircleVector(16, i, targetVector));
            }
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.5f, -1, -1, parent.transform.position);
            CameraController.ShakeCamera(1f);
        }

        private void CreatePillarWave(Vector2 givenVector)
        {
            // Each wave starts one direction vector away from him and travels along that same
            // vector.
            PillarWave wave = ChaosInst<PillarWave>(PillarWave.Prefab, (Vector2)parent.transform.position + givenVector);
            wave.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            wave.moveVector = givenVector;
            // Each wave holds eight pillars spaced 1.5 units apart. Its spawnRate goes from 0.1
            // down to 0.07 as difficulty rises.
            wave.wavePoolSize = pillarCount;
            wave.maxWaveCount = pillarCount;
            wave.spacing = 1.5f;
            wave.spawnRate = Mathf.Lerp(0.1f, 0.07f, currentDiffValue);
            wave.pillarSpawnDelay = 0.4f;
            wave.pillarDestroyDelay = 1f;
        }
    }

    /// <summary>
    /// Marks spots on and around the target where spiked rock balls form, then fire.
    /// </summary>
    public class EarthBossSpikeBallState : BossSkillState
    {
        public new EarthBoss parent;
        private List<EarthSpikeBall> spikeBalls = new List<EarthSpikeBall>();
        private int breakStopwatchID;
        private bool fired;
        private float spreadRange = 2.5f;

        public EarthBossSpikeBallState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.PlayDirectional("Point" + parent.facingDirection.ToString(), -1, 0f);
            spikeBalls.Clear();
            // fired is reset so that ExecuteSkill fires the balls once per use of the skill.
            fired = false;
            windupTime = StdWindupTime * 2f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // The count truncates: 1 ball at the lowest difficulty, 2 at 0.5 and 4 at the highest.
            // The first ball sits on the target and the rest form a ring of ballCount - 1 spots,
            // 2.5 units out. With a single ball the loop does not run.
            int ballCount = (int)Mathf.Lerp(1f, 4f, currentDiffValue);
            Vector2 targetCenter = parent.closestTargetInfo != null ? (Vector2)parent.closestTargetInfo.position : (Vector2)parent.transform.position;
            CreateSpikeBall(targetCenter);
            for (int i = 1; i < ballCount; i++)
            {
                CreateSpikeBall(targetCenter + Globals.GetCirclePositionVector(ballCount - 1, i - 1) * spreadRange);
            }
        }

        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional("Point" + parent.facingDirection.ToString(), -1, 0f);
        }

        /// <summary>
        /// Fires every ball once, then breaks them after a short hold.
        /// </summary>
        public override void ExecuteSkill()
        {
            // ExecuteSkill has two phases. The first call activates every ball, plays the point
            // frame and sound, and starts a 0.5 second stopwatch. Later calls wait for that
            // stopwatch, then break the balls and let the base step finish the skill.
            if (!fired)
            {
                fired = true;
                parent.anim.PlayDirectional("Point" + parent.facingDirection.ToString(), -1, 0.5f);
                foreach (EarthSpikeBall ball in spikeBalls)
                {
                    if (ball != null)
                    {
                        ball.Activate();
                    }
                }
                SoundManager.PlayAudioWithDistance("EarthExplosion", parent.transform.position);
                breakStopwatchID = ChaosStopwatch.Begin(0.5f);
                return;
            }
            if (ChaosStopwatch.Check(breakStopwatchID))
            {
                BreakSpikeBalls();
                base.ExecuteSkill();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Any balls still held are broken on exit. After a normal finish the list is already
            // empty, so nothing breaks twice.
            BreakSpikeBalls();
        }

        private void CreateSpikeBall(Vector2 givenPosition)
        {
            EarthSpikeBall ball = ChaosInst<EarthSpikeBall>(EarthSpikeBall.Prefab, givenPosition);
            ball.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            ball.Spawn(givenPosition);
            // Each spot gets a Draw casting circle in the enemy colour, given windupTime, so the
            // mark lasts while the ball forms.
            CastingCirclePool.Spawn("Draw", givenPosition, true, ball.gameObject, true, true, windupTime, 1.5f, 0f, CastingCircle.enemyColor, windupTime);
            spikeBalls.Add(ball);
        }

        private void BreakSpikeBalls()
        {
            foreach (EarthSpikeBall ball in spikeBalls)
            {
                if (ball != null)
                {
                    ball.Break();
                }
            }
            spikeBalls.Clear();
        }
    }
    #endregion
}
