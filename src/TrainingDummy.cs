/*
 * A practice target that never stays down. Its health is set to 99999, and it returns to its
 * origin after a fall or some time after its last hit. The hurt state starts the reset stopwatch,
 * and Idle polls it. The hasReset flag stops repeat resets and is cleared whenever Idle is left.
 */
using UnityEngine;

public class TrainingDummy : Enemy
{
    public bool addToAllies;

    /// <summary>
    /// Health value restored on every Reset.
    /// </summary>
    int startingHealthValue;
    int resetStopwatchID;
    bool hasReset;

    public float resetToOriginTime = 2.5f;
    public bool shakeCameraOnReset = true;

    public TrainingDummy() {}
    public override void Awake()
    {
        base.Awake();
        // InitFSM is a private method here rather than an override, so Awake calls it directly
        // after base.Awake.
        InitFSM();
    }

    public override void Start()
    {
        base.Start();
        if (addToAllies)
        {
            GameController.allies.Add(gameObject);
        }
        startingHealthValue = 99999;
        // The first reset spawns no portals. It leaves hasReset true, so Idle does not reset again
        // until a hit moves the dummy out of Idle.
        Reset(false);
    }

    void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new TrainingDummyHurtState("Hurt", fsm, this));
        fsm.AddState(new TrainingDummyFallState("Fall", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    void Reset(bool spawnPortal = true)
    {
        // With portals on, one portal appears at the position being left and another at the origin
        // after the move.
        if (spawnPortal)
        {
            Player.SpawnAllyPortal(transform.position, shakeCamera: shakeCameraOnReset);
        }
        health.healthStat.CurrentValue = startingHealthValue;
        transform.position = myOrigin;
        hasReset = true;
        if (spawnPortal)
        {
            Player.SpawnAllyPortal(transform.position, shakeCamera: shakeCameraOnReset);
        }
    }

    public class IdleState : State<TrainingDummy>
    {
        public IdleState(string newName, FSM newFSM, TrainingDummy newEnt)
            : base(newName, newFSM, newEnt) { }

        public override void Update()
        {
            // Trace: a hit enters Hurt, leaving Idle clears hasReset, and Hurt restarts the 2.5
            // second stopwatch. After returning to Idle, the first update past that time resets
            // the dummy once. Each further hit restarts the wait.
            if (!parent.hasReset && ChaosStopwatch.Check(parent.resetStopwatchID))
            {
                parent.Reset();
            }
        }

        public override void OnExit()
        {
            parent.hasReset = false;
        }
    }

    public class TrainingDummyFallState : FallState
    {
        public TrainingDummy parent;
        public TrainingDummyFallState(string newName, FSM newFSM, TrainingDummy newEnt) :
            base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void Update()
        {
            base.Update();
            // A finished fall goes back to Idle, and leaving the fall state puts the dummy back at
            // its origin with full health.
            if (finishedFalling)
            {
                parent.fsm.ChangeState("Idle");
                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.Reset();
        }
    }

    public class TrainingDummyHurtState : HurtState
    {
        public TrainingDummy parent;
        /// <summary>
        /// The hurt state lasts 0.5 seconds. Update leaves once this stopwatch stops running.
        /// </summary>
        ChaosQuickStopwatch hurtStopwatch = new ChaosQuickStopwatch(0.5f);
        public TrainingDummyHurtState(string newName, FSM newFSM, TrainingDummy newEnt) : 
                            base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // No hurt animation plays for the dummy.
            playHurtAnim = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            hurtStopwatch.IsRunning = true;
            parent.resetStopwatchID = ChaosStopwatch.Begin(parent.resetToOriginTime);
            // Floor contact is off for the length of the hurt state and is switched back on in
            // OnExit.
            parent.ToggleFloorContact(false);
        }

        public override void Update()
        {
            if (!hurtStopwatch.IsRunning)
            {
                ExitTransition();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }
    }
}
