/*
 * Fires one MortalCoil, or three in ultimate form, from the player's attack origin and lets the
 * coils pace the state. OnEnter spawns them into mcArray. Each Update takes the lowest-index live
 * coil, plays the forehand pose until its attack starts, the forehand strike once it starts, and
 * the backhand once it completes, adding a ChaosCircle at that point for the ultimate. The state
 * exits when no coil remains, or when the tracked coil is complete and both of its stopwatches
 * have stopped, and it can be cancelled into a dash.
 */
using System;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public class UseMortalCoil : Player.ProjectileAttackState
	{
		public UseMortalCoil(FSM parentFSM, Player parentEntity) : base(UseMortalCoil.staticID, parentFSM, parentEntity)
		{
			this.hasEmpowered = true;
			this.empoweredStat.CurrentValue = true;
			this.hasSignatureVariant = true;
			this.SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
		}

		/// <summary>
		/// Left empty so base empowered handling never runs; the constructor fixes empoweredStat at
		/// true.
		/// </summary>
		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
		}

		public override void OnEnter()
		{
			this.BaseOnEnter();
			this.inputVector = this.GetInputVector(true, true, true);
			// Enemy floor collisions stay off for the whole state and are restored in OnExit.
			this.parent.ToggleEnemyFloorCollisions(false);
			this.InitMortalCoil();
			this.atkAnimPlayed = false;
			this.returnAnimPlayed = false;
		}

		public override void Update()
		{
			this.currentMC = this.GetActiveMC();
			if (this.currentMC == null)
			{
				this.ExitToSkillOrRunOrIdle();
				return;
			}
			if (!this.currentMC.attackStarted)
			{
				// Replayed every frame at animStartTime, so the pose is held until the coil
				// reports that its attack started.
				this.parent.anim.PlayDirectional(this.parent.ForehandAnimStr, -1, this.animStartTime);
			}
			if (!this.atkAnimPlayed && this.currentMC.attackStarted)
			{
				this.atkAnimPlayed = true;
				this.parent.anim.PlayDirectional(this.parent.ForehandAnimStr, -1, this.animExecTime);
			}
			if (!this.returnAnimPlayed && this.currentMC.attackComplete)
			{
				this.returnAnimPlayed = true;
				this.parent.anim.PlayDirectional(this.parent.BackhandAnimStr, -1, this.animExecTime);
				if (this.isUltimate)
				{
					this.CreateChaosStorm();
				}
			}
			if (this.CancelToDash(false))
			{
				return;
			}
			// Requiring both stopwatches to be idle keeps the state alive until the coil has
			// finished its delay and return timing.
			if (this.currentMC.attackComplete && !this.currentMC.delayStopwatch.IsRunning && !this.currentMC.returnStopwatch.IsRunning)
			{
				this.ExitToSkillOrRunOrIdle();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			this.parent.ToggleEnemyFloorCollisions(true);
			// Goes over all three slots whatever mcIndexCount is.
			for (int i = 0; i < 3; i++)
			{
				if (this.mcArray[i] != null)
				{
					UnityEngine.Object.Destroy(this.mcArray[i].gameObject);
				}
			}
		}

		private MortalCoil GetActiveMC()
		{
			// Only the slots filled this use are scanned; destroyed coils compare equal to null
			// under Unity's object equality, so the first coil still alive is returned.
			for (int i = 0; i < this.mcIndexCount; i++)
			{
				if (this.mcArray[i] != null)
				{
					return this.mcArray[i];
				}
			}
			return null;
		}

		private void InitMortalCoil()
		{
			this.currentPosition = this.parent.attackOriginTrans.position;
			this.mcIndexCount = (this.isUltimate ? 3 : 1);
			for (int i = 0; i < this.mcIndexCount; i++)
			{
				this.currentMC = Globals.ChaosInst<MortalCoil>(MortalCoil.Prefab, this.parent.attackOriginTrans, new Vector3?(this.parent.attackOriginTrans.position), new Quaternion?(Quaternion.identity));
				if (this.isUltimate)
				{
					// Ultimate coils use step indexes -1, 0 and 1 with spread value 24 around
					// inputVector, and a range of 14 instead of 8.
					this.currentMC.Initialize(this.currentPosition, Globals.GetRotatedCircleVector(this.mcSpreadValue, i - 1, this.inputVector), this.parent.skillCategory, this.skillID, true, this.parent.attackOriginTrans, this.mcUltAttackRange);
				}
				else
				{
					this.currentMC.Initialize(this.currentPosition, this.inputVector, this.parent.skillCategory, this.skillID, false, this.parent.attackOriginTrans, this.mcAttackRange);
				}
				this.currentMC.delayStopwatchTime = this.mcDelayTime;
				this.mcArray[i] = this.currentMC;
			}
		}

		private void CreateChaosStorm()
		{
			this.currentCC = this.ChaosInst<ChaosCircle>(ChaosCircle.Prefab, new Vector2?(this.parent.attackOriginTrans.position), default(Quaternion?), null);
			this.currentCC.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 3, this.isUltimate);
			this.currentCC.finalAttackLevel = 4;
			this.currentCC.attackDuration = 1.5f;
			this.currentCC.hitInterval = this.circleInterval;
			// With circleHitCount 10 the circle allows 11 hits, at 0.1 second intervals over its
			// 1.5 second duration.
			this.currentCC.maxHitCount = this.circleHitCount + 1;
		}

		private const int MCIndexMax = 3;

		private int mcSpreadValue = 24;

		private int mcIndexCount;

		private float mcDelayTime = 0.125f;

		private float mcAttackRange = 8f;

		private float mcUltAttackRange = 14f;

		private MortalCoil[] mcArray = new MortalCoil[3];

		public static string staticID = "UseMortalCoil";

		private MortalCoil currentMC;

		private Vector2 currentPosition;

		private bool returnAnimPlayed;

		private bool atkAnimPlayed;

		private ChaosCircle currentCC;

		private int circleHitCount = 10;

		private float circleInterval = 0.1f;
	}
}
