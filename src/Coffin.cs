using Chaos.AnimatorExtensions;
using UnityEngine;

public class Coffin : Enemy
{
	private bool isJumping;
	private Transform targetCircle;
	SortSpriteLayer spriteSorter;
	BoolVarStatMod isJumpingMod = new BoolVarStatMod("CoffinJump", true, 10);

	public override void InitComponents()
	{
		base.InitComponents();
		targetCircle = transform.Find("TargetCircle");
		spriteSorter = GetComponent<SortSpriteLayer>();
	}

	/*!
		\see Entity
	*/
	public override void InitFSM()
	{
		this.fsm = new FSM();
		fsm.defaultStateName = "Idle";
		attackSkillID = "NeutralCoffinAttack";

		fsm.AddState(new IdleState("Idle", fsm, this){multiAnimIdle = true});
		fsm.AddState(new CoffinAttackState("Attack", fsm, this));
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public override void InitAudio()
	{
		base.InitAudio();
		minPitch = 0.8f;
		maxPitch = 0.9f;
	}

	public override void Start()
	{
		base.Start();
		// A zero mask means the line-of-sight cast tests against no layers.
		lineOfSightLayerMask = 0;
		//ignore TerrainHazards
		TogglePreventFallCollider(false);
	}

	/// <summary>
	/// Int parameter, with 1 meaning airborne, so it can be called with a single integer argument
	/// such as from an animation event; any other value ends the jump.
	/// </summary>
	public void ToggleIsJumping(int status = 1)
	{
		isJumping = (status == 1);
		// The airborne stat mod lets the coffin pass over hazards while in the air.
		airborneStat.Modify(isJumpingMod, isJumping);
	}

	//! Landing effects: camera shake, dust circle and floor crater, only when the pit check passes.
	public void Land()
	{
		// Returns early over a pit within 0.25 units, so landing effects only play on solid
		// ground.
		if(!Globals.CheckCircle(transform.position, 0.25f, ChaosCollisions.layerPit))
		{
			return;
		}

		CameraController.ShakeCamera(1.0f, false);
		DustEmitter de = PoolManager.GetPoolItem<DustEmitter>();
		de.EmitCircle(40, 0.5f, -1, -1, transform.position);
		PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, transform.position);
	}

	//#====================#
	//# State Definitions  #
	//#====================#
	//! Class for Coffin Attack State.
	public class CoffinAttackState : State<Coffin>
	{
		private Vector2 targetLocation;
		private float jumpRange = 6.5f;
		private bool jumped;
		private CastingCircle castingCircle;

		public CoffinAttackState(string newName, FSM newFSM, Coffin newEnt) : base(newName, newFSM, newEnt)
		{

		}
		
		//!  Enter Coffin's attack state. Face the target, start the attack animation and spawn the casting circle.
		public override void OnEnter()
		{
			if(!parent.MovementEnabled)
			{
				fsm.ChangeState(fsm.defaultStateName);
				return;
			}
			// The target is read on entry; while not yet jumped, Update keeps refreshing it each
			// frame.
			parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
			targetLocation = (Vector2)parent.closestTargetInfo.position;
			parent.anim.PlayDirectional("AttackDown");

			parent.movement.EndMovement();
			jumped = false;
			parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);

			castingCircle = CastingCirclePool.Spawn("Spin", parent.transform.position, true, 
				parent.gameObject, true, false, 0.0f, 1.25f, 1.25f, CastingCircle.enemyColor, 0.0f);
		}

		//!  While jumping at player, cancel targeting and ignore walls.
		public override void Update()
		{
			// The state ends after 1.25 of the attack animation has played, whether or not the
			// jump reached the target.
			if(parent.anim.AnimPlayed(1.25f))
			{
				parent.HandleExitTransitions(false);
				return;
			}

			// Above 0.5 units of sprite lift the coffin draws on the overlay layer so it appears
			// over scenery mid-jump.
			if(parent.spriteRenderer.transform.localPosition.y > 0.5f)
			{
				parent.spriteSorter.sortingLayer = "OverlayDoodad";
				parent.spriteRenderer.sortingLayerName = "OverlayDoodad";
			}
			else
			{
				parent.spriteSorter.sortingLayer = "Actor";
				parent.spriteRenderer.sortingLayerName = "Actor";
			}

			if(parent.isJumping)
			{
				jumped = true;
				parent.movement.MoveToTarget(targetLocation, 0.0f, 0.0f, false, ignoreHazards: true);
			}
			else if( !jumped )
			{
				if(parent.UpdateTargetInfo() != null && parent.HasTargetInfoLOS())
				{
					targetLocation = (Vector2)parent.closestTargetInfo.position;
					// Beyond 6.5 units the target is clamped to 6.5 units from the coffin toward the
					// player. Example: player 8 units east gives a point 6.5 units east.
					if(Vector2.Distance((Vector2)parent.closestTargetInfo.position, (Vector2)parent.transform.position) > jumpRange)
					{
						targetLocation = (Vector2)parent.transform.position + ((Vector2)(parent.closestTargetInfo.position-parent.transform.position)).normalized*jumpRange;
					}
					parent.FaceTarget((Vector3)targetLocation, parent.animFacingDirections, false);
				}
			}
			else
			{
				// After landing the warning circle is removed and movement stops for the rest of
				// the animation.
				if(castingCircle != null)
				{
					castingCircle.Reset(false);
					castingCircle = null;
				}
				parent.movement.EndMovement();
			}
		}

		//!  Reset
		public override void OnExit()
		{
			// Releases the casting circle if the state exits before landing.
			if(castingCircle != null)
			{
				castingCircle.Reset(false);
				castingCircle = null;
			}
		}
	}
}
