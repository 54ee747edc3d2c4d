/*
 * Chains five elemental strikes around a jump in two timed phases. OnEnter starts a stopwatch that
 * HandlePhaseOne polls: its first Ready tick throws an air burst ahead of the player, its second
 * fires an ice fan from behind, and when it reports Done the jump is launched through ExecuteJump.
 * While airborne, Update only switches to the fall animation once. OnLanding starts a second
 * stopwatch, and after one frame spent on the slam animation its Ready ticks trigger an earth
 * explosion, a lightning burst and a fire circle in that order, with Done passing to base
 * ExecuteSkill. The skill concludes after the fourth Ready tick once the animation check passes.
 */
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public class UsePentaVortex : Player.BaseJumpState
	{
		public override string OnEnterAnimStr
		{
			get
			{
				return this.parent.GSlamAnimStr;
			}
		}

		/// <summary>
		/// jumpBalance reuses the same Player.odPauseValue that the landing sequence uses for its
		/// animation hold and debris emitters.
		/// </summary>
		private void SetJumpVars()
		{
			base.jumpRange = 3.66f;
			base.jumpTime = 0.3f;
			base.jumpHeight = 3f;
			base.jumpBalance = Player.odPauseValue;
			base.landingDelay = 0.3f;
		}

		private void ExecuteJump()
		{
			// The base jump's OnEnter is called here and not in this state's OnEnter, so the jump
			// starts only after phase one ends.
			base.OnEnter();
			this.parent.anim.PlayDirectional(this.jumpAnimName + this.parent.facingDirection, -1, this.animStartTime);
			// The override is static, built on first use and then shared by every instance; it
			// widens the last rock debris burst to radius 1.25.
			if (UsePentaVortex.rockEmitterOverride == null)
			{
				UsePentaVortex.rockEmitterOverride = new ParticleSystemOverride
				{
					radius = new float?(1.25f)
				};
			}
			SoundManager.PlayAudioWithDistance("SummonRock", this.parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
			CameraController.ShakeCamera(0.25f, false);
			PoolManager.GetPoolItem<ParticleEffect>("EarthJumpPlatformEmitter").Emit(new int?(1), new Vector3?(this.parent.transform.position + Vector3.up * 0.5f), null, default(Vector3?), 0f, default(float?), null);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(new int?(3), new Vector3?(this.parent.transform.position + Vector3.up * 0.7f), null, default(Vector3?), Player.odPauseValue, default(float?));
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(new int?(2), new Vector3?(this.parent.transform.position), null, default(Vector3?), Player.odPauseValue, default(float?));
			PoolManager.GetPoolItem<FloorCrackEffect>().Crack(this.parent.transform.position, 0.15f, Player.odPauseValue, 0.5f, FloorCrackEffectType.Default);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(new int?(2), new Vector3?(this.parent.transform.position), RockDebrisEmitter.FloorExplosionOverride, default(Vector3?), 0f, default(float?));
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(new int?(2), new Vector3?(this.parent.transform.position), UsePentaVortex.rockEmitterOverride, default(Vector3?), 0f, default(float?));
			SoundManager.PlayAudioWithDistance("StandardJump", this.parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
		}

		public override void OnEnter()
		{
			this.inputVector = this.parent.GetInputVector(true, true, true);
			// Resets every per-use flag and counter so nothing carries over from an earlier cast.
			this.phaseOne = true;
			this.phaseOneSpellIndex = 0;
			this.spellIndex = 0;
			// A hitCDStopwatchID of -1 marks that the landing stopwatch has not begun; Update
			// waits on it after touchdown.
			this.hitCDStopwatchID = -1;
			this.phaseOneTimerID = -1;
			this.attackQueued = false;
			this.attackFirstFrame = true;
			this.fallAnimPlayed = false;
			// Phase one is paced by spellInterval and phaseOneSpellCount.
			this.phaseOneTimerID = ChaosStopwatch.Begin(this.spellInterval, true, this.spellInterval, this.phaseOneSpellCount, 0);
			this.parent.anim.PlayDirectional(this.parent.ForehandAnimStr, -1, this.animStartTime);
		}

		private void HandlePhaseOne()
		{
			// Ready ticks are numbered by phaseOneSpellIndex; only indexes 0 and 1 cast anything,
			// and later ticks just advance it.
			switch (ChaosStopwatch.CheckInterval(this.phaseOneTimerID, true))
			{
			case StopwatchState.Ready:
				if (this.phaseOneSpellIndex == 0)
				{
					// For an origin at (0, 0) and input (1, 0), the air burst centres on (3, 0)
					// and the ice fan below starts at (-0.5, 0).
					this.ExecuteAirAttack(this.parent.attackOriginTrans.position + (Vector3)this.inputVector * 3f);
				}
				else if (this.phaseOneSpellIndex == 1)
				{
					this.ExecuteIceAttack(this.parent.attackOriginTrans.position - (Vector3)this.inputVector * 0.5f);
				}
				this.phaseOneSpellIndex++;
				return;
			case StopwatchState.Done:
				// Clearing phaseOne first routes every later Update past HandlePhaseOne into the
				// jump and landing logic.
				this.phaseOne = false;
				this.ExecuteJump();
				return;
			default:
				return;
			}
		}

		public override void Update()
		{
			if (this.phaseOne)
			{
				this.HandlePhaseOne();
				return;
			}
			// Nothing else runs until landing except the one-time switch to the fall animation
			// when the throw starts falling.
			if (!this.hasLanded)
			{
				if (!this.fallAnimPlayed && this.parentThrow.isFalling)
				{
					this.fallAnimPlayed = true;
					this.parent.anim.PlayDirectional(this.fallAnimName + this.parent.facingDirection, -1, this.animStartTime);
				}
				return;
			}
			if (this.hitCDStopwatchID == -1)
			{
				return;
			}
			// The first frame after the stopwatch starts only plays the slam animation, so the
			// first spell waits at least one more frame.
			if (this.attackFirstFrame)
			{
				this.attackFirstFrame = false;
				this.parent.anim.Play(this.parent.GSlamAnimStr, -1, this.animExecTime);
				return;
			}
			switch (ChaosStopwatch.CheckInterval(this.hitCDStopwatchID, true))
			{
			// Indexes 0, 1 and 2 cast earth, lightning and fire; the index still advances on later
			// ticks, which is what lets it pass 3.
			case StopwatchState.Ready:
				if (this.spellIndex == 0)
				{
					this.CreateEarthExplosion(this.parent.transform.position);
				}
				else if (this.spellIndex == 1)
				{
					this.CreateLightningBurst(this.parent.transform.position);
				}
				else if (this.spellIndex == 2)
				{
					this.ExecuteFireAttack(this.parent.transform.position);
				}
				this.spellIndex++;
				break;
			case StopwatchState.Done:
				base.ExecuteSkill();
				break;
			}
			// spellIndex exceeds 3 only after four Ready ticks; until then, or until AnimPlayed at
			// odPauseValue holds, the slam animation is replayed at odPauseValue each frame.
			if (this.spellIndex > 3 && this.parent.anim.AnimPlayed(Player.odPauseValue))
			{
				this.ConcludeSkill();
			}
			else
			{
				this.parent.anim.Play(this.OnEnterAnimStr, -1, Player.odPauseValue);
			}
			// base.Update runs only after landing and the first slam frame, since every earlier
			// branch returns.
			base.Update();
		}

		public override void OnLanding()
		{
			base.OnLanding();
			this.attackQueued = true;
			// The airborne mod is removed and the fall-prevention collider restored before the
			// landing spell stopwatch starts.
			this.parent.airborneStat.RemoveMod(this.airborneStatMod);
			this.parent.TogglePreventFallCollider(true);
			this.hitCDStopwatchID = ChaosStopwatch.Begin(this.spellInterval, true, this.spellInterval, this.spellCount, 1);
		}

		private void ExecuteFireAttack(Vector3 targetPos)
		{
			CircleBurner circleBurner = this.ChaosInst<CircleBurner>(CircleBurner.Prefab, new Vector2?(targetPos), default(Quaternion?), null);
			circleBurner.atkHitCount = 1;
			// attackIndex supplies the attack level per element; each elemental method reads its
			// own key, and a missing key throws KeyNotFoundException.
			circleBurner.finalAttackLevel = this.attackIndex[ElementType.Fire];
			circleBurner.attack.SetAttackInfo(this.parent.skillCategory, this.skillIDActual, this.attackIndex[ElementType.Fire], false);
		}

		private void CreateEarthExplosion(Vector3 targetPos)
		{
			EarthExplosion earthExplosion = this.ChaosInst<EarthExplosion>(EarthExplosion.Prefab, new Vector2?(targetPos), default(Quaternion?), null);
			earthExplosion.attackBox.SetAttackInfo(this.parent.skillCategory, this.skillIDActual, this.attackIndex[ElementType.Earth], false);
			// The collider is switched on here and warm-up time is zero, not left to the prefab's
			// values.
			earthExplosion.attackBox.collider.enabled = true;
			earthExplosion.warmUpTime = 0f;
			earthExplosion.waveCount = 0;
			earthExplosion.spikeCount = 0;
			earthExplosion.spawnRange = 1.75f;
			earthExplosion.attackRadius = 2.5f;
			earthExplosion.emitCountOverride = 4;
			earthExplosion.emitRadiusOverride = 1.75f;
			PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(new int?(1), new Vector3?(targetPos), null, default(Vector3?), 0f, default(float?), null);
			SoundManager.PlayAudioWithDistance(gslamAnimStr, targetPos, null, 24f, -1f, SoundManager.StandardPitchRange, false);
		}

		private void CreateLightningBurst(Vector3 targetPos)
		{
			LightningBurst lightningBurst = LightningBurst.CreateBurst(targetPos, this.parent.skillCategory, this.skillIDActual, 1, 2.5f);
			// NegateProjectiles is added with the player's skill category; the LightningStrike
			// below is spawned at the player under playerObjTrans.
			lightningBurst.gameObject.AddComponent<NegateProjectiles>().skillCategory = this.parent.skillCategory;
			lightningBurst.attack.SetAttackInfo(this.parent.skillCategory, this.skillIDActual, this.attackIndex[ElementType.Lightning], false);
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, this.parent.playerObjTrans, new Vector3?(this.parent.transform.position), default(Quaternion?));
		}

		private void ExecuteIceAttack(Vector3 targetPos)
		{
			this.parent.anim.PlayDirectional(this.parent.BackhandAnimStr, -1, this.animExecTime);
			// Ice pushes the player opposite to the aim at iceMoveSpeed while the fan spreads
			// around the aim.
			this.parent.movement.moveVector = -this.inputVector;
			this.parent.movement.MoveToMoveVector(this.iceMoveSpeed, false);
			this.targetVecList.Clear();
			// The cast truncates, so the loop from halfCount down to -halfCount yields 2 *
			// halfCount + 1 projectiles: a frostFanCount of 5 or of 4 both give halfCount 2 and
			// five projectiles at step indexes 2 to -2.
			int halfCount = (int)((float)this.frostFanCount * 0.5f);
			for (int i = halfCount; i >= -halfCount; i--)
			{
				this.targetVecList.Add(Globals.GetRotatedCircleVector(this.totalPosCount, i, this.inputVector));
			}
			FrostFanProjectile frostFanProjectile = null;
			for (int j = 0; j < this.targetVecList.Count; j++)
			{
				frostFanProjectile = this.ChaosInst<FrostFanProjectile>(FrostFanProjectile.Prefab, new Vector2?(targetPos), new Quaternion?(Globals.GetRotationQuaternion(this.inputVector)), null);
				frostFanProjectile.disableOnHit = false;
				frostFanProjectile.flyTime *= 3f;
				// Each projectile is detached from any parent, kept alive through hits and given
				// three times its fly time at speed 30; RefreshFlightTime is called after these
				// changes.
				frostFanProjectile.transform.SetParent(null);
				frostFanProjectile.attackBox.SetAttackInfo(this.parent.skillCategory, this.skillIDActual, this.attackIndex[ElementType.Ice], false);
				frostFanProjectile.UpdateCalculatedDamage(true);
				frostFanProjectile.moveVector = this.targetVecList[j];
				frostFanProjectile.moveSpeed = 30f;
				frostFanProjectile.RefreshFlightTime(false);
			}
		}

		private void ExecuteAirAttack(Vector3 targetPos)
		{
			this.parent.movement.moveVector = this.inputVector;
			this.parent.movement.MoveToMoveVector(this.airMoveSpeed, false);
			this.parent.anim.PlayDirectional(this.parent.ForehandAnimStr, -1, this.animExecTime);
			PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect").Emit(new int?(6), new Vector3?(targetPos), null, default(Vector3?), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("AirSpinnerBurst").Emit(new int?(1), new Vector3?(targetPos), null, default(Vector3?), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(new int?(5), new Vector3?(targetPos), null, default(Vector3?), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(new int?(1), new Vector3?(targetPos), null, new Vector3?(new Vector3(0f, 0f, 33f)), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(new int?(1), new Vector3?(targetPos), null, new Vector3?(new Vector3(0f, 0f, -33f)), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(new int?(1), new Vector3?(targetPos), null, default(Vector3?), 0f, default(float?), null);
			SoundManager.PlayAudioWithDistance("StandardHeavySwing", targetPos, null, 24f, -1f, 1.4f, false);
			// The damaging hit is a circle Attack of radius 2.75 enabled for a single frame; the
			// three WindTwirl emits differ only by rotations of 33, -33 and default.
			Attack attack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, new Vector3?(targetPos), default(Quaternion?));
			attack.GetComponent<CircleCollider2D>().radius = 2.75f;
			attack.EnableForOneFrame(true, false);
			attack.SetAttackInfo(this.parent.skillCategory, this.skillIDActual, this.attackIndex[ElementType.Air], false);
		}

		public static string staticID = "UsePentaVortex";

		public UsePentaVortex(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
		}

		/// <summary>
		/// Maps each element to the attack level used by its spell.
		/// </summary>
		private Dictionary<ElementType, int> attackIndex;

		private bool attackQueued;

		private bool attackFirstFrame;

		private bool phaseOne;

		private int phaseOneSpellCount;

		private int phaseOneSpellIndex;

		private int spellCount;

		private int spellIndex;

		private float spellInterval;

		private float airMoveSpeed;

		private float iceMoveSpeed;

		private int phaseOneTimerID;

		private int hitCDStopwatchID;

		private static ParticleSystemOverride rockEmitterOverride;

		private string jumpAnimName;

		private string fallAnimName;

		private bool fallAnimPlayed;

		/// <summary>
		/// Skill ID given to all five elemental attacks in place of skillID.
		/// </summary>
		private string skillIDActual;

		/// <summary>
		/// Reused buffer of ice fan directions, cleared on every ice cast.
		/// </summary>
		private List<Vector2> targetVecList;

		private int frostFanCount;

		private int totalPosCount;
	}
}
