/*
 * Drives the familiar with a three-state machine: Follow keeps it near parentTransform and
 * searches for a target, Charge winds up and then dashes at the target's hurt box, and Dead
 * removes it. Follow stores the found target in targetInfo, and Charge reads it on entry. Each
 * charge ends back in Follow and starts the cooldown, which blocks searching until it ends. Update
 * forces Dead once the player or the anchor is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// Elemental familiar given by a ChargeFamiliarItem. It follows its player and, when an enemy is
/// in range, winds up and charges through it, hitting with its element; then it rests for
/// chargeCooldown before the next charge. It dies when its player or anchor is gone.
/// </summary>
public class ChargeFamiliar : Entity
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		// Loads the prefab from the bundle on first read and keeps it in the static field after
		// that.
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/ChargeFamiliar.prefab")); }
	}

	public const string skillID = "ChargeFamiliar";

	[HideInInspector]
	public Player parentEntity;
	[HideInInspector]
	public Transform parentTransform;
	/// <summary>
	/// Never charged at (the player's own summons, this familiar among them).
	/// </summary>
	[HideInInspector]
	public List<GameObject> doNotTargetList;

	public float followRadius = 2f;
	public float chargeRange = 7f;
	public float windupTime = 0.25f;
	public float chargeCooldown = 1.5f;

	private TargetInfo targetInfo;
	private ChaosQuickStopwatch cooldownStopwatch;
	private ChaosQuickStopwatch searchStopwatch = new ChaosQuickStopwatch(0.25f);

	public override void Awake()
	{
		base.Awake();
		// Built with the chargeCooldown value at Awake, so later changes to chargeCooldown do not
		// reach this stopwatch.
		cooldownStopwatch = new ChaosQuickStopwatch(chargeCooldown);
		// Built here so the item can look at the states right after spawning it.
		InitFSM();
	}

	public override void Start()
	{
		base.Start();
		if (parentEntity != null)
		{
			// parentEntity must be set between spawning and Start, or the category and attack info
			// stay unset here.
			skillCategory = parentEntity.skillCategory;
		}
		hurtBoxTransform.name = "AllyHurtBox";
		// Also applied here because HandleElement called before parentEntity is set returns early;
		// the stored element is picked up now.
		ApplyAttackInfo();
	}

	private void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Follow";
		fsm.AddState(new FollowState("Follow", fsm, this));
		fsm.AddState(new ChargeState("Charge", fsm, this));
		fsm.AddState(new FamiliarDeadState("Dead", fsm, this));
		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public override void Update()
	{
		// The state-name check keeps Dead from being entered again each frame, which would replay
		// its animation and smoke.
		if ((parentTransform == null || parentEntity == null) && fsm.currentStateName != "Dead")
		{
			fsm.ChangeState("Dead", false);
		}
		base.Update();
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (fsm != null)
		{
			fsm.currentState.FixedUpdate();
		}
	}

	/// <summary>
	/// Sets the familiar's element: what it hits with and what it resists.
	/// </summary>
	public void HandleElement(ElementType givenElement)
	{
		element = givenElement;
		ApplyAttackInfo();
	}

	private void ApplyAttackInfo()
	{
		// The element stays stored even when this returns early, so a later call applies it.
		if (attack == null || parentEntity == null)
		{
			return;
		}
		attack.SetAttackInfo(parentEntity.skillCategory, skillID);
		if (attack.atkInfo != null)
		{
			attack.atkInfo.elementType = element;
		}
	}

	private TargetInfo FindTarget()
	{
		// Closest enemy within chargeRange that is not in doNotTargetList; null keeps the familiar
		// in Follow.
		return Entity.GetClosestTarget(GameController.enemies, transform.position, chargeRange, false, doNotTargetList, null, true, ChaosCollisions.layerUpperWallAndObst);
	}

	public class FollowState : State<ChargeFamiliar>
	{
		private bool following;

		public FollowState(string stateName, FSM parentFSM, ChargeFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

		public override void OnEnter()
		{
			following = false;
			parent.anim.Play("Idle");
		}

		public override void Update()
		{
			if (parent.parentTransform == null)
			{
				return;
			}

			// Looks for a target four times a second once the last charge has cooled down.
			if (!parent.cooldownStopwatch.IsRunning && !parent.searchStopwatch.IsRunning)
			{
				// Restarted whether or not a target turns up, so the next search waits for this
				// timer to end.
				parent.searchStopwatch.IsRunning = true;
				parent.targetInfo = parent.FindTarget();
				if (parent.targetInfo != null)
				{
					fsm.ChangeState("Charge", false);
					return;
				}
			}

			// With followRadius 2, a familiar 2.5 units away moves toward the anchor; once it is
			// back within 2, movement ends.
			if (Vector2.Distance(parent.parentTransform.position, parent.transform.position) > parent.followRadius)
			{
				following = true;
				parent.movement.MoveToTarget(parent.parentTransform, 0, 0);
			}
			else if (following)
			{
				// The flag makes EndMovement run only once, when following stops, not on every
				// frame spent near the anchor.
				following = false;
				parent.movement.EndMovement();
			}
		}
	}

	public class ChargeState : State<ChargeFamiliar>
	{
		private int windupStopwatchID;
		private bool windupComplete;
		private bool chargeComplete;
		private Vector2 chargeVector;
		private Collider2D attackCollider;

		public ChargeState(string stateName, FSM parentFSM, ChargeFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

		public override void OnEnter()
		{
			if (parent.attack != null)
			{
				attackCollider = parent.attack.GetComponent<Collider2D>();
			}
			// The direction is fixed when the windup starts.
			chargeVector = ((Vector2)(parent.targetInfo.hurtBoxPosition - parent.transform.position)).normalized;
			parent.FaceTarget(parent.targetInfo.hurtBoxPosition);
			parent.movement.EndMovement();
			// Set now, but the dash only starts after the windup, in FixedUpdate.
			parent.movement.dashVector = chargeVector;
			parent.anim.Play("Charge");

			windupStopwatchID = ChaosStopwatch.Begin(parent.windupTime);
			windupComplete = false;
			chargeComplete = false;
			SoundManager.PlayAudioWithDistance("StandardChargeup", parent.transform.position);
		}

		public override void FixedUpdate()
		{
			if (!windupComplete)
			{
				if (!ChaosStopwatch.Check(windupStopwatchID))
				{
					return;
				}
				windupComplete = true;
				// Hit enemies are pushed along the charge direction.
				parent.attack.knockbackOverwriteVector = chargeVector;
				SetAttack(true);
				parent.anim.Play("Attack");
				SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position);
				return;
			}

			// DashToTarget reports the end of the dash, and chargeComplete keeps the state change
			// from being asked for twice.
			if (!chargeComplete && parent.movement.DashToTarget())
			{
				chargeComplete = true;
				fsm.ChangeState(fsm.defaultStateName, false);
			}
		}

		public override void OnExit()
		{
			SetAttack(false);
			parent.movement.EndMovement();
			// Runs however the charge ends, including a switch to Dead, so every charge is
			// followed by a cooldown.
			parent.cooldownStopwatch.IsRunning = true;
		}

		private void SetAttack(bool status)
		{
			if (attackCollider != null)
			{
				attackCollider.enabled = status;
			}
		}
	}

	public class FamiliarDeadState : State<ChargeFamiliar>
	{
		private bool destroyed;

		public FamiliarDeadState(string stateName, FSM parentFSM, ChargeFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

		public override void OnEnter()
		{
			destroyed = false;
			parent.movement.EndMovement();
			parent.anim.Play("Dead");
			if (parent.hurtBoxCollider != null)
			{
				parent.hurtBoxCollider.enabled = false;
			}
			// The smoke appears one unit above the familiar's position.
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, parent.transform.position + Vector3.up, SmokeEmitter.SmokeSmallOverride);
		}

		public override void Update()
		{
			// Removed once the death animation has played.
			if (!destroyed && parent.anim.AnimPlayed(1f))
			{
				destroyed = true;
				Destroy(parent.gameObject);
			}
		}
	}
}
