/*
 * Dashes the player forward behind a PiercingShock needle, then hands off to lightning streams.
 * The first ExecuteSkill call spawns the needle, disables enemy floor and fall-prevention
 * collisions, sets the dash velocity and starts a dashDuration stopwatch. FixedUpdate then moves
 * the needle and scales its knockback to the current speed until the stopwatch completes. After
 * that, ExecuteSkill resets the needle once, runs HandleLightningStreams once, and calls base
 * ExecuteSkill only while mainLS is null; OnExit restores collisions and stops the needle, effect
 * and streams.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public partial class UsePiercingShock : Player.SkillState
	{
		public override string OnEnterAnimStr
		{
			get
			{
				return this.parent.ForehandAnimStr;
			}
		}

		public UsePiercingShock(FSM parentFSM, Player parentEntity) : base(UsePiercingShock.staticID, parentFSM, parentEntity)
		{
			this.isMovementSkill = true;
			this.isMeleeSkill = true;
			this.hasEmpowered = true;
			this.SetAnimTimes(0.1f, 0.2f, 0.1f, 0.6f, 1f, 1f);
		}

		/// <summary>
		/// Empowered dashes use speed factor 80 and stream range 10, otherwise 60 and 8; OnEnter
		/// copies the speed factor into initKbMultiplier.
		/// </summary>
		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			if (this.IsEmpowered)
			{
				this.velocityMagnitude = 80f;
				this.streamRange = 10f;
				return;
			}
			this.velocityMagnitude = 60f;
			this.streamRange = 8f;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			this.initKbMultiplier = this.velocityMagnitude;
			// The needle travels from the attack origin out to twice inputVector during the dash.
			this.endHoldOffset = this.inputVector * 2f;
			this.createdPS = false;
			this.createdLS = false;
			this.dashCompleted = false;
			this.targetHitCount = 0;
			this.lsList.Clear();
		}

		public override void ExecuteSkill()
		{
			if (!this.createdPS)
			{
				this.createdPS = true;
				this.CreatePiercingShock();
				this.parent.ToggleEnemyFloorCollisions(false);
				this.parent.TogglePreventFallCollider(false);
				// Speed is inputVector times velocityMagnitude times the dash duration stat times
				// 8; with factor 60 and a stat of 1 that is 480.
				this.parent.rigidbody2D.velocity = this.inputVector * this.velocityMagnitude * this.parent.movement.dashDurationStat.CurrentValue * 8f;
				this.dashStopwatchID = ChaosStopwatch.Begin(this.dashDuration, false, 0f, 0, 0);
			}
			if (this.dashCompleted)
			{
				// Skipped if the needle already queued its own destruction; clearing currentPS
				// makes this reset happen only once.
				if (this.currentPS != null && !this.currentPS.destroyQueued)
				{
					this.currentPS.Reset();
					this.currentPS = null;
					if (this.lightningStartEffect != null)
					{
						this.lightningStartEffect.Stop();
					}
				}
				if (!this.createdLS)
				{
					this.createdLS = true;
					this.HandleLightningStreams();
				}
				if (this.mainLS == null)
				{
					base.ExecuteSkill();
				}
				this.CancelToDash(false);
			}
		}

		public override void FixedUpdate()
		{
			if (this.createdPS && !this.dashCompleted)
			{
				this.dashLerpValue = ChaosStopwatch.GetTimePercentage(this.dashStopwatchID);
				if (this.currentPS != null)
				{
					// Squaring the lerp value makes the needle start slowly: at half the dash time
					// it is a quarter of the way, 0.5 units along the aim.
					this.currentPS.transform.position = this.parent.attackOriginTrans.position + Vector3.Lerp(this.startHoldOffset, this.endHoldOffset, this.dashLerpValue * this.dashLerpValue);
					// Because initKbMultiplier equals velocityMagnitude at entry, knockback equals
					// the current speed unless the empowered factor changes mid-dash; a 0.125
					// slow-down cuts it to an eighth.
					this.currentPS.attack.atkInfo.knockbackMultiplier = this.initKbMultiplier * this.parent.rigidbody2D.velocity.magnitude / this.velocityMagnitude;
				}
				if (this.dashLerpValue >= 1f)
				{
					this.dashCompleted = true;
					this.parent.movement.EndMovement();
					// With no needle left and no hits, the player gets a move call along the aim
					// at speed 0.
					if (this.currentPS == null && this.targetHitCount == 0)
					{
						this.parent.movement.moveVector = this.inputVector;
						this.parent.movement.MoveToMoveVector(0f, false);
					}
				}
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			this.parent.movement.EndMovement();
			this.parent.ToggleEnemyFloorCollisions(true);
			this.parent.TogglePreventFallCollider(true);
			if (this.lightningStartEffect != null)
			{
				this.lightningStartEffect.Stop();
			}
			if (this.currentPS != null)
			{
				this.currentPS.Reset();
			}
			for (int i = this.lsList.Count - 1; i >= 0; i--)
			{
				if (this.lsList[i] != null)
				{
					this.lsList[i].StopAttack();
				}
			}
			this.lsList.Clear();
		}

		private void CreatePiercingShock()
		{
			this.currentPS = this.ChaosInst<PiercingShock>(PiercingShock.Prefab, new Vector2?(this.parent.attackOriginTrans.position), new Quaternion?(Globals.GetRotationQuaternion(this.inputVector)), null);
			this.currentPS.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1, false);
			this.currentPS.attack.knockbackOverwriteVector = this.inputVector;
			// Removing before adding keeps OnTargetHit subscribed only once on this attack.
			this.currentPS.attack.entityCollisionEventHandlers -= this.OnTargetHit;
			this.currentPS.attack.entityCollisionEventHandlers += this.OnTargetHit;
			this.currentPS.anim.Play("IdleNeedle");
		}

		private void OnTargetHit(Entity givenEntity)
		{
			// Destructibles and null entries are not counted as hits.
			if (givenEntity == null || givenEntity is Destructible)
			{
				return;
			}
			this.targetHitCount++;
			if (givenEntity.health.ignoreGrab)
			{
				// Targets that ignore grabs cut the player's dash speed to an eighth.
				this.parent.rigidbody2D.velocity *= 0.125f;
			}
		}

		private PiercingShock currentPS;

		private LightningStream currentLS;

		private bool createdPS;

		private bool createdLS;

		private ParticleEffect lightningStartEffect;

		private LightningStream mainLS;

		private List<LightningStream> lsList = new List<LightningStream>();

		private float velocityMagnitude = 60f;

		private float initKbMultiplier;

		private Vector2 startHoldOffset = Vector2.zero;

		private Vector2 endHoldOffset;

		private float streamRange = 8f;

		private float streamInterval = 0.1f;

		private int streamHitCount = 5;

		private Vector2 atkPosition;

		private Vector2 perpendVec;

		private int targetHitCount;

		private int calcHitCount;

		private float dashDuration = 0.15f;

		private int dashStopwatchID;

		private float dashLerpValue;

		private bool dashCompleted;
	}
}
