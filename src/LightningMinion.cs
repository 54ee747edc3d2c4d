/*
 * Runs a minion whose Attack state waits briefly, moves into range, fires a multi-hit lightning
 * stream at the target's hurt box, dashes backward and pauses before returning to the default
 * state. One stopwatch ID is reused in turn for the opening delay, the stream duration and the
 * exit pause. Start sets the hit count from isEmpowered and attaches a looping aura that follows
 * coreTrans. The custom dead state stops that aura.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class LightningMinion : BasicMinion
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Allies/LightningMinion.prefab");
            return prefab;
        }
    }

    public Transform coreTrans;

    /// <summary>
    /// 6 by default, set to 8 in Start when empowered. It also sets how long the attack state waits
    /// for the stream.
    /// </summary>
    int atkHitCount = 6;
    /// <summary>
    /// Fetched from the pool in Start and stopped by the dead state.
    /// </summary>
    ParticleEffect lightningEmitter;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        //Add States to FSM
        fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
        fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run" });
        fsm.AddState(new LightningMinionAttackState("Attack", fsm, this));
        fsm.AddState(new FrozenState("Frozen", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new LightningMinionDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public class LightningMinionDeadState : MinionDeadState
    {
        /// <summary>
        /// A LightningMinion-typed reference, so coreTrans and lightningEmitter can be reached.
        /// </summary>
        public LightningMinion parent;

        bool frameSkipped;

        public LightningMinionDeadState(string newName, FSM newFSM, LightningMinion newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            // The base behaviour runs first, then the burst, the restarted Dead animation and the
            // aura stop.
            base.OnEnter();
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, parent.coreTrans.position);
            parent.anim.Play("Dead", -1, 0);
            parent.lightningEmitter.Stop();
            SoundManager.PlayAudioWithDistance("LightningBurst", parent.transform.position, overridePitch: Random.Range(0.7f, 0.8f));
        }
    }

    public class LightningMinionAttackState : State<LightningMinion>
    {
        Vector2 targetPosition;
        Vector2 targetHBPosition;
        Vector2 targetVector;
        Vector2 atkStartPosition;
        LightningStream currentLS;

        bool moveCompleted = false;
        bool attackCompleted = false;
        bool delayCompleted = false;

        float attackHitInterval = 0.1f;
        float atkDelay = 0.35f;
        float exitDelay = 1f;

        int delayStopwatchID;

        public LightningMinionAttackState(string newName, FSM newFSM, LightningMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            // Two snapshots: the transform position steers movement, and the hurt box position
            // aims the stream.
            targetPosition = parent.closestTargetInfo.transform.position;
            targetHBPosition = parent.closestTargetInfo.hurtBoxTransform.position;

            // Update does nothing for the first 0.35 s.
            delayStopwatchID = ChaosStopwatch.Begin(atkDelay);

            moveCompleted = false;
            attackCompleted = false;
            delayCompleted = false;
        }

        public override void Update()
        {
            // FixedUpdate has no delay check, so the minion can already be moving while Update
            // waits for both the delay and arrival.
            if (!ChaosStopwatch.Check(delayStopwatchID))
                return;

            if (!moveCompleted)
                return;
            else if (!attackCompleted)
            {
                attackCompleted = true;
                // The stream duration is hits times 0.1 s: 0.6 s normally, 0.8 s empowered.
                delayStopwatchID = ChaosStopwatch.Begin(parent.atkHitCount * attackHitInterval);
                atkStartPosition = parent.hurtBoxTransform.position;
                // Aims from the minion's own hurt box at the snapshotted target hurt box.
                targetVector = (targetHBPosition - atkStartPosition).normalized;
                FireLightningStream(atkStartPosition, targetVector);
            }
            else if (!delayCompleted)
            {
                // Once the stream time has passed, the minion dashes away from the target at its
                // dash speed. After the 1 s exit pause, the next Update returns to the default
                // state.
                delayCompleted = true;
                delayStopwatchID = ChaosStopwatch.Begin(exitDelay);
                parent.movement.moveVector = -targetVector;
                parent.movement.MoveToMoveVector(parent.movement.dashSpeedStat.CurrentValue, false);

                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(8, parent.coreTrans.position);
                CameraController.ShakeCamera(0.25f);
                parent.anim.Play("Idle", -1, 0);
            }
            else
                fsm.ChangeState(fsm.defaultStateName);
        }

        public override void FixedUpdate()
        {
            // Keeps calling the move until it returns true, which Update treats as arrival.
            if (!moveCompleted)
                moveCompleted = parent.MoveToTargetOrFollowPath(parent.transform.position, targetPosition, parent.attackRadius, parent.attackRadius, "Run");
        }

        public override void OnExit()
        {
            // Stops the stream on every exit, including when Hurt or Frozen interrupts the attack.
            if (currentLS != null)
                currentLS.StopAttack();
        }

        void FireLightningStream(Vector2 givenPosition, Vector2 givenVector)
        {
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(8, parent.coreTrans.position);
            CameraController.ShakeCamera(0.75f);

            currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, parent.transform.parent, givenPosition);
            currentLS.flipStartEndPos = true;
            // The end point comes from GetLinecastVector along attackRadius, using the upper wall
            // and obstacle layer mask.
            currentLS.targetLocation = Globals.GetLinecastVector(givenPosition, givenPosition + givenVector * parent.attackRadius, ChaosCollisions.layerUpperWallAndObst);
            currentLS.attack.SetAttackInfo(parent.skillCategory, parent.skillID, parent.skillLevel, parent.isUltimate);
            // The hit count and interval match the stopwatch set in Update, so the state waits for
            // the whole stream.
            currentLS.hitCount = parent.atkHitCount;
            currentLS.hitInterval = attackHitInterval;

            LightningBurst.CreateBurst(parent.coreTrans.position, "", "", 1, 0.5f);
            parent.anim.Play("Attack", -1, 0);
        }
    }

    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, coreTrans.position);
        SoundManager.PlayAudioWithDistance("TeleStrike", transform.position, overridePitch: 1.25f);
    }

    public override void Start()
    {
        base.Start();
        // Set after base.Start, which is where isEmpowered is read.
        atkHitCount = isEmpowered ? 8 : 6;

        lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightningEmitter.reqFollowTrans = true;
        // Looping and following coreTrans, the aura moves with the minion until the dead state
        // stops it.
        lightningEmitter.Play(8, coreTrans.position, LightningAuraEffect.SmallAuraOverride, followTransform: coreTrans, loop: true);
    }
}
