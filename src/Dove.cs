/*
 * A harmless critter that idles, hops around, flies off when approached and takes one point of
 * damage when stepped on. Idle polls each frame for a target within 4.5 units and switches to Fly
 * when it finds one; otherwise it may start a run of one to three hops in Roam or randomly flip
 * its facing. hopStopwatchID and turnStopwatchID hold the cooldowns between hops and turns. Roam
 * counts hops down through hopCounter and returns to Idle, starting the hop cooldown. Fly, which
 * is also registered as the Fall state, moves the dove along a fixed vector until a 6-second timer
 * ends or it is 18 units from the target, then destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class Dove : Enemy
{
    public bool disableRoam;
    public bool disableRandomTurn;
    [HideInInspector] public int hopCounter;
    [HideInInspector] public SortSpriteLayer spriteSorter;
    private float turnCooldown = 1f;
    private float hopCooldown = 3f;
    private int turnStopwatchID = -1;
    private int hopStopwatchID = -1;

    private static GameObject prefab;
    public static new GameObject Prefab
    {
        // Loads the prefab from ChaosBundle on first access and caches it in the static field for
        // later reads.
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/Dove.prefab")); }
    }

    public override void Awake()
    {
        // Set ahead of base.Awake so the flag is already true while the base setup runs.
        disablePreventFallCollider = true;
        base.Awake();

        facingDirection = FacingDirection.Right;

    }

    public override void InitComponents()
    {
        base.InitComponents();
        spriteSorter = GetComponent<SortSpriteLayer>();
    }

    public override void InitAudio() { }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new DoveRoamState("Roam", fsm, this));
        fsm.AddState(new DoveIdleState("Idle", fsm, this));
        fsm.AddState(new DoveFlyState("Fly", fsm, this));
        fsm.AddState(new DoveFlyState("Fall", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }


    public override void Start()
    {
        base.Start();
        // Takes the dove out of GameController.enemies after base.Start, so it is not kept in that
        // list with the other enemies.
        GameController.enemies.Remove(gameObject);
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        // A player's floor-contact collider, or anything tagged Enemy, touching the dove deals one
        // point of "Step" damage.
        if ((col.gameObject.name.Contains("FloorContact") && col.gameObject.tag == "Player") || col.gameObject.tag == "Enemy")
        {
            AttackInfo attackInfo = new AttackInfo();
            attackInfo.skillID = "Step";
            attackInfo.damage = 1;
            health.TakeDamage(attackInfo);
        }
    }

    public Vector2 GetRandomMoveVector()
    {
        Vector3 targetPosition = GetAvailableNearbyLocation((Vector2)transform.position);
        Vector2 moveVector = (targetPosition - transform.position).normalized;
        // Jitters each axis by up to ±0.2 without renormalising, so the result can be slightly
        // longer or shorter than 1; e.g. (1, 0) may become (0.85, 0.12).
        moveVector = new Vector2(moveVector.x + UnityEngine.Random.Range(-0.2f, 0.2f), moveVector.y + UnityEngine.Random.Range(-0.2f, 0.2f));
        FaceTarget(transform.position + (Vector3)moveVector, 4, false);
        return moveVector;
    }


    public class DoveIdleState : State<Dove>
    {
        public DoveIdleState(string stateName, FSM parentFSM, Dove parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.anim.Play("Idle");
        }

        public override void Update()
        {
            // Re-scans every frame; a target within 4.5 units is stored on the dove, where
            // DoveFlyState.OnEnter reads it to pick the flee direction.
            parent.closestTargetInfo = GetClosestTarget(parent.targetGroup, parent.transform.position, 4.5f, false);
            if (parent.closestTargetInfo != null)
            {
                parent.fsm.ChangeState("Fly");
            }
            else
            {
                // Once the hop cooldown has passed, each frame has a 25% chance of starting a hop
                // run; Random.Range(1, 4) on ints gives 1, 2 or 3 hops.
                if (parent.disableRoam == false && ChaosStopwatch.Check(parent.hopStopwatchID) && UnityEngine.Random.value <= 0.25f)
                {
                    parent.hopCounter = UnityEngine.Random.Range(1, 4);
                    parent.movement.moveVector = parent.GetRandomMoveVector();
                    parent.FaceTarget(parent.transform.position + (Vector3)parent.movement.moveVector, 2, false);
                    parent.fsm.ChangeState("Roam");
                }
                else if (parent.disableRandomTurn == false && ChaosStopwatch.Check(parent.turnStopwatchID))
                {
                    // The turn cooldown restarts on every check, so a facing flip is rolled once
                    // per second with a 20% chance.
                    parent.turnStopwatchID = ChaosStopwatch.Begin(parent.turnCooldown);
                    if (UnityEngine.Random.value <= 0.2f)
                    {
                        if (parent.facingDirection == FacingDirection.Right)
                        {
                            parent.facingDirection = FacingDirection.Left;
                        }
                        else
                        {
                            parent.facingDirection = FacingDirection.Right;
                        }
                    }
                }
            }
        }
    }


    public class DoveRoamState : State<Dove>
    {
        bool firstFrame = false;

        public DoveRoamState(string stateName, FSM parentFSM, Dove parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.anim.Play("Hop", -1, 0);
            firstFrame = true;
        }

        public override void Update()
        {
            // Skips the frame on which Hop was just restarted, so AnimPlayed is first checked on
            // the following frame.
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }
            if (parent.anim.AnimPlayed())
            {
                parent.hopCounter--;
                // E.g. with hopCounter 2, the first finished hop re-enters Roam, which replays Hop
                // from its first frame; the second drops the counter to 0, starts the 3-second hop
                // cooldown and returns to Idle.
                if (parent.hopCounter <= 0)
                {
                    parent.hopStopwatchID = ChaosStopwatch.Begin(parent.hopCooldown);
                    parent.fsm.ChangeState("Idle");
                }
                else
                {
                    parent.fsm.ChangeState("Roam", true);
                }
            }
            else
            {
                parent.movement.MoveToMoveVector();
            }
        }

        public override void OnExit()
        {
            parent.movement.EndMovement();
        }
    }


    public class DoveFlyState : State<Dove>
    {
        NumVarStatMod flyMoveSpeedMod;
        ChaosQuickStopwatch flyTimer;
        float maxFlyTime = 6f;
        public DoveFlyState(string stateName, FSM parentFSM, Dove parentEntity) : base(stateName, parentFSM, parentEntity) {
            // The speed multiplier in 0.6–1.4 is rolled once per state instance, so the Fly and
            // Fall states each keep their own factor on every entry.
            flyMoveSpeedMod = new NumVarStatMod("FlyMoveSpeed", UnityEngine.Random.Range(0.6f, 1.4f), 10, VarStatModType.Multiplicative, false, false);
        }

        public override void OnEnter()
        {
            parent.anim.Play("Fly");
            // Moves the sprite onto the Overlay sorting layer and stops SortSpriteLayer from
            // changing it while the dove flies.
            parent.spriteSorter.enabled = false;
            parent.spriteRenderer.sortingLayerName = "Overlay";
            parent.spriteRenderer.sortingOrder = 1;
            float vAxis = 1;
            float hAxis = 1;
            // Each axis points away from the target: a dove at (0, 0) with the target at (2, 1)
            // gets hAxis and vAxis of -1, so it heads down-left at roughly (-0.9, -0.4).
            if (parent.closestTargetInfo != null)
            {
                if (parent.transform.position.y < parent.closestTargetInfo.transform.position.y)
                {
                    vAxis = -1;
                }
                if (parent.transform.position.x < parent.closestTargetInfo.transform.position.x)
                {
                    hAxis = -1;
                }
            } else
            {
                vAxis = UnityEngine.Random.value > 0.5f ? -1 : 1;
                hAxis = UnityEngine.Random.value > 0.5f ? -1 : 1;
            }
            // The vector is not normalised; the x magnitude lies in 0.75–1 and the y magnitude in
            // 0.25–0.66, so the flight is mostly horizontal.
            parent.movement.moveVector = new Vector3(UnityEngine.Random.Range(0.75f, 1f) * hAxis, UnityEngine.Random.Range(0.25f, 0.66f) * vAxis);
            parent.movement.moveSpeedStat.AddMod(flyMoveSpeedMod);
            parent.FaceTarget(parent.transform.position + (Vector3)parent.movement.moveVector, 2, false);
            flyTimer = new ChaosQuickStopwatch(maxFlyTime);
            flyTimer.IsRunning = true;
        }

        public override void Update()
        {
            // Without a target, dist stays at 18, which meets the limit, so the dove is destroyed
            // on its first update.
            float dist = 18f;
            if (parent.closestTargetInfo != null)
            {
                // Uses the target's live transform position while it still exists, otherwise the
                // position stored in the target info.
                if (parent.closestTargetInfo.transform != null)
                {
                    dist = Vector3.Distance(parent.closestTargetInfo.transform.position, parent.transform.position);
                } else
                {
                    dist = Vector3.Distance(parent.closestTargetInfo.position, parent.transform.position);
                }
            }
            if (flyTimer.IsRunning == false || dist >= 18f)
            {
                Destroy(parent.gameObject);
            } else
            {
                parent.movement.MoveToMoveVector();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Removes the modifier by its ID so moveSpeedStat does not keep the fly multiplier
            // after the state is left.
            parent.movement.moveSpeedStat.RemoveMod(flyMoveSpeedMod.ID);
        }
    }
}
