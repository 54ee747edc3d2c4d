/*
 * Spawns a short-lived decoy that dashes along a given vector, then stands idle while its light
 * dims, and finally removes itself. Start registers it as an ally and as a summon of its player,
 * attaches a countdown bar, starts two stopwatches and enters the Dash state. The nested states
 * then carry it from Dash to Idle to Dead. Both the Dead state and the longer backup timer end in
 * DestroyDecoy, which undoes the registrations made in Start.
 */
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class DecoyDash : Entity
{
    public Player parentPlayer;
    public float summonDuration = 3f;
    public CastBar durationBar;
    public Vector2 dashVector = Vector2.zero;

    /// <summary>
    /// This stopwatch expires after summonDuration and moves Idle to Dead. The life stopwatch runs
    /// twice as long and destroys the decoy from Update if the state machine has not already done
    /// so.
    /// </summary>
    int durationStopwatchID;
    int lifeStopwatchID;
    new Light light;
    new SpriteRenderer sprite;
    public float paletteIndex;

    public override void Awake()
    {
        base.Awake();
        light = GetComponentInChildren<Light>();
        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        InitFSM();
    }

    public override void Start()
    {
        base.Start();
        GameController.allies.Add(gameObject);
        if (parentPlayer != null)
        {
            parentPlayer.playerSummonsList.Add(gameObject);
        }

        // The palette index must be assigned before Start runs, because it is only read here.
        sprite.material.SetFloat("_PaletteIndex", paletteIndex);

        // The bar is created under the decoy's parent rather than as a child, so DestroyDecoy has
        // to destroy it explicitly.
        durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab, transform.parent);
        durationBar.parentTrans = transform;
        durationBar.SetBarDimensions(0.44f, 0.56f, 0.45f, 0.46f);
        durationBar.StartCountDown(summonDuration);

        durationStopwatchID = ChaosStopwatch.Begin(summonDuration);
        lifeStopwatchID = ChaosStopwatch.Begin(summonDuration * 2);

        TogglePreventFallCollider(false);

        // This overrides the Idle default, so every decoy begins by dashing.
        fsm.ChangeState("Dash");
    }

    void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this));
        fsm.AddState(new DeadState("Dead", fsm, this));
    }

    public override void Update()
    {
        base.Update();

        if (ChaosStopwatch.Check(lifeStopwatchID))
        {
            DestroyDecoy();
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // Physics-rate work, such as the dash movement, runs in each state's FixedUpdate.
        fsm.currentState.FixedUpdate();
    }



    public void DestroyDecoy()
    {
        GameController.allies.Remove(gameObject);
        if (parentPlayer != null)
        {
            parentPlayer.playerSummonsList.Remove(gameObject);
        }
        Destroy(durationBar.gameObject);

        Destroy(gameObject);
    }

    public class IdleState : State<DecoyDash>
    {
        float baseLightIntensity;
        float baseSummonDuration;
        public IdleState (string stateName, FSM parentFSM, DecoyDash parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.anim.PlayDirectional("Idle" + parent.facingDirection);
            parent.rigidbody2D.velocity = Vector2.zero;
            // Stores the part of the intensity above 1, so the light scales down to a floor of 1.
            // For example, intensity 3 and duration 3 with 1.5 seconds left gives 1 + 2 × 0.5 = 2.
            baseLightIntensity = parent.light.intensity - 1;
            baseSummonDuration = parent.summonDuration;
        }

        public override void Update()
        {
            parent.light.intensity = 1 + baseLightIntensity * (ChaosStopwatch.GetRemainingTime(parent.durationStopwatchID) / baseSummonDuration);
            if (ChaosStopwatch.Check(parent.durationStopwatchID))
            {
                fsm.ChangeState("Dead");
            }
        }
    }

    public class DashState : State<DecoyDash>
    {
        bool dashFinished = false;
        public DashState(string stateName, FSM parentFSM, DecoyDash parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.FaceTarget((Vector2)parent.transform.position + parent.dashVector);

            // The movement component reads the dash from its own field, so the vector is copied
            // there before the first FixedUpdate.
            parent.movement.dashVector = parent.dashVector;
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);

            SoundManager.PlayAudioWithDistance("Dash", parent.transform.position);

            dashFinished = false;

        }

        public override void Update()
        {
            // The switch to Idle waits until the Update after FixedUpdate has flagged the dash as
            // finished.
            if (dashFinished)
            {
                fsm.ChangeState("Idle");
                return;
            }
        }

        public override void FixedUpdate()
        {
            if (dashFinished)
            {
                return;
            }

            // DashToTarget returning true marks the dash toward movement.dashVector as complete.
            if (parent.movement.DashToTarget())
            {
                dashFinished = true;
            }
        }
    }

    public class DeadState : State<DecoyDash>
    {
        public DeadState(string stateName, FSM parentFSM, DecoyDash parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.DestroyDecoy();
        }
    }
}
