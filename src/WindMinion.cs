/*
 * Defines a wind minion whose attack is a telegraphed dash. InitFSM registers the minion's states
 * and enters Idle. Start shortens the windup, sets the attack radius and raises speed when the
 * minion is empowered. DestroyMinion plays end effects and halts movement before handing off to
 * the base class. WindMinionAttackState runs three phases in FixedUpdate: it creeps toward the
 * target during the windup, dashes until DashToTarget returns true, then drifts for 0.5 seconds
 * and switches to MoveToEnemy.
 */
using UnityEngine;
public class WindMinion : BasicMinion 
{
	#region Properties

	private static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/WindMinion.prefab")); } }

	//Components

	public ParticleSystem shadowTrailEmitter;

	//Variables

	float atkWindupTime = 0.25f;
	#endregion

	#region FSM
	public override void InitFSM()
	{
		fsm = new FSM ();
		fsm.defaultStateName = "Idle";

		fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
		fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
		fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run"});
		fsm.AddState(new WindMinionAttackState("Attack", fsm, this));
		fsm.AddState(new FrozenState("Frozen", fsm, this));
		fsm.AddState(new MinionHurtState("Hurt", fsm, this));
		fsm.AddState(new MinionDeadState("Dead", fsm, this));


		fsm.ChangeState(fsm.defaultStateName);
	}

	#endregion //FSM

	#region Methods

	public override void Start()
	{
		base.Start();

		if (isEmpowered)
		{
			attackRadius = 5.00f;
			// Halves the windup that WindMinionAttackState.OnEnter reads, from 0.25 to 0.125
			// seconds.
			atkWindupTime = 0.125f;

			//Overdrives movement speed stat
			movement.moveSpeedStat.AddMod(new NumVarStatMod("Empowered", 0.25f, 10, VarStatModType.Multiplicative, false, false));
		}
	}

	public override void PlaySpawnEffect(Vector2 givenPosition)
	{
		// The rotation is a random tilt of up to 30 degrees either way, flipped by 180 degrees on
		// a coin toss.
		PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, transform.position + Vector3.up, ParticleEffectOverrides.FlipX, new Vector3(0.0f, 0.0f, Random.Range(-30.0f, 30.0f) + (Globals.RandBool ? 0.0f : 180.0f)));
		SoundManager.PlayAudioWithDistance("WindHowlShort", transform.position, overridePitch: SoundManager.StandardPitchRange);
	}
	public override void DestroyMinion()
	{
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(15, 0.05f, -1.0f, -1.0f, hurtBoxTransform.position);
		PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position + Vector3.up, ParticleEffectOverrides.FlipX);

		shadowTrailEmitter.enableEmission = false;
		// Multiplying by zero sets the current speed to 0. Together with the zeroed velocity, this
		// leaves the minion still while the end effects play.
		movement.moveSpeedStat.CurrentValue = movement.moveSpeedStat.CurrentValue * 0.0f;
		rigidbody2D.velocity = Vector3.zero;
		SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position, null, 24.0f, -1, Random.Range(0.8f, 0.9f));
		base.DestroyMinion();
	}

	#endregion
	public class WindMinionAttackState : State<WindMinion>
	{
		public WindMinionAttackState(string newName, FSM newFSM, WindMinion newEnt) : base(newName, newFSM, newEnt) { }

		#region StopWatches
		/// <summary>
		/// Created once per state instance and restarted on each attack through IsRunning, so every
		/// attack uses the same 0.5 second delay.
		/// </summary>
		ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.5f);

		#endregion

		#region Variables
		int windupStopwatchID;
		bool windupComplete;
		bool attackComplete;
		bool delayComplete;

		Vector2 targetVector;
		Vector2 offsetVector;

		#endregion

		public override void OnEnter()
		{
			targetVector = (Vector2)(parent.closestTargetInfo.transform.position - parent.transform.position).normalized;
			// A random side is picked for each attack, and the drift after the dash bends toward
			// it.
			offsetVector = Globals.GetPerpendicular(targetVector, Globals.RandBool);

			parent.movement.moveVector = targetVector;
			parent.movement.dashVector = targetVector;
			// Creeps toward the target at a quarter of the current speed during the windup.
			parent.movement.MoveToMoveVector(parent.movement.moveSpeedStat.CurrentValue * 0.25f);

			windupStopwatchID = ChaosStopwatch.Begin(parent.atkWindupTime);
			windupComplete = false;
			attackComplete = false;
			delayComplete = false;

			SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
		}

		public override void FixedUpdate()
		{
			if (!windupComplete)
			{
				//Plays wind cone effect for telegraphing dash
				if (ChaosStopwatch.Check(windupStopwatchID))
				{
					windupComplete = true;
					DashAirBurstPool.Burst(parent.transform.position + (Vector3)parent.movement.moveVector + Vector3.up, parent.movement.moveVector);
					// The dust burst is angled opposite the dash direction.
					PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(12, Globals.GetRotationVector(-parent.movement.moveVector).z, 12.0f, -1, 0.4f, parent.transform.position);
					SoundManager.PlayAudioWithDistance("Spin", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
				}
				// Returning on every windup step makes the dash start one step after the telegraph
				// effects, not in the same step.
				return;
			}
			else if (!attackComplete)
			{
				if (!parent.movement.DashToTarget())
				{
					return;
				}
				attackComplete = true;
				delayStopwatch.IsRunning = true;
			}

			if (!delayComplete)
			{
				// Read before moving, so the step in which the stopwatch stops still makes one
				// last move; the switch to MoveToEnemy happens on the next step.
				delayComplete = !delayStopwatch.IsRunning;

				//Decrements offset over the delay duration to have the minion follow the player (at least implicitly)
				parent.movement.moveVector = Vector2.Lerp(targetVector, offsetVector, delayStopwatch.TimePercentage);
				parent.movement.MoveToMoveVector();

				return;
			}

			fsm.ChangeState("MoveToEnemy");
		}
	}
}
