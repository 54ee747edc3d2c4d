/*
 * Defines an earth enemy caster whose state machine picks among three spell states and the shared
 * movement, hurt and death states. InitFSM registers every state by name and starts in Idle, and
 * the Attack check state points at the pellet state by name, so that string must match the
 * registered one. The sand blast and pillar wave states read targetVector from their SkillState
 * base, wait out a windup stopwatch, then spawn their effects from ExecuteSkill.
 */
using UnityEngine;

/// <summary>
/// EarthMages cast earth spells: a spread of earth pellets, sand blasts bursting up in a line
/// toward the target, and a wave of rising pillars.
/// </summary>
public class EarthMage : Mage
{
    public override void Awake()
    {
        // This is set before base.Awake, so the element is already Earth when the base setup runs.
        element = ElementType.Earth;
        base.Awake();
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new RepositionState("Reposition", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // attackStateName must equal the name given to the pellet state below, and this check
        // state is built with a 3.25 second attackCD.
        fsm.AddState(new BaseAttackCheckState("Attack", fsm, this) { attackCD = 3.25f, attackStateName = "EarthMageEarthPellet" });
        fsm.AddState(new EarthMageSpreadShotState("EarthMageEarthPellet", fsm, this));
        // The arguments fill newReq, newPriority, newMin, newMax and newCD with 1, 5, 0,
        // attackRadius + 2 and 7. The pillar wave below uses 2, 6, 0, attackRadius + 4 and 9.
        fsm.AddState(new EarthMageSandBlastState("EarthMageSandBlast", fsm, this, 1, 5, 0f, attackRadius + 2f, 7f, true));
        fsm.AddState(new EarthMagePillarWaveState("EarthMagePillarWave", fsm, this, 2, 6, 0f, attackRadius + 4f, 9f, true));
        // This runs only after all states are added, so Idle is already registered when it is
        // chosen.
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Two quick waves of earth pellets in a fan around the aim.
    /// </summary>
    public class EarthMageSpreadShotState : BaseSpreadShotState
    {
        /// <summary>
        /// The zeros passed to the base leave requirement, priority, range and cooldown at 0. The
        /// pellet pattern comes from the fields set here: three projectiles per wave, for two
        /// waves.
        /// </summary>
        public EarthMageSpreadShotState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f)
        {
            projectilePrefab = EarthPellet.Prefab;
            castingAnimName = "Backhand";
            projectileCount = 3;
            waveCount = 2;
        }

        public override void ExtraCreateSettings(Projectile givenProj)
        {
            // Puffs one rock debris particle where each pellet is created.
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(1, givenProj.transform.position);
        }

        public override void ExtraFireSettings(Projectile givenProj)
        {
            // The sound plays at the mage's position, not the pellet's.
            SoundManager.PlayAudioWithDistance("EarthDust", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Marks a line toward the target, then sand blasts burst up along it one after another.
    /// </summary>
    public class EarthMageSandBlastState : SkillState
    {
        /// <summary>
        /// Four blasts 1.5 apart, so circles and blasts sit at 1.5, 3, 4.5 and 6 times targetVector
        /// from startPosition.
        /// </summary>
        private int blastCount = 4;
        private float blastSpacing = 1.5f;
        private int blastStopwatchID;
        private int blastIndex;
        private bool blastsStarted;
        /// <summary>
        /// This is captured once in OnEnter, so the blasts land on the marked circles even if the
        /// mage moves during the cast.
        /// </summary>
        private Vector2 startPosition;

        public EarthMageSandBlastState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("PBAoE", -1, 0f);
            // windupTime is set before the stopwatch and the circles are created, so both use the
            // same 1.5x standard windup and the markers last exactly as long as it.
            windupTime = StdWindupTime * 1.5f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            startPosition = parent.transform.position;
            // The state object is reused for every cast, so these must be reset here. Without the
            // reset, a second cast would start past the last blast and skip its setup.
            blastIndex = 0;
            blastsStarted = false;
            for (int i = 1; i <= blastCount; i++)
            {
                // i starts at 1, so no circle sits on the mage itself.
                CastingCirclePool.Spawn("Spin", startPosition + targetVector * blastSpacing * i, true, parent.gameObject, false, true, windupTime, 0.75f, 0f, CastingCircle.enemyColor);
            }
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("PBAoE", -1, 0f);
        }

        /// <summary>
        /// Runs every frame after the windup, bursting one blast per interval.
        /// </summary>
        public override void ExecuteSkill()
        {
            // ExecuteSkill is called repeatedly after the windup, so this flag makes the setup run
            // once per cast.
            if (!blastsStarted)
            {
                blastsStarted = true;
                parent.anim.Play("PBAoE", -1, 1f);
                DeactivatePowerUpEffect();
                // This is an interval stopwatch with 0.1 seconds between ticks and blastCount as
                // its count argument.
                blastStopwatchID = ChaosStopwatch.Begin(0f, true, 0.1f, blastCount);
            }
            switch (ChaosStopwatch.CheckInterval(blastStopwatchID))
            {
                case StopwatchState.Ready:
                    // blastIndex is incremented before use, so the first blast lands on the first
                    // circle, one spacing out.
                    blastIndex++;
                    CreateSandBlast(startPosition + targetVector * blastSpacing * blastIndex);
                    break;
                case StopwatchState.Done:
                    // The base handling is reached only once the interval stopwatch reports Done,
                    // after the blasts rather than when they start.
                    base.ExecuteSkill();
                    break;
            }
        }

        private void CreateSandBlast(Vector2 givenPosition)
        {
            var blast = ChaosInst<SandBlast>(SandBlast.Prefab, givenPosition);
            blast.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1, -1, givenPosition);
            SoundManager.PlayAudioWithDistance("EarthDust", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Slams the ground and sends a wave of earth pillars rising toward the target.
    /// </summary>
    public class EarthMagePillarWaveState : SkillState
    {
        /// <summary>
        /// This is used both as the wave's pool size and as its cap on pillars.
        /// </summary>
        private int pillarCount = 6;

        public EarthMagePillarWaveState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Summon", -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Summon", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            // Unlike the sand blast, the base call comes first here, and the whole wave is handed
            // to PillarWave in a single frame.
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Summon", -1, 1f);
            // The wave starts at the mage's own position and travels along targetVector, with
            // pillars 1.5 apart.
            var wave = ChaosInst<PillarWave>(PillarWave.Prefab, (Vector2)parent.transform.position);
            wave.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            wave.moveVector = targetVector;
            wave.wavePoolSize = pillarCount;
            wave.maxWaveCount = pillarCount;
            wave.spacing = 1.5f;
            wave.spawnRate = 0.1f;
            // Mathf.Lerp clamps its factor, so difficulty 0 gives 0.5 seconds, 1 gives 0.35 and
            // 0.5 gives 0.425.
            wave.pillarSpawnDelay = Mathf.Lerp(0.5f, 0.35f, currentDiffValue);
            wave.pillarDestroyDelay = 1f;
            CameraController.ShakeCamera(0.5f);
        }
    }
}
