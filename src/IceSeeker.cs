/*
 * An ice projectile entity that, once its throw completes, trails a follow transform until the
 * closest-target search finds an enemy, then homes on it and shatters on its first attack
 * collision. A three-state machine drives it: Idle seeks and moves, Fall defers to the base
 * falling logic, and Dead plays shatter effects and destroys the object. Seekers sharing a cluster
 * ID share one static list, which is passed into the target search; a seeker adds its target on
 * lock-on and removes it when Idle exits. A pooled snow emitter follows the seeker from Start
 * until it falls or dies.
 */
using UnityEngine;
using Chaos;
using Chaos.ListExtensions;
using Chaos.AnimatorExtensions;
using System.Collections.Generic;

public class IceSeeker : Entity {
	private static GameObject _prefab;
	private GameObject parentObject;
	private Transform parentTrans;
	private Transform followTrans;
	[HideInInspector] public ThrownItem thrownItem;

	// effects
	private ParticleEffect snowEmitter;

	// targeting
	private string clusterID = string.Empty;
	/// <summary>
	/// Static and shared by every seeker; keys are cluster IDs, and nothing here removes a key once
	/// it is added.
	/// </summary>
	private static Dictionary<string, List<GameObject>> targetDict = new Dictionary<string, List<GameObject>>();

	public static GameObject Prefab {
		get {
			return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceSeeker.prefab"));
		}
	}

	public string ClusterID {
		get {
			return clusterID;
		}
		// Creates an empty list on first use of an ID so that later direct indexing such as
		// targetDict[clusterID] cannot throw.
		set {
			clusterID = value;
			if (!targetDict.ContainsKey(clusterID)) {
				targetDict[clusterID] = new List<GameObject> {};
			}
		}
	}
	/// <summary>
	/// Falls back from follow to parent to the seeker's own transform; with neither set, the follow
	/// distance is zero and an idle seeker stays put.
	/// </summary>
	protected Transform FollowTransform {
		get {
			return followTrans != null
				? followTrans
				: parentTrans != null
					? parentTrans
					: transform;
		}
	}

	// Use this for initialization
	public override void Awake () {
		// Assigned before base.Awake runs so that the base setup already sees it.
		disablePreventFallCollider = true;

		base.Awake();

		facingDirection = FacingDirection.Neutral;

		InitFSM();
	}
	
	public override void InitComponents () {
		base.InitComponents();

		thrownItem = GetComponent<ThrownItem>();
		thrownItem.spriteTrans = transform.Find("Sprite");
	}

	public void InitFSM () {
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		SeekerIdleState idleState = new SeekerIdleState("Idle", fsm, this);
		SeekerFallState fallState = new SeekerFallState("Fall", fsm, this);
		SeekerDeadState deadState = new SeekerDeadState("Dead", fsm, this);

		fsm.AddState(idleState);
		fsm.AddState(fallState);
		fsm.AddState(deadState);
		// Entering Idle here runs its OnEnter at Awake, before a caller can assign ClusterID; with
		// the empty default ID unregistered, the ID becomes "Empty".
		fsm.ChangeState(fsm.defaultStateName);
	}

	public override void Start () {
		base.Start();

		attack.attackCollisionEventHandlers += HandleCollision;
		// Kept off until Idle locks a target, so a seeker that is only following cannot hit
		// anything.
		attack.collider.enabled = false;

		snowEmitter = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
		snowEmitter.followTransform = transform;
		snowEmitter.Play();
	}


	/// <summary>
	/// When excludeList is given, ClusterID must already be set, because the list for that ID is
	/// indexed directly and would otherwise throw.
	/// </summary>
	public void SetTransforms(Transform givenParent, Transform givenFollow, List<GameObject> excludeList = null) {
		followTrans = givenFollow;
		parentTrans = givenParent;
		if (parentTrans !=null) {
			parentObject = parentTrans.gameObject;
		}
		if (excludeList != null) {
			targetDict[clusterID].AddRange(excludeList);
			targetDict[clusterID].RemoveNullValues();
		}
	}

	private void HandleCollision(Collider2D col) {
		var breakEffect = PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst");
		breakEffect.Emit(
			30, 
			transform.position
		);
		SoundManager.PlayAudioWithDistance("Shatter", transform.position);
		// Dead's OnEnter then adds its own break burst and sound, since the previous state is not
		// Fall.
		fsm.ChangeState("Dead");
	}
	public class SeekerIdleState : State<IceSeeker> {
		private TargetInfo targetInfo;
		private bool homing;
		private float followRange = 3f;
		private float seekRange = 10f;
		private NumVarStatMod followMod;
		private NumVarStatMod animSpeedMod;
		/// <summary>
		/// Four-second lifetime; once it stops running after the throw, Idle switches to Dead.
		/// </summary>
		private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(4);
		private FacingDirection currentDirection;
		private List<GameObject> targetsList;

