/*
 * Base behaviour for collectible pickups. Activate starts a movement stopwatch and, when
 * useLifeTime is set, a lifetime stopwatch. Update disables the item once its lifetime ends and
 * passes interact presses to OnInteract. FixedUpdate first flies the item along an arc toward
 * targetVector until it drops below its start height or the movement time runs out, then waits out
 * autoPickupDelayTimer, then homes toward the closest player in range. SetInitDistance prepares
 * the arc from the current targetVector, and Disable and Reset return the item to a reusable
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupItem : MonoBehaviour
{
    /// <summary>
    /// Hides the inherited rigidbody2D member; Awake fills it.
    /// </summary>
    public new Rigidbody2D rigidbody2D;
    public bool lockOnPlayer;
    public bool increaseSpeedOverTime;

    /// <summary>
    /// currentSpeed grows during homing when increaseSpeedOverTime is set, and originalSpeed is the
    /// base of its clamp range.
    /// </summary>
    private float currentSpeed,originalSpeed;
    protected int lifeStopwatchID;

    public bool useLifeTime = true;
    public float autoPickupDelay;
    /// <summary>
    /// Counts down in FixedUpdate before homing starts, and Reset reloads it from autoPickupDelay.
    /// </summary>
    public float autoPickupDelayTimer;

    public bool finishedMoving;
    public bool stopMovementOnFall;

    [HideInInspector]
    public Collider2D itemFloorCollider;
    private int movingStopwatchID;
    public Vector2 targetVector;
    /// <summary>
    /// Half the starting horizontal gap to the target: while the remaining gap is larger the arc
    /// rises, and after that it falls.
    /// </summary>
    public float initXDistance;
    private float initHeight;
    private bool finishedUpMove;
    /// <summary>
    /// Passed as the third argument to MoveToTarget during the arc. SetInitDistance sets it to 12,
    /// it drops by 10 per second while rising, and it grows by 10 per second while falling.
    /// </summary>
    private float simGrav;

    public float lifeTime = 10f;
    public bool autoPickup = true;
    public float speedModifier = 3f,autoPickupRange = 3f;
    public float fallRadius = 0.25f;
    public float maxMovingTime = 1f;

    [HideInInspector]
    public float overheadPromptHeight = 3f;
    public CircleCollider2D pickupCollider;
    [HideInInspector]
    public List<Player> players;
    [HideInInspector]
    public Movement movement;
    [HideInInspector]
    public TargetInfo targetPlayerInfo;
    public bool requireInteract;

    private static ParticleSystemOverride _sparkleOverride;

    public float LifeTimeRemaining
    {
        get
        {
            return ChaosStopwatch.GetRemainingTime(lifeStopwatchID);
        }
    }

    /// <summary>
    /// Created on first read and shared by every pickup.
    /// </summary>
    public static ParticleSystemOverride SparkleOverride
    {
        get
        {
            if(_sparkleOverride == null)
            {
                _sparkleOverride = new ParticleSystemOverride()
                    {
                        radius = 0.1f,
                        startLifetime = 1f
                    };
            }
            return _sparkleOverride;
        }
    }

    private OverheadPrompt overHeadPrompt;
    public OverheadPrompt CurrentOverheadPrompt
    {
        get
        {
            return overHeadPrompt ??
                (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());
        }
        set
        {
            // Only assigning null has an effect: it hides and releases the current prompt. A
            // non-null value is ignored, and the next read fetches a fresh prompt from the pool.
            if(value == null && overHeadPrompt != null)
            {
                overHeadPrompt.HidePrompt();
                overHeadPrompt = null;
            }
        }
    }

    NumVarStatMod speedUpOverTimeMod;

    public virtual void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        movement = GetComponent<Movement>();

        if(movement != null)
        {
            speedUpOverTimeMod = new NumVarStatMod("SpeedUpOverTime",
                0f,10,VarStatModType.Override,false,false);
            // Both speeds start from the move speed as it stands at Awake.
            currentSpeed = movement.moveSpeedStat.CurrentValue;
            originalSpeed = movement.moveSpeedStat.CurrentValue;
        }

        // Children are found by name, and a missing child leaves the matching field as it was.
        Transform itemFloorColTrans = transform.Find("ItemFloorCollider");
        if(itemFloorColTrans != null)
        {
            itemFloorCollider = itemFloorColTrans.GetComponent<Collider2D>();
        }

        Transform itemHitBoxTrans = transform.Find("ItemHitBox");
        if(itemHitBoxTrans != null)
        {
            pickupCollider = itemHitBoxTrans.GetComponent<CircleCollider2D>();
        }
    }

    public virtual void Activate(bool disableActivationSFX = false)
    {
        gameObject.SetActive(true);
        // The moving stopwatch ends the arc after maxMovingTime seconds even if the item never
        // lands.
        movingStopwatchID = ChaosStopwatch.Begin(maxMovingTime);

        if(useLifeTime)
        {
            lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
        }
    }

    public virtual void Disable()
    {
        Reset();

        gameObject.SetActive(false);
    }

    public virtual void Update()
    {
        // An expired lifetime disables the item before any interact check runs.
        if(useLifeTime && ChaosStopwatch.Check(lifeStopwatchID))
        {
            Disable();
            return;
        }

        Player player = HandleInteractRequirement();
        if(player != null)
        {
            OnInteract(player);
        }
    }

	public virtual void FixedUpdate()
	{
		if(!finishedMoving && movement != null &&
			!ChaosStopwatch.Check(movingStopwatchID))
		{
			// A pit at the pickup ends the arc early; itemFloorCollider must exist here
			// or this line throws.
			if(stopMovementOnFall && !Globals.CheckCircle(transform.position,
				fallRadius,ChaosCollisions.layerPit))
			{
				finishedMoving = true;
				movement.EndMovement();

				itemFloorCollider.enabled = false;
				return;
			}

			movement.MoveToTarget(targetVector,0.02f,simGrav);

            // Example: starting 4 units from the target gives initXDistance 2. While more than 2
            // units remain, targetVector rises 5 per second, then it sinks 5 per second until the
            // item falls below initHeight.
            if(Mathf.Abs(targetVector.x - transform.position.x) > initXDistance)
            {
                simGrav -= 10f * Time.fixedDeltaTime;
                targetVector.y += 5f * Time.fixedDeltaTime;
            }
            else
            {
                finishedUpMove = true;
                simGrav += 10f * Time.fixedDeltaTime;
                targetVector.y -= 5f * Time.fixedDeltaTime;
            }

			// Landing needs both the falling phase and a position below the target's starting
			// height.
			if(transform.position.y < initHeight && finishedUpMove)
			{
				finishedMoving = true;
				movement.EndMovement();
			}
			return;
		}

        // The pickup delay starts counting only after the arc ends, whether by landing or by the
        // stopwatch running out.
        if(autoPickupDelayTimer > 0f)
        {
            autoPickupDelayTimer -= Time.fixedDeltaTime;
            return;
        }

        if(autoPickup && movement != null)
        {
            // Without lockOnPlayer, the closest player is picked again every physics step. With
            // it, the first target is kept until it is cleared.
            if(!lockOnPlayer || targetPlayerInfo == null)
            {
                targetPlayerInfo = Entity.GetClosestTarget(
                    GameController.players,transform.position,
                    autoPickupRange);
            }

            if(targetPlayerInfo != null &&
                targetPlayerInfo.hurtBoxTransform != null)
            {
                if(increaseSpeedOverTime && movement != null)
                {
                    // Speed climbs by speedModifier per second, clamped between 0.5x and 3x
                    // originalSpeed. With a base of 12 and a modifier of 3, one second of homing
                    // reaches 15, and the cap is 36.
                    currentSpeed = Mathf.Clamp(currentSpeed +
                        Time.fixedDeltaTime * speedModifier,
                        originalSpeed * 0.5f,originalSpeed * 3f);
                    speedUpOverTimeMod.modValue = currentSpeed;
                    movement.moveSpeedStat.AddMod(speedUpOverTimeMod);
                }

                movement.MoveToTarget(targetPlayerInfo.hurtBoxTransform.
                    position);
            }
            else
            {
                // Losing the target removes the speed mod and stops movement.
                ResetMovement();
            }
        }
	}

    public void SetInitDistance()
    {
        // For example, a target at x 10 seen from x 6 gives initXDistance 2.
        initXDistance = Mathf.Abs(targetVector.x - transform.position.x);
        initXDistance *= 0.5f;

        initHeight = targetVector.y;
        finishedUpMove = false;
        finishedMoving = false;

        simGrav = 12f;
    }

    public void ResetMovement()
    {
        if(movement == null)
        {
            return;
        }

        // currentSpeed is read before the speed mod is removed, so it reflects the stat with that
        // mod still applied.
        currentSpeed = movement.moveSpeedStat.CurrentValue;
        movement.moveSpeedStat.RemoveMod(speedUpOverTimeMod.ID);
        movement.EndMovement();
    }

    public virtual void Reset()
    {
        ResetMovement();
        autoPickupDelayTimer = autoPickupDelay;
        targetPlayerInfo = null;
        CurrentOverheadPrompt = null;
        players.Clear();
    }

    public Player HandleInteractRequirement()
    {
        // Only pickups with requireInteract react to the button, and only while at least one
        // player is in the list.
        if(!requireInteract || players.Count == 0)
        {
            return null;
        }

        IState playerState;
        for(int i = 0; i < players.Count;i++)
        {
            playerState = players[i].fsm.currentState;
            if(players[i].inputDevice.GetButtonDown("Interact"))
            {
                // An Idle or Run player is sent back to its default state before interacting,
                // while a player in a dash skill interacts without a state change. Other states
                // ignore the press, and the first qualifying player in list order wins.
                if(playerState.name.Contains("Idle") ||
                    playerState.name.Contains("Run"))
                {
                    players[i].fsm.QueueChangeState(
                        players[i].fsm.defaultStateName);
                    return players[i];
                }
                else if(playerState is Player.SkillState &&
                    (playerState as Player.SkillState).isDash)
                {
                    return players[i];
                }
            }
        }

        return null;
    }

    public void BaseOnTriggerExit2D(Collider2D col)
    {
        if(col.gameObject.tag == "Player")
        {
            // Any player leaving hides the prompt, even if other players remain in range.
            CurrentOverheadPrompt = null;

            if(col.transform.parent != null)
            {
                // The Player component is looked up on the collider's parent.
                players.Remove(col.transform.parent.GetComponent<Player>());
            }
        }
    }

    public virtual void OnInteract(Player player)
    {
        if(player == null)
        {
            return;
        }

        Disable();
    }
}
