/*
 * Sends an entity's state machine to a Fall state when the center of its floor-contact collider
 * lies over the pit layer. Each Update skips entities that are airborne, falling, dead or
 * fast-moving, and records the last position off a pit. When ignoreFall is on and the pits item is
 * held, a timed grace period shown on the HUD cast bar runs before the fall. Start finds the
 * contact child, and Update disables the component when the contact, its collider or the FSM is
 * missing.
 */
using UnityEngine;
using System;

[AddComponentMenu("Chaos/Components/Fall")]
public class Fall : ComponentBase {
    // collider used to detect whether the entity is falling or not
    public GameObject floorContact;
    // collider used to read the size of the entity
    public Collider2D fallCol;
    // True = fallCol collider checks bounds from the center of the collider. False = fallCol collider checks bounds from the bottom of the collider.
    public bool centerFall = false;

    public bool disableFallTransition;
    public Vector3 preFallPos;

    bool isReady = false;

    public BoolVarStat ignoreFall;
    bool ignoreFallStarted = false;
    int ignoreFallStopwatchID;
    public PlayerHUD playerHUD;
    float ignoreFallDuration = 2.0f;
    public bool hasIgnorePitsItem = false;

    bool IsAirborne
    {
        get
        {
            return entityScript != null && entityScript.airborneStat.CurrentValue;
        }
    }

    public override void Start()
    {
        base.Start();

        // Searches for a child named preventfall, or for floorcontact when the entity disables the
        // prevent-fall collider; names match case-insensitively and the first match wins.
        bool findPreventFallObj = true;
        if (entityScript != null)
        {
            if (entityScript.disablePreventFallCollider)
            {
                findPreventFallObj = false;
            }
        }

        GameObject childObject;
        for (int i = 0; i < transform.childCount; i++)
        {
            childObject = transform.GetChild(i).gameObject;

            if (findPreventFallObj && childObject.name.ToLower().Contains("preventfall"))
            {
                floorContact = childObject;
                break;
            }

            if (!findPreventFallObj && childObject.name.ToLower().Contains("floorcontact"))
            {
                floorContact = childObject;
                break;
            }
        }

        if (floorContact != null)
        {
            base.Start();
            fallCol = floorContact.GetComponent<Collider2D>();
        }

        isReady = !(floorContact == null || fallCol == null || parentFSM == null);
    }

    void Update()
    {
        if (!isReady)
        {
            enabled = false;
            return;
        }

        // Speeds of 20 units per second or more (400 squared) never trigger a fall.
        if (
            disableFallTransition
            || IsAirborne
            || parentFSM.currentStateName.Contains("Fall")
            || parentFSM.currentStateName.Contains("Dead")
            || rigidbody2D.velocity.sqrMagnitude >= minSqrVelocityToNotFall)
        {
            return;
        }


        // Off a pit, the position is stored as preFallPos and any running grace countdown is
        // cancelled.
        if (!CheckOnPit())
        {
            preFallPos = transform.position;
            if (ignoreFallStarted)
            {
                ignoreFallStarted = false;
                if (playerHUD != null && playerHUD.castBar != null)
                {
                    playerHUD.castBar.StopCasting();
                }
            }
            return;
        }

        if (ignoreFall.CurrentValue)
        {
            // With ignoreFall on but no pits item, the entity never falls.
            if (!hasIgnorePitsItem)
            {
                return;
            }

            PoolManager.GetPoolItem<AirWalkEmitter>().EmitSingle(1, new Vector3(entityScript.lastTileCol, -entityScript.lastTileRow));
            // The first pit frame starts a 2 second stopwatch and countdown, and later frames fall
            // once the stopwatch reports it has ended.
            if (!ignoreFallStarted)
            {
                ignoreFallStarted = true;
                if (playerHUD != null && playerHUD.castBar != null)
                {
                    playerHUD.castBar.StartCountDown(ignoreFallDuration);
                }
                ignoreFallStopwatchID = ChaosStopwatch.Begin(ignoreFallDuration);
                return;
            }

            // if stopwatch doesn't return true for ignore fall duration end, do not continue
            if (!ChaosStopwatch.Check(ignoreFallStopwatchID))
            {
                return;
            }
            ignoreFallStarted = false;
            if (playerHUD != null && playerHUD.castBar != null)
            {
                playerHUD.castBar.StopCasting();
            }
        }

        TransitionToFall();
    }

    public static float minSqrVelocityToNotFall = 400;
    Collider2D[] pointHits = new Collider2D[10];
    public bool CheckOnPit()
    {
        // Tests only the single point at the collider's bounds center, using a 10-slot buffer for
        // hits.
        return fallCol != null &&
                Physics2D.OverlapPointNonAlloc(fallCol.bounds.center, pointHits, ChaosCollisions.layerPit) > 0;
    }

    /// <summary>
    /// Uses the same pit test as Update but without the airborne, state, velocity and item checks.
    /// </summary>
    public bool CheckForFall()
    {
        return isReady

        && !disableFallTransition

        && !ignoreFall.CurrentValue

        && CheckOnPit();

    }

    public void TransitionToFall()
    {
        // Entities that have no Fall state are left alone.
        if (!parentFSM.HasState("Fall"))
        {
            return;
        }

        parentFSM.QueueChangeState("Fall");
    }
}
