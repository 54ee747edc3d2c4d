using System.Collections.Generic;
using Chaos.ListExtensions;
using UnityEngine;

/// <summary>
/// An NPC that sweeps randomly around the map if not engaged in dialog with 
/// the player.
/// </summary>
public class BroomNpc : Npc
{
    /* Public Fields */
    public FSM fsm = null;
    public Vector2 sweepDirOverride = Vector2.zero;

    /* Hidden Fields */
    [HideInInspector] private int collisionLayerMask = 0;
    [HideInInspector] public Movement movement = null;
    public string currentStateName = null;

    /// <summary>
    /// Adds dust particles as the sweeper moves left or right.
    /// </summary>
    public void EmitDust(float left)
    {
        // Only a value of exactly 1 means left; any other value sends the dust right. The burst
        // starts half a unit out on that side.
        Vector3 dir = Vector3.left;
        if (left != 1f)
        {
            dir = Vector3.right;
        }
        PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(5,
            Globals.GetRotationVector(dir).z, 1.5f, 
            emitPosition: transform.position + (dir * 0.5f));
    }

    /// <summary>
    /// Performs Awake()'s of base classes and initializes required components 
    /// and the FSM.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        InitComponents();
        InitFSM();
    }

    /// <summary>
    /// Performs Start()'s of base classes and initializes variables.
    /// </summary>
    public override void Start()
    {
        base.Start();
        // The mask is built in Start, so roaming must not begin before Start has run.
        collisionLayerMask = ChaosCollisions.layerAll | 
            ChaosCollisions.layerDestructible | ChaosCollisions.layerAllyFloor;
    }

    /// <summary>
    /// Calls the appropriate Update() in the FSM.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (fsm != null)
        {
            // A state picked by AnyStateUpdate replaces the current state's Update for that frame.
            if (!fsm.AnyStateUpdate())
            {
                fsm.currentState.Update();
            }
            currentStateName = fsm.currentState.name;
        }
    }

    /// <summary>
    /// Calls the appropriate FixedUpdate() in the FSM.
    /// </summary>
    public void FixedUpdate()
    {
        if (fsm != null)
        {
            fsm.currentState.FixedUpdate();
        }
    }

    /// <summary>
    /// Gets references to required components.
    /// </summary>
    public virtual void InitComponents()
    {
        movement = GetComponent<Movement>();
    }

    /// <summary>
    /// Adds states to the FSM and changes to the idle state.
    /// </summary>
    public virtual void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new BroomIdleState("Idle", fsm, this));
        fsm.AddState(new BroomRoamState("Roam", fsm, this));
        fsm.AddState(new BroomSpeakingState("Speaking", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Disables collision with players permanently.
    /// </summary>
    public override void OnTriggerStay2D(Collider2D col)
    {
        // Do nothing.
    }

    /// <summary>
    /// Initializes the NPC and waits for a player to start conversation.
    /// </summary>
    public class BroomIdleState : State<BroomNpc>
    {
        /* Private Fields */
        private BroomNpc parent = null;
        private int broomIdleStopwatchID = -1;

        /// <summary>
        /// Creates the Idle state.
        /// </summary>
        public BroomIdleState(string stateName, FSM parentFSM, 
            BroomNpc parentObj) : base(stateName, parentFSM, parentObj)
        {
            parent = parentObj;
        }

        /// <summary>
        /// Calls Play() on the Animator and initialises required variables.
        /// </summary>
        public override void OnEnter()
        {
            // Each idle lasts a random 1 to 3 seconds before the broom roams again.
            broomIdleStopwatchID = ChaosStopwatch.Begin(
                Random.Range(1f, 3f));
            parent.anim.Play("Idle", -1, 0f);
        }

        /// <summary>
        /// Handles state changes based on argument conditions.
        /// </summary>
        public override void Update()
        {
            // While a player is nearby the idle timer is ignored, so the broom stays put and can
            // be spoken to.
            if (parent.player != null)
            {
                return;
            }
            if (ChaosStopwatch.Check(broomIdleStopwatchID))
            {
                fsm.ChangeState("Roam");
            }
        }
    }

    /// <summary>
    /// Handles wandering randomly, sweeping and emitting music notes.
    /// </summary>
    public class BroomRoamState : State<BroomNpc>
    {
        /* Private Fields */
        private ParticleEffect musicNoteEmitter = null;
        private List<Vector3> validVectors = null;
        private int broomRoamStopwatchID = -1;
        private Vector2 moveVector = Vector2.zero;
        private float animSpeed = 1f;

        /// <summary>
        /// Creates the Roam state.
        /// </summary>
        public BroomRoamState(string stateName, FSM parentFSM, 
            BroomNpc parentEntity) : base(stateName, parentFSM, parentEntity)
        {}

        /// <summary>
        /// Clears the current overhead prompt, calls Play() on the Animator 
        /// and initialises required variables.
        /// </summary>
        public override void OnEnter()
        {
            // The prompt is cleared because the broom walks away from where it was shown.
            parent.CurrentOverheadPrompt = null;

            // Pick a valid direction to follow.
            moveVector = Vector2.zero;
            if (parent.sweepDirOverride == Vector2.zero)
            {
                if (validVectors == null)
                {
                    validVectors = new List<Vector3>();
                }
                validVectors.Clear();
                // Reach is tried from 4 units down to 0.25 in steps of 0.25, across all 16
                // directions. The first reach that leaves any direction open is used, so longer
                // open runs are preferred.
                for (float i = 4f; i > 0f; i -= 0.25f)
                {
                    for (int j = ChaosDirs16.Dirs16Length - 1; j >= 0; j--)
                    {
                        Vector3 target = Globals.GetCirclePositionVector(16, j);
                        if (!Entity.IsPathObstructed(parent.transform.position, 
                            target, i, parent.collisionLayerMask))
                        {
                            validVectors.Add(target);
                        }
                    }
                    if (validVectors.Count > 0)
                    {
                        break;
                    }
                }
                // When every direction is blocked even at 0.25 units, moveVector stays zero and
                // the state returns to Idle below.
                if (validVectors.Count > 0)
                {
                    moveVector = validVectors.GetRandomValue();
                }
            }
            else
            {
                moveVector = parent.sweepDirOverride;
            }

            // Move in the picked direction.
            if (moveVector != Vector2.zero)
            {
                // Speed, animation rate and duration are drawn at random for each roam so the
                // wandering does not repeat.
                animSpeed = Random.Range(1f, 3f);
                parent.anim.speed = animSpeed;
                parent.anim.Play("Sweep");
                parent.movement.moveSpeedStat.CurrentValue = 
                    Random.Range(2f, 5f);
                parent.movement.moveVector = moveVector;
                broomRoamStopwatchID = ChaosStopwatch.Begin(
                    Random.Range(2.5f, 4f));
            }
            else
            {
                fsm.ChangeState("Idle");
                return;
            }
            musicNoteEmitter = 
                PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter");
            musicNoteEmitter.followOffset = new Vector3(0f, 1.5f, 0f);
            musicNoteEmitter.Play(4f, parent.transform.position, 
                followTransform: parent.transform, 
                loop: true);
        }

        /// <summary>
        /// Return to Idle after moving a certain duration.
        /// </summary>
        public override void Update()
        {
            if (ChaosStopwatch.Check(broomRoamStopwatchID))
            {
                fsm.ChangeState("Idle");
                return;
            }
        }

        /// <summary>
        /// Moves the broom in the moveVector picked randomly at the start of 
        /// the state.
        /// </summary>
        public override void FixedUpdate()
        {
            // The way ahead is checked every physics step, and the broom stops as soon as anything
            // comes within 1 unit in its direction of travel.
            if (!Entity.IsPathObstructed(parent.transform.position, 
                moveVector, 1f, parent.collisionLayerMask))
            {
                parent.movement.MoveToMoveVector(0f, false);
            }
            else
            {
                fsm.ChangeState("Idle");
                return;
            }
        }

        /// <summary>
        /// Stops moving the sweeper and resets the animation speed.
        /// </summary>
        public override void OnExit()
        {
            parent.movement.EndMovement();
            // The animation speed is reset because Roam raised it for the sweep animation.
            parent.anim.speed = 1f;
            if (musicNoteEmitter != null)
            {
                musicNoteEmitter.Stop();
                musicNoteEmitter = null;
            }
        }
    }

    /// <summary>
    /// Handles speaking with the current player if conditions are met.
    /// </summary>
    public class BroomSpeakingState : State<BroomNpc>
    {
        /// <summary>
        /// Creates the Speaking state.
        /// </summary>
        public BroomSpeakingState(string stateName, FSM parentFSM, 
            BroomNpc parentEntity) : base(stateName, parentFSM, parentEntity)
        {}
    }
}