		public SeekerIdleState(string stName, FSM stFSM, IceSeeker stEnt) : base(stName, stFSM, stEnt) {
			followMod = new NumVarStatMod("FollowMode", 10, 10, VarStatModType.Override);
			animSpeedMod = new NumVarStatMod("FollowMod", 3, 10, VarStatModType.Multiplicative);
		}

		public override void OnEnter () {
			lifeStopwatch.IsRunning = true;

			parent.movement.moveSpeedStat.AddMod(followMod);

			if (!targetDict.ContainsKey(parent.ClusterID)) {
				parent.ClusterID = "Empty";
			}
		}
		
		public override void Update () {
			if (!parent.thrownItem.throwComplete) {
				return;
			}

			if (!lifeStopwatch.IsRunning && parent.gameObject != null) {
				fsm.ChangeState("Dead");
				return;
			}

			targetsList = targetDict[parent.ClusterID];
			// find target
			if (!homing) {
				// Searches only until a target is locked, so the seeker never retargets; if the
				// target is later destroyed, HandleMovement returns early and the seeker idles
				// until its lifetime ends.
				targetInfo = GetClosestTarget(GameController.enemies, parent.transform.position, seekRange, false, targetsList, parent.parentObject, true, parent.lineOfSightLayerMask);
				homing = targetInfo != null && targetInfo.transform != null;
				if (!homing) {
					if (Vector2.Distance(parent.transform.position, parent.FollowTransform.position) > followRange) {
						HandleMovement(parent.FollowTransform);
					}
					return;
				}

				// Lock-on swaps the follow speed override for a faster roll animation and arms the
				// attack collider.
				parent.movement.moveSpeedStat.RemoveMod(followMod);
				parent.animSpeedHandler.Modify(animSpeedMod, true);
				parent.attack.collider.enabled = true;

				if (!targetsList.Contains(targetInfo.gameObject)) {
					targetsList.Add(targetInfo.gameObject);
				}
			}

			HandleMovement(targetInfo.transform);
		}
		/// <summary>
		/// Releases this seeker's claim and prunes destroyed objects so that other seekers in the
		/// cluster can pick the target again.
		/// </summary>
		public override void OnExit () {
			if (targetInfo != null && targetInfo.gameObject != null) {
				targetsList.Remove(targetInfo.gameObject);
			}
			targetsList.RemoveNullValues();
		}

		private void HandleMovement(Transform givenTrans) {
			if (givenTrans == null) {
				return;
			}
			parent.movement.MoveToTarget(givenTrans);

			// The roll animation restarts only when the primary direction changes, not on every
			// frame of movement.
			currentDirection = Globals.GetPrimaryDirection(parent.movement.moveVector, snap: false);
			if (parent.facingDirection != currentDirection) {
				parent.anim.PlayDirectional("Roll" + currentDirection);
				parent.facingDirection = currentDirection;
			}
		}
	}

	public class SeekerFallState : Entity.FallState {
		public IceSeeker parent;
		public SeekerFallState(string stName, FSM stFSM, IceSeeker stEnt) : base(stName, stFSM, stEnt) {
			parent = stEnt;
		}
		public override void Update () {
			base.Update();

			// Stops the emitter once lerpPercentage drops below 0.5, and only if it still follows
			// this seeker.
			if (lerpPercentage < 0.5f && parent.snowEmitter != null && parent.snowEmitter.followTransform == parent.transform) {
				parent.snowEmitter.Stop();
				parent.snowEmitter = null;
			}
			if (finishedFalling) {
				fsm.ChangeState("Dead");
			}
		}
	}

	public class SeekerDeadState : State<IceSeeker> {
		public SeekerDeadState(string stName, FSM stFSM, IceSeeker stEnt) : base(stName, stFSM, stEnt) {
		}

		public override void OnEnter () {
			if (parent.snowEmitter != null && parent.snowEmitter.followTransform == parent.transform) {
				parent.snowEmitter.Stop();
			}
			// A seeker that fell skips the shatter burst and sound.
			if (fsm.previousStateName != "Fall") {
				PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(
					10,
					parent.transform.position
				);
				SoundManager.PlayAudioWithDistance("IceExplode", parent.transform.position);
			}

			GameObject.Destroy(parent.gameObject);
		}
	}
}
