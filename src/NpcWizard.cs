/*
 * A scripted wizard that runs itself through a finite state machine built in Start, with states
 * for idling, running on input, running to a target point, dashing, sliding and shooting fire
 * arcs. Two endless coroutines, ArcanaPracticeLoop and DashPracticeLoop, act as its controller:
 * they write inputVector, targetVector or the movement vectors, force state changes, and poll the
 * current state name to learn when a phase is over. MoveToPosition is the shared handshake: it
 * holds movingToPosition true while RunToTargetState walks toward targetVector. FixedUpdate
 * forwards every physics tick to the current state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;

public class NpcWizard : Entity
{
    /// <summary>
    /// Static, so all wizards share it, and one instance is reused for every shot in a volley
    /// instead of creating a new wait each time.
    /// </summary>
    private static WaitForSeconds waitForShotDelay = new WaitForSeconds(0.15f);

    /// <summary>
    /// Fixed world points for the arcana loop; shootPosition is 4 units right of startPosition, and
    /// startPositionOffset is 1 unit right of it, so each cycle ends with a one-unit step to the
    /// right.
    /// </summary>
    private static Vector3 startPosition = new Vector3(48, -37, 0);
    private static Vector3 startPositionOffset = new Vector3(49, -37, 0);
    private static Vector3 shootPosition = new Vector3(52, -37, 0);
    /// <summary>
    /// Becomes inputVector during a volley, so every arc is aimed and spawned to the right.
    /// </summary>
    private static Vector3 shootVector = Vector3.right;

    /// <summary>
    /// Acts as stick input: IdleState leaves for Run whenever this has a primary direction,
    /// RunState moves along it, and the shoot states aim and spawn along it.
    /// </summary>
    public Vector3 inputVector;
    /// <summary>
    /// Destination for RunToTargetState; that state resets it to zero on exit.
    /// </summary>
    public Vector3 targetVector;
    /// <summary>
    /// True while a MoveToPosition call is in progress; a second call made meanwhile sees it and
    /// returns at once, leaving the first target in place.
    /// </summary>
    public bool movingToPosition;
    /// <summary>
    /// Spawn point for shots, dash air bursts and fire bursts.
    /// </summary>
    public Transform attackOriginTrans;
    /// <summary>
    /// Flipped after every shot, so consecutive shots alternate forehand and backhand animations.
    /// </summary>
    public bool forehandAnim = true;

    public NpcWizard()
    {
    }


    // Functions...
    public override void Start()
    {
        base.Start();
        // The child must exist, because the dash and shoot states read its position.
        attackOriginTrans = transform.Find("PlayerAttackOrigin");
        InitFSM();
        // Passed into each projectile's attack info by ShootProjectileState, so the wizard's shots
        // carry the "Player" skill category.
        skillCategory = "Player";
    }


    /// <summary>
    /// The names given here are the keys every ChangeState call uses; the polling loops also depend
    /// on "RunToTarget" containing "Run" and "ShootFireArcState" containing "Shoot".
    /// </summary>
    public void InitFSM()
    {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new RunState("Run", fsm, this));
        fsm.AddState(new RunToTargetState("RunToTarget", fsm, this));
        fsm.AddState(new NpcDashState("Dash", fsm, this));
        fsm.AddState(new NpcSlideState("Slide", fsm, this));
        fsm.AddState(new ShootFireArcState("ShootFireArcState", fsm, this));

        // Enters Idle right away, so the machine has a current state before FixedUpdate starts
        // forwarding to it.
        fsm.ChangeState(fsm.defaultStateName, false);
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Physics-step work such as MoveToTarget, DashToTarget and slide movement runs here rather
        // than in the states' Update.
        fsm.currentState.FixedUpdate();
    }


    /// <summary>
    /// One cycle: walk to shootPosition, fire six arcs 0.15 s apart, wait for the shoot state to
    /// end, pause, walk back to startPosition and then startPositionOffset, pause again. It never
    /// returns; only stopping the coroutine ends it.
    /// </summary>
    public IEnumerator ArcanaPracticeLoop()
    {
        while (true)
        {
            // Started rather than yielded; StartCoroutine runs MoveToPosition up to its first
            // yield, so movingToPosition is already true when the wait loop first checks it.
            StartCoroutine(MoveToPosition(shootPosition));
            while (movingToPosition)
                yield return null;

            inputVector = shootVector;
            // Six requests 0.15 s apart give about 0.9 s of firing; the shoot state's OnEnter is
            // what spawns each arc and flips the hand and arc side.
            for (int i = 0; i < 6; i++)
            {
                fsm.ChangeState("ShootFireArcState", true);
                yield return waitForShotDelay;
            }
            // Matches any state name containing "Shoot"; the shoot state hands back to Idle once
            // its animation has played past the exit threshold.
            while (fsm.currentStateName.Contains("Shoot"))
                yield return null;

            // Zeroed so IdleState, which switches to Run whenever inputVector has a direction,
            // stays idle instead of running off to the right.
            inputVector = Vector3.zero;
            yield return Globals.waitForOne;
            
            StartCoroutine(MoveToPosition(startPosition));
            while (movingToPosition)
                yield return null;
            
            StartCoroutine(MoveToPosition(startPositionOffset));
            while (movingToPosition)
                yield return null;

            yield return Globals.waitForOne;
        }
    }


    /// <summary>
    /// Publishes the target, switches to RunToTarget, then waits while the state name contains
    /// "Run" before clearing the flag. That test also matches plain "Run", so if RunToTarget hands
    /// back to Idle and Idle then goes to Run on a non-neutral inputVector, the wait goes on until
    /// that run ends too.
    /// </summary>
    public IEnumerator MoveToPosition(Vector3 targetVec)
    {
        if (movingToPosition)
            yield break;
        
        movingToPosition = true;
        targetVector = targetVec;

        fsm.ChangeState("RunToTarget", false);
        // Yields one frame before the first check of the state name.
        yield return null;

        while (fsm.currentStateName.Contains("Run"))
            yield return null;
        movingToPosition = false;
    }


    /// <summary>
    /// Each pass flips direction, steps 0.5 units along that direction, then dashes along it and
    /// waits 0.375 s. On every fourth pass it also steps and dashes downward, waits 1.25 s and
    /// walks back to myOrigin. flipDirection starts false and is toggled first, so the order is
    /// right, left, right, left, then down.
    /// </summary>
    public IEnumerator DashPracticeLoop()
    {
        int dashCounter = 4;

        bool flipDirection = false;
        WaitForSeconds dashDelay = new WaitForSeconds(0.375f);
        WaitForSeconds cycleDelay = new WaitForSeconds(1.25f);

        while (true)
        {
            flipDirection = !flipDirection;
            // Example for the right case: (1, 0.25) has length about 1.031, so the dash vector is
            // about (0.970, 0.243) and the preceding step offset is about (0.485, 0.121).
            Vector3 calcDashVector = (((flipDirection) ? Vector3.right : Vector3.left) + (Vector3.up * 0.25f)).normalized;
            // Yielded directly, so the loop resumes when the move finishes; if a move is already
            // in progress, MoveToPosition returns at once and so does this wait.
            yield return StartCoroutine(MoveToPosition(transform.position + (calcDashVector * 0.5f)));
            // Both vectors must be set before entering Dash: the dash state fires its air burst
            // along dashVector, and the slide that follows copies dashVector into moveVector.
            movement.moveVector = calcDashVector;
            movement.dashVector = calcDashVector;
            fsm.ChangeState("Dash", true);
            // wait for dash to end
            yield return dashDelay;

            // Starts at 4, so the fourth horizontal dash brings it to 0 and triggers the downward
            // dash and the return; it is then reset to 4.
            dashCounter -= 1;
            if (dashCounter <= 0)
            {
                // Move down
                calcDashVector = Vector2.down;
                yield return StartCoroutine(MoveToPosition(transform.position + (calcDashVector * 0.5f)));
                movement.moveVector = calcDashVector;
                movement.dashVector = calcDashVector;
                fsm.ChangeState("Dash", true);
                // wait for dash to end
                yield return dashDelay;

                // Wait for cycle
                yield return cycleDelay;

                // Move back
                yield return StartCoroutine(MoveToPosition(myOrigin));
                dashCounter = 4;
            }

            // One frame between passes, so a pass that ran no waits still yields.
            yield return null;
        }
    }



    // States...
    public class IdleState : State<NpcWizard>
    {
        public IdleState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity) { }

        /// <summary>
        /// Any facing other than Left counts as facing right. The clip name is the state name plus
        /// the enum name, e.g. "Idle" with Left gives "IdleLeft".
        /// </summary>
        public override void OnEnter()
        {
            parent.isFacingRight = !(parent.facingDirection == FacingDirection.Left);
            parent.anim.PlayDirectional(name + parent.facingDirection, -1);
        }

        public override void Update()
        {
            // This is the only way out of Idle, which is why the loops must zero inputVector to
            // keep the wizard still.
            if (Globals.GetPrimaryDirection(parent.inputVector) != FacingDirection.Neutral)
            {
                fsm.ChangeState("Run", false);
                return;
            }
        }
    }


    public class RunState : State<NpcWizard>
    {
        private FacingDirection inputDir;

        public RunState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity) { }


        public override void OnEnter()
        {
            // Faces a point one inputVector away from the wizard, so facing follows the input
            // direction.
            parent.FaceTarget(parent.transform.position + parent.inputVector);
            parent.anim.PlayDirectional(name + parent.facingDirection, -1);
            parent.movement.moveVector = parent.inputVector;
        }


        public override void Update()
        {
            // A neutral input ends the run and returns to Idle in the same frame, before any
            // movement is applied.
            inputDir = Globals.GetPrimaryDirection(parent.inputVector);
            if (inputDir == FacingDirection.Neutral)
            {
                fsm.ChangeState(fsm.defaultStateName, false);
                return;
            }

            // The clip is replayed only when the primary direction changes, so it is not restarted
            // every frame.
            if (parent.facingDirection != inputDir)
            {
                parent.facingDirection = inputDir;
                parent.anim.PlayDirectional(name + parent.facingDirection, -1);
            }

            // Reapplied every Update so a change to inputVector takes effect at once; this state
            // moves from Update, not from FixedUpdate.
            parent.movement.moveVector = parent.inputVector;
            parent.movement.MoveToMoveVector();
        }


        public override void OnExit()
        {
            // Cleared so no leftover move vector carries into the next state.
            parent.movement.moveVector = Vector3.zero;
        }
    }

    
    // Same as RunState, but moves to the target position with the movement's MoveToTarget function
    public class RunToTargetState : State<NpcWizard>
    {
        private FacingDirection facingDir;

        public RunToTargetState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity) { }

        /// <summary>
        /// Set from MoveToTarget's result in FixedUpdate and read in Update; once true, FixedUpdate
        /// stops moving and the next Update returns to Idle.
        /// </summary>
        private bool moveComplete;
        public override void OnEnter()
        {
            parent.FaceTarget(parent.targetVector);
            // Uses the literal "Run" prefix instead of the state name, so it shares the Run clips,
            // e.g. "RunLeft".
            parent.anim.PlayDirectional("Run" + parent.facingDirection, -1);
            moveComplete = false;
        }


        public override void Update()
        {
            if (moveComplete)
            {
                fsm.ChangeState(fsm.defaultStateName, false);
                return;
            }

            // Facing is taken from the movement's moveVector, not from inputVector, which the
            // arcana loop may have zeroed.
            facingDir = Globals.GetPrimaryDirection(parent.movement.moveVector);
            if (parent.facingDirection != facingDir)
            {
                parent.facingDirection = facingDir;
                parent.anim.PlayDirectional("Run" + facingDir, -1);
            }
        }


        public override void FixedUpdate()
        {
            if (moveComplete == false)
                moveComplete = parent.movement.MoveToTarget((Vector2)parent.targetVector, 0.25f, 0f, false, true);
        }

        public override void OnExit()
        {
            parent.movement.moveVector = Vector3.zero;
            // Zeroed on every exit, so targetVector only holds a value during a run-to-target.
            parent.targetVector = Vector3.zero;
        }
    }

    
    public class NpcDashState : State<NpcWizard>
    {
        private bool finishedDashing;
        /// <summary>
        /// Built once in the constructor and reused for every dash with its value refreshed on
        /// entry.
        /// </summary>
        private NumVarStatMod dashDurationMod;
        /// <summary>
        /// Dash length in seconds, used both for the stat override and to seed dashTimer.
        /// </summary>
        private float dashDuration = 0.125f;

        public NpcDashState(string newName, FSM newFSM, NpcWizard newEnt) : base(newName, newFSM, newEnt) { dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods, false, false); }

        public override void OnEnter()
        {
            finishedDashing = false;

            dashDurationMod.modValue = dashDuration;
            // The override is added on entry and removed by ID on exit, so it only affects dashes
            // made in this state.
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;
            parent.anim.PlayDirectional("Dash" + parent.facingDirection.ToString(), -1);
            // Reads dashVector on entry, so callers must set it before changing to Dash.
            DashAirBurstPool.Burst(parent.attackOriginTrans.position, parent.movement.dashVector, true);
            SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24, -1, SoundManager.StandardPitchRange);
        }


        public override void Update()
        {
            // The change of state happens in Update, after FixedUpdate has flagged the dash as
            // done.
            if (finishedDashing)
                ExitTransition();
        }


        public override void FixedUpdate()
        {
            // DashToTarget returning true marks the dash as done; EndMovement is called once here.
            if (!finishedDashing)
                if (parent.movement.DashToTarget())
                {
                    finishedDashing = true;
                    parent.movement.EndMovement();
                }
        }


        public override void OnExit()
        {
            base.OnExit();
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
            // A dash cut short by another state change still gets EndMovement; a finished one is
            // not ended twice.
            if (!finishedDashing)
                parent.movement.EndMovement();
        }


        public virtual void ExitTransition()
        {
            // A completed dash always chains into Slide rather than Idle.
            fsm.ChangeState("Slide", false);
        }
    }

    public class NpcSlideState : State<NpcWizard>
    {
        private NumVarStatMod slideMoveSpeedMod;
        /// <summary>
        /// The slide lasts 0.25 s, measured by this stopwatch.
        /// </summary>
        private ChaosQuickStopwatch slideStopwatch = new ChaosQuickStopwatch(0.25f);
        private float dustAngle;
        public float slideSpeed = 5;
        private bool finishedSliding;

        public NpcSlideState(string newName, FSM newFSM, NpcWizard newEnt) : base(newName, newFSM, newEnt) { slideMoveSpeedMod = new NumVarStatMod(newName, 0, 10, VarStatModType.OverrideWithMods, false); }


        public override void OnEnter()
        {
            parent.anim.PlayDirectional("Slide" + parent.facingDirection, -1);
            // The slide carries on along the dash direction.
            parent.movement.moveVector = parent.movement.dashVector;
            dustAngle = Globals.GetRotationVector((Vector3)parent.movement.dashVector).z;

            // Restarted on each entry; the slide ends once the stopwatch stops running.
            slideStopwatch.IsRunning = true;
            finishedSliding = false;
        }


        public override void Update()
        {
            if (finishedSliding)
                fsm.ChangeState(fsm.defaultStateName, false);
        }


        public override void FixedUpdate()
        {
            if (!finishedSliding)
            {
                // Read before this tick's movement, so the tick that notices the end still moves
                // once more.
                finishedSliding = !slideStopwatch.IsRunning;
                // Mathf.Lerp clamps t to 0..1, so the speed stays between half and full
                // slideSpeed; with slideSpeed 5 it is 2.5 at the start, 3.75 halfway, 5 at the
                // end.
                slideMoveSpeedMod.modValue = Mathf.Lerp(slideSpeed * 0.5f, slideSpeed, slideStopwatch.TimePercentage);
                // The mod's value is updated and added every tick; it is removed on exit.
                parent.movement.moveSpeedStat.AddMod(slideMoveSpeedMod);
                parent.movement.MoveToMoveVector();
            }
        }


        public override void OnExit()
        {
            // Removes the speed override and stops movement whichever way the slide ends.
            parent.movement.moveSpeedStat.RemoveMod(slideMoveSpeedMod);
            parent.movement.EndMovement();
        }
    }


    /// <summary>
    /// Base state for shots: the subclass constructor supplies projPrefab and skillID, and OnEnter
    /// spawns one projectile each time the state is entered. It returns to Idle once the animation
    /// has played past animExitThreshold.
    /// </summary>
    public class ShootProjectileState : State<NpcWizard>
    {
        private float animStartTime;
        private float animExecTime = 0.5f;
        private float animExitThreshold = 1;
        protected string skillID;
        protected GameObject projPrefab;

        protected Projectile curProj;


        public ShootProjectileState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity) { }


        public override void OnEnter()
        {
            parent.FaceTarget(parent.transform.position + parent.inputVector);

            parent.anim.PlayDirectional((parent.forehandAnim ? "Forehand" : "Backhand") + parent.facingDirection, -1, animStartTime);
            parent.forehandAnim = !parent.forehandAnim;
            // Spawned one inputVector away from the attack origin and rotated to the input
            // direction; with shootVector (1,0,0) that is one unit right of the origin.
            curProj = Globals.ChaosInst<Projectile>(projPrefab, null, (Vector2)(parent.attackOriginTrans.position + parent.inputVector), Globals.GetRotationQuaternion((Vector2)parent.inputVector));
            curProj.parentObject = parent.gameObject;
            curProj.parentEntity = parent;
            // Combines the wizard's skillCategory with the subclass's skillID.
            curProj.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            curProj.UpdateCalculatedDamage(true);
            curProj.attackBox.atkInfo.shakeCamera = false;
        }


        public override void Update()
        {
            if (parent.anim.AnimPlayed(animExitThreshold))
            {
                fsm.ChangeState(fsm.defaultStateName, false);
                return;
            }
        }
    }
    
    public class ShootFireArcState : ShootProjectileState
    {
        /// <summary>
        /// Flipped on every shot, so consecutive arcs alternate the positiveApproach flag.
        /// </summary>
        private bool positiveArc = true;

        /// <summary>
        /// Sets the prefab to FireArc's, which the cast in OnEnter relies on.
        /// </summary>
        public ShootFireArcState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity) { projPrefab = FireArc.Prefab; skillID = Player.ShootFireArc.staticID; }


        public override void OnEnter()
        {
            base.OnEnter();

            // Runs after base.OnEnter has spawned curProj, so the arc is configured right after it
            // is created.
            FireArc fireArc = (FireArc)curProj;
            fireArc.targetVector = parent.inputVector;
            fireArc.positiveApproach = positiveArc;
            positiveArc = !positiveArc;
            // A fresh range between 3 and 8 for every shot.
            fireArc.arcRange = UnityEngine.Random.Range(3f, 8f);

            fireArc.flyTime = 0.75f;
            // Knockback is pushed along the shot direction.
            fireArc.attackBox.knockbackOverwriteVector = parent.inputVector;

            // Emits a pooled fire burst at the attack origin, rotated to the shot direction.
            FireBurst burst = PoolManager.GetPoolItem<FireBurst>();
            burst.EmitSingle(3, parent.attackOriginTrans.position, null, Globals.GetRotationVector(parent.inputVector));
        }
    }
}
