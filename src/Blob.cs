/*
 * Defines a jumping enemy whose state machine idles, leaps at the nearest target and, on death,
 * may split into smaller copies. Awake and InitComponents find the sprite and aura emitter,
 * InitFSM registers the states and enters Idle, and Start chooses the attack skill, palette,
 * health and loot from the mini flag, the divide flag and the difficulty. The attack state times
 * the leap from the animation time and listens to the attack collider's collision event to bounce
 * back and start a wait timer. The dead state reads the divide flag set in Start and spawns two or
 * three children, which inherit loot and radius settings and are launched with ThrownItem.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

//! Parent class for all blobs. Blob State Machine States are defined within and behaviour modified using variables.
public class Blob : Enemy
{
	//#=============#
	//# Variables   #
	//#=============#
	[HideInInspector] public bool divide;	//!< Whether blob explodes into mini blobs upon killed.
	/// <summary>
	/// Copied into both dropLoot and childrenDropLoot of every spawned child, so the setting passes
	/// down through each generation.
	/// </summary>
	[HideInInspector] public bool childrenDropLoot = true;
	public bool isMini;		//!< Denotes if blob is "Mini" or not.
	/// <summary>
	/// The dead state turns off its emission and clears it.
	/// </summary>
	protected ParticleSystem auraEmitter;
	protected Transform spriteTrans;

	/*!
		Awake behaviour.

		Disables the prevent-fall collider, looks up the blob's sprite transform and uses its SpriteRenderer
		when none has been assigned yet.
	*/
	public override void Awake()
	{
		disablePreventFallCollider = true;
		base.Awake ();

		// Also handed to ThrownItem in SpawnBlob as the sprite to move; when this path is missing,
		// spriteRenderer is left as it was.
		spriteTrans = transform.Find("EnemySprite/SpriteRenderer");
		if(spriteTrans != null && spriteRenderer == null)
		{
			spriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
		}
	}

	public override void InitComponents()
	{
		base.InitComponents();

		// This lookup has no null check, so the prefab must contain this path or GetComponent is
		// called on null.
		auraEmitter = transform.Find("EnemySprite/SpriteRenderer/AuraEmitter").GetComponent<ParticleSystem>();
	}

	/*!
		\see Entity
	*/
	public override void InitFSM()
	{
		// State names matter elsewhere: SpawnBlob switches children to "Hurt", and the dead state
		// checks whether the previous state name contains "Fall".
		this.fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new BlobIdleState("Idle", fsm, this));
		fsm.AddState(new BlobAttackState("Attack", fsm, this));
		fsm.AddState(new BlobDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
		fsm.ChangeState(fsm.defaultStateName, false);
	}

	/*!
		\see Entity
	*/
	public override void InitAudio()
	{
		attackAnimAudioPlayTime = 0.35f;
		attackAudioID = "BlobAttack";
		hurtAudioIDs = new string[]{"BlobHurt"};
		deadAudioIDs = new string[]{"BlobDead"};
	}

	public override void Start()
	{
		base.Start();

		if(isMini)
		{
			attackSkillID = "NeutralMiniBlobAttack";
			// The multiplicative factor of 0.5 halves the mini's animation speed.
			animSpeedHandler.Modify(new NumVarStatMod("MiniBlob", 0.5f, 10, VarStatModType.Multiplicative));
			spriteRenderer.material.SetFloat("_PaletteIndex", 0.0f);
		}
		else
		{
			attackSkillID = "NeutralBlobAttack";
			if(!divide)
			{
				// A blob not already marked to divide is marked when difficulty is above 0. At
				// difficulty 0 it keeps its loot and gets half health; at 1 or more it drops no
				// loot itself and uses palette 4.
				divide = (CurrentDifficulty > 0);
			}
			if(divide)
			{
				dropLoot = false;
				spriteRenderer.material.SetFloat("_PaletteIndex", 4.0f);
			}
			else
			{
                health.healthStat.AddMod(new NumVarStatMod("NoDivide", 0.5f, 10, VarStatModType.Multiplicative, false, true));
            }
		}

		// The attack collider stays off until the jump window in the attack state turns it on.
		attack.gameObject.SetActive(false);
	}

	//#====================#
	//# State Definitions  #
	//#====================#
	//!  Class for Blob Idle State. Prevents movement.
	public class BlobIdleState : IdleState
	{
		public Blob parent;

		public BlobIdleState(string newName, FSM newFSM, Blob newEnt) : base(newName, newFSM, newEnt)
		{
			parent = newEnt;
            multiAnimIdle = true;
		}

		//! Prevent movement.
		public override void OnEnter()
		{
			// Stops any dash left over from an attack.
			parent.movement.EndMovement();
			base.OnEnter();
		}
	}

	//! Class for Blob Attack State. Leaps at target until collision. Leap at target then wait predefined time for counter attack.
	public class BlobAttackState : AttackStateRotational
	{
		public float collisionWaitTime = 1.0f;		//!< Wait time before performing counter attack.

		protected Vector2 jumpVector;
		public Blob parent;

		protected bool collisionOccurred;
		/// <summary>
		/// Set by CheckCollision when the wait timer starts; Update leaves the state only when this
		/// timer and the attack-delay timer both pass Check.
		/// </summary>
		protected int collisionStopwatchID = -1;

		protected float curAnimTime;
		protected bool idleAnimPlayed;

		protected bool attackEnabled;
		protected bool randomAttackDelay = true;
		protected float beginJumpAnimTime = 0.45f;
		protected float endJumpAnimTime = 0.9f;

		public float _attackDelay;
		protected int attackDelayStopwatchID;

		/// <summary>
		/// With randomAttackDelay true, every read returns a fresh value from 0 to 0.5 seconds, and
		/// the stored _attackDelay is not returned.
		/// </summary>
		public float AttackDelay
		{
			get
			{
				if(randomAttackDelay)
				{
					return UnityEngine.Random.Range(0.0f, 0.5f);
				}
				else
				{
					return _attackDelay;
				}
			}
			set
			{
				_attackDelay = value;
			}
		}

		protected bool isJumping;
		protected bool jumpInitiated;
		protected bool firstFrame;

		public BlobAttackState(string newName, FSM newFSM, Blob newEnt) : base(newName, newFSM, newEnt)
		{
			parent = newEnt;
			ignoreRotation = true;
			ignoreEndMovement = true;
			// Subscribed once per state instance; the handler only fires while the attack collider
			// is active.
			parent.attack.attackCollisionEventHandlers += CheckCollision;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			idleAnimPlayed = false;
			collisionOccurred = false;
			jumpInitiated = false;
			firstFrame = true;

			// A unit direction taken at entry and kept so CheckCollision can reverse it.
			jumpVector = (parent.closestTargetInfo.position-parent.transform.position).normalized;
			parent.movement.dashVector = jumpVector;
			parent.attack.gameObject.SetActive(false);
		}

		//! land on target and wait till confirm collision or timeout before reacting.
		public override void Update()
		{
			// The first Update after entry returns early, so the animation time is first read on
			// the next frame.
			if(firstFrame)
			{
				firstFrame = false;
				return;
			}

			PlayAttackAudio();
			if(!idleAnimPlayed)
			{
				curAnimTime = parent.anim.GetAnimTime();
				// The leap is the window between 0.45 and 0.9 of animation time: 0.3 waits, 0.6
				// leaps, and 0.95 after a leap counts as landing.
				isJumping = curAnimTime > beginJumpAnimTime && curAnimTime < endJumpAnimTime;
				if(isJumping)
				{
					// Called on every frame of the window; dashVector was set in OnEnter and may
					// have been reversed by CheckCollision.
					parent.movement.DashToTarget(null, false, false, true);

					if(!jumpInitiated)
					{
						jumpInitiated = true;
						parent.attack.gameObject.SetActive(true);
					}
				}
				else if(jumpInitiated)
				{
					// Landing plays the idle animation from its start, turns off the collider and
					// starts the delay; idleAnimPlayed then sends Update to the exit check.
					idleAnimPlayed = true;
					parent.anim.Play("IdleDown", -1, 0.0f);
					parent.attack.gameObject.SetActive(false);

					attackDelayStopwatchID = ChaosStopwatch.Begin(AttackDelay);
				}
			}
			else if(ChaosStopwatch.Check(collisionStopwatchID) && ChaosStopwatch.Check(attackDelayStopwatchID))
			{
				parent.HandleExitTransitions (false);
				return;
			}
		}

		//!  Reset
		public override void OnExit()
		{
			// Turns the collider off however the state is left, including mid-leap.
			parent.attack.gameObject.SetActive(false);
		}

		//!  On the first collision, disable the attack, reverse the dash direction and start the wait timer.
		public void CheckCollision(Collider2D col)
		{
			// Only the first hit of each attack counts; OnEnter clears the flag.
			if(collisionOccurred)
			{
				return;
			}

			collisionOccurred = true;
			parent.attack.gameObject.SetActive(false);
			// Reversing the dash sends the blob back away from what it hit.
			parent.movement.dashVector = -jumpVector;
			collisionStopwatchID = ChaosStopwatch.Begin(collisionWaitTime);
		}
	}

	//!  Class for Blob Dead State. Spawns minis when killed. This class can be extended to instead spawn in other minis rather
	//!  than just blobminis.
	public class BlobDeadState : EnemyDeadState
	{
		public Blob parent;
		/// <summary>
		/// When false, SpawnBlob creates full blobs instead of minis.
		/// </summary>
		public bool divideMini = true;
		public GameObject blobMiniPrefab, blobPrefab;
		public int blobSpawnCount;
		protected Vector2 throwVector;

		public BlobDeadState(string newName, FSM newFSM, Blob newEnt) : base(newName, newFSM, newEnt)
		{
			parent = newEnt;

			blobMiniPrefab = ChaosBundle.Get("Assets/Prefabs/Enemies/BlobMini.prefab");
			blobPrefab = ChaosBundle.Get("Assets/Prefabs/Enemies/Blob.prefab");
		}

		public override void OnEnter()
		{
			PoolManager.GetPoolItem<ParticleEffect>("BlobEffect").Emit(6, parent.transform.position);
			parent.auraEmitter.enableEmission = false;
			parent.auraEmitter.Clear();

			// A death after falling never splits, and loot is restored because Start turned it off
			// for dividing blobs.
			if(parent.fsm.previousStateName.Contains("Fall"))
			{
				parent.divide = false;
				parent.dropLoot = true;	//otherwise, no drops for blob falls.
			}
			base.OnEnter();
			if(parent.divide)
			{
				parent.movement.EndMovement();
				// Difficulty 1 gives two children; 2 or more gives three.
				blobSpawnCount = (GameController.CurrentDifficulty > 1) ? 3 : 2;
				for(int i = 0; i < blobSpawnCount; i++)
				{
					// Each child gets the direction that Globals.GetCirclePositionVector returns
					// for slot i, scaled by a random 0.5 to 1.35.
					throwVector = Random.Range(0.5f, 1.35f) * Globals.GetCirclePositionVector(blobSpawnCount, i);
					SpawnBlob((Vector2)parent.transform.position, true, throwVector);
				}
			}
		}

		//!  Spawns minis and spawn in animations + effect
		public virtual Blob SpawnBlob(Vector2 spawnLocation, bool spawnAsThrown = false, Vector2? unNormalizedThrowVector = null, float range = 10.0f)
		{
			// Full blobs thrown from the body start one unit along the throw direction.
			if(unNormalizedThrowVector != null && !divideMini)
			{
				spawnLocation += unNormalizedThrowVector.Value.normalized;
			}
			Vector2 availableLocation = Entity.GetAvailableNearbyLocation(spawnLocation, false, !divideMini);
			// A zero result is taken to mean no free spot, so the dead blob's position is used
			// instead.
			spawnLocation = (availableLocation == Vector2.zero) ? (Vector2)parent.transform.position : availableLocation;

			GameObject spawnedBlobGO = Instantiate(
				divideMini ? blobMiniPrefab : blobPrefab, 
				(Vector3) (spawnLocation),
				Quaternion.identity) as GameObject;
			Blob spawnedBlob = spawnedBlobGO.GetComponent<Blob>();
			if(!divideMini)
			{
				spawnedBlob.transform.SetParent(parent.transform.parent);
			}

			// Children join the same factory list as the dead blob.
			if(parent.parentFactoryList != null)
			{
				parent.parentFactoryList.Add(spawnedBlob);
				spawnedBlob.parentFactoryList = parent.parentFactoryList;
			}

			PoolManager.GetPoolItem<ParticleEffect>("BlobEffect").Emit(4, parent.transform.position);
			// Children never split again, are not counted in death stats and cannot alert others.
			spawnedBlob.divide = false;
			spawnedBlob.countDeathInStats = false;
			spawnedBlob.dropLoot = parent.childrenDropLoot;
			spawnedBlob.childrenDropLoot = parent.childrenDropLoot;

			spawnedBlob.transform.SetParent(parent.transform.parent);
			spawnedBlob.attackRadius = parent.attackRadius;
			spawnedBlob.escapeRadius = parent.escapeRadius;
			spawnedBlob.alertRadius = parent.alertRadius;
			spawnedBlob.canAlertOthers = false;

			spawnedBlob.health.SetInvulnerabilityDuration(0.25f);
			// When the dead blob's health still has a last attack, each child clears its own and
			// starts in the Hurt state.
			if(parent != null && parent.health != null && parent.health.lastAttack != null)
			{
				spawnedBlob.health.lastAttack = null;
				spawnedBlob.fsm.ChangeState("Hurt");
			}

			if(spawnAsThrown && unNormalizedThrowVector != null)
			{
				ThrownItem blobMiniTi = spawnedBlobGO.AddComponent<ThrownItem>();
				// The child arcs to the dead blob's position plus the unnormalized throw vector;
				// minis use a lower arc height than full blobs.
				blobMiniTi.targetPosition = (Vector2)parent.transform.position + unNormalizedThrowVector.Value;
	            blobMiniTi.spriteTrans = spawnedBlob.spriteTrans;
	            blobMiniTi.useCalculatedValues = false;
	            blobMiniTi.updateFloorContact = true;
	            blobMiniTi.useLineCastPosition = true;
				if(divideMini)
				{
					blobMiniTi.throwHeight = Random.Range(1.0f, 1.25f);
				}
				else
				{
					blobMiniTi.throwHeight = Random.Range(1.5f, 2.75f);
				}
			}
			return spawnedBlob;
		}
	}
}
