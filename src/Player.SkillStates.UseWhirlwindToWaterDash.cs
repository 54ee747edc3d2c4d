/*
 * Player skill states for wind and water abilities, declared inside the Player class. They are a
 * delayed whirlwind effect coroutine, a chargeable wind ball, a timed wind defense buff that
 * applies its stat changes only while the player is in a moving state, a wind minion summon, a
 * jump-and-slam with empowered follow-up slams, a three-hit water arc combo, and a water dash that
 * grants a temporary shield and drags entities along. The states keep per-cast state in their own
 * fields and override lifecycle hooks (OnEnter, Update, FixedUpdate, OnExit, ExecuteSkill,
 * OnLanding) that their base classes call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Chaos;
using UnityEngine;

using static Chaos.AnimatorExtensions.AnimationExtension;
using static PoolManager;

public partial class Player : Entity
{
	public partial class UseWhirlwind : SkillState
	{
		/// <summary>
		/// Waits 0.15 s, then takes three pooled effects and plays them so they follow
		/// attackOriginTrans. The onExitCalled check stops effects from spawning if the state was
		/// left during the wait.
		/// </summary>
		IEnumerator WhirlwindSkillCoroutine()
		{
			yield return new WaitForSeconds(0.15f);

			if(onExitCalled)
				yield break;

			// Both vortex effects go into fields rather than locals, so other code in this class
			// can still reach them after the coroutine ends. The first plays for 6 s with
			// VortexOverride and the second for 20 s with VortexOverrideBGWorld.
			vortexEffect1 = GetPoolItem<ParticleEffect>("AirVortex");
			vortexEffect1.reqFollowTrans = true;
			vortexEffect1.Play(6f, parent.attackOriginTrans.position, VortexOverride, followTransform: parent.attackOriginTrans);

			vortexEffect2 = GetPoolItem<ParticleEffect>("AirVortex");
			vortexEffect2.reqFollowTrans = true;
			vortexEffect2.Play(20f, parent.attackOriginTrans.position, VortexOverrideBGWorld, followTransform: parent.attackOriginTrans);

			twirlEffect1 = GetPoolItem<ParticleEffect>("WindTwirlEffect");
			twirlEffect1.reqFollowTrans = true;
			// The twirl is tilted -25 degrees around z and uses the StartLifeTime0p25 override.
			twirlEffect1.Play(2f, parent.attackOriginTrans.position, ParticleEffectOverrides.StartLifeTime0p25, followTransform: parent.attackOriginTrans, localEulerAngles: new Vector3(0f, 0f, -25f));
		}
	}

	/// <summary>
	/// Hold-to-charge wind ball: the base creates a WindBall, each AddProjectileCharge call raises
	/// its charge from minCharge, and ExecuteSkill marks it released.
	/// </summary>
	public class UseWindBall : ProjectileChargeAttackState
	{
		public static string staticID = "UseWindBall";

		WindBall currentWB;

		int audioStopwatchID = -1;

		public UseWindBall(FSM parentFSM, Player parentEntity)
			: base(staticID, parentFSM, parentEntity)
		{
			hasEmpowered = true;

			SetAnimTimes(0f, 0.2f, 0.25f, 0.8f, 0.9f, 1f);

			projectilePrefab = WindBall.Prefab;

			ignoreAudioIsPlaying = true;

			holdRange = odPauseValue;

			// These values are copied onto the WindBall when it is created, not read back later.
			minCharge = 5;
			maxCharge = 10;

			chargeTime = 0.2f;

		}

		public override void OnEnter()
		{
            // chargeTime is set before base.OnEnter so that anything the base reads on entry sees
            // it: 0.1 s when empowered, 0.2 s otherwise.
            chargeTime = IsEmpowered ? 0.1f : 0.2f;
            base.OnEnter();
		}

		public override Projectile CreateHoldProjectile()
		{
			// The cast assumes the base builds from WindBall.Prefab. The reference is kept so
			// AddProjectileCharge and ExecuteSkill can reach the ball.
			currentWB = (WindBall)base.CreateHoldProjectile();

			currentWB.currentCharge = minCharge;
			currentWB.maxCharge = maxCharge;
			currentWB.baseDamage = 5;

			return currentWB;
		}

		public override void HandlePostStopwatch()
		{
			// Whenever the post stopwatch has elapsed, it restarts with 0.1 s and replays the
			// charge sound, so the sound repeats roughly every 0.1 s while this keeps being
			// called.
			if (ChaosStopwatch.Check(postStopwatchID))
			{
				postStopwatchID = ChaosStopwatch.Begin(0.1f, false, 0f);
				PlayChargeEffects();
			}
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			
			// currentWB is only set by CreateHoldProjectile, so it can still be null here.
			if(currentWB != null)
			{
				currentWB.released = true;
			}

			
			// Dust bursts backwards: 15 particles aimed along the rotation of -inputVector,
			// spawned half a unit in front of the player along inputVector.
			GetPoolItem<DustEmitter>().EmitDirBurst(15, 
				Globals.GetRotationVector(-inputVector).z, 12f, -1f, 0.4f, 
				parent.transform.position + (Vector3)inputVector * 0.5f);

			CameraController.ShakeCamera(0.25f);
		}

		public override void PlayChargeEffects()
		{
			SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, null, 24f, -1f, 1f);
		}

		/// <summary>
		/// Adds one charge per call. No cap is applied here.
		/// </summary>
		public override void AddProjectileCharge()
		{
			if(currentWB != null)
			{
				currentWB.currentCharge++;
			}
		}
	}

	/// <summary>
	/// Timed buff whose length comes from skill data. A coroutine applies evade, movement and fall
	/// modifiers whenever the player is in a moving state, and removes them when the player stops.
	/// </summary>
	public class UseWindDefense : SkillState
	{
		public static string staticID = "UseWindDefense";

		/// <summary>
		/// Loaded from the bundle on first access and cached for all instances.
		/// </summary>
		private static GameObject _effectPrefab;
		public static GameObject EffectPrefab 
		{ 
			get
			{
				if(_effectPrefab == null)
				{
					_effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/WindBallSmallEffect.prefab");
				}
				return _effectPrefab;

			}
		}

		/// <summary>
		/// Shared look for the evade particles: radius 0.75 and white at one-third alpha.
		/// </summary>
		static ParticleSystemOverride evadeEffectOverride = new ParticleSystemOverride()
		{
			radius = 0.75f,
			startColor = new Color(1, 1, 1, 0.33f)
		};

		ParticleEffect currentEffect = null;

		ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(1f);

		/// <summary>
		/// evadeActive covers the whole buff window, while evadeActiveActual tracks whether the
		/// modifiers are applied right now.
		/// </summary>
		bool evadeActive = false;

		bool evadeActiveActual = false;

		/// <summary>
		/// Captured when the buff starts, so switching off removes the same empowered-only
		/// modifiers that were added.
		/// </summary>
		bool empoweredStatus = false;

		private AudioSource evadeActiveAudio;

        /// <summary>
        /// Limits the looping WindCircle sound to once per 0.25 s while the modifiers are active.
        /// </summary>
        ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.250f);

        float duration = 0;

		NumVarStatMod evadeMod;
		NumVarStatMod moveMod;
		BoolVarStatMod fallMod;

		public UseWindDefense(FSM parentFSM, Player parentEntity)
			: base(staticID, parentFSM, parentEntity)
		{
			isBuffSkill = true;
			hasEmpowered = true;

			SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);

            // Evade is overridden to 1 and move speed multiplied by 0.4. ignoreFall is set true.
            // All three modifiers are keyed by skillID.
            evadeMod = new NumVarStatMod(skillID, 1f, 10, VarStatModType.Override);
            moveMod = new NumVarStatMod(skillID, 0.4f, 10, VarStatModType.Multiplicative);

            fallMod = new BoolVarStatMod(skillID, true, 10);
        }

        public override string OnEnterAnimStr { get => parent.PBAoEAnimStr; }

        public override bool IsReady()
        {
	        // Blocks a recast while the buff window from an earlier cast is still running.
	        return !evadeActive && base.IsReady();
        }

        /// <summary>
        /// Treats the player as moving when the FSM is in this skill, Run, PlayerSlide, any state
        /// whose name contains dashAnimStr, or any state containing "Basic". An "Idle" state, for
        /// example, counts as not moving, so the modifiers come off.
        /// </summary>
        bool ParentIsMoving => fsm.currentStateName == name || fsm.currentStateName == "Run" || fsm.currentStateName == "PlayerSlide" || fsm.currentStateName.Contains(dashAnimStr) || fsm.currentStateName.Contains("Basic");

        public override void ExecuteSkill()
		{
            base.ExecuteSkill();

			// Clearing the reference makes ToggleEffects create a fresh effect for this cast. The
			// previous one was handed to a delayed Destroy when its window ended.
			currentEffect = null;

			// The coroutine runs on the parent player's MonoBehaviour.
			parent.StartCoroutine(EvadeOn());

			parent.overheadPrompt.PlayShakeAnalog(2f);

			GetPoolItem<DustEmitter>().EmitCircle(100, 0.5f, -1f, -1f, parent.transform.position, null);

			GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5, parent.hurtBoxTransform.position, ParticleEffectOverrides.StartSpeed1p5);

			CameraController.ShakeCamera(0.4f);
        }

		IEnumerator EvadeOn()
		{
            parent.overheadPrompt.PlayShakeAnalog(2f);

            SoundManager.PlayAudioWithDistance("WindArrowStart", parent.transform.position, null, 24f, -1f, 0.6f);
            SoundManager.PlayAudioWithDistance("TornadoEnd", parent.transform.position, null, 24f, -1f, UnityEngine.Random.Range(odPauseValue, 0.85f));

            evadeActive = true;
			evadeActiveActual = false;

			empoweredStatus = IsEmpowered;
            // Duration is re-read from skill data on every cast and drives both the cast bar
            // countdown and the stopwatch.
            duration = skillData.GetValue<float>("duration");

			parent.hud.castBar.StartCountDown(duration);

            durationStopwatch.SetDelay(duration, true);

			// Runs once per frame. Within the loop, ToggleMods is only called when the moving
			// state changes, so the modifiers are added once when movement starts and removed once
			// when it stops.
			while(durationStopwatch.IsRunning)
			{
				if(evadeActiveActual)
				{
					if(!audioStopwatch.IsRunning)
					{
						audioStopwatch.IsRunning = true;
						SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, null, 24f, -1f, UnityEngine.Random.Range(0.9f, 1.1f));
					}
					if(!ParentIsMoving)
					{
						evadeActiveActual = false;
						ToggleMods(false, empoweredStatus);
					}
				}
				else
				{
					if(ParentIsMoving)
					{
						evadeActiveActual = true;
						ToggleMods(true, empoweredStatus);
					}
				}
				yield return null;
			}

			// Teardown after the duration has elapsed.
			parent.hud.castBar.StopCasting();

            parent.overheadPrompt.HidePrompt(string.Empty);

            evadeActive = false;
			// Runs whether or not the modifiers are on at this point.
			ToggleMods(false, empoweredStatus);

			if (currentEffect != null && currentEffect.gameObject != null)
			{
				// The effect was created with ChaosInst rather than taken from the pool, so it is
				// destroyed here after a 1.5 s delay.
				Object.Destroy(currentEffect.gameObject, 1.5f);
			}

			GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(6, parent.hurtBoxTransform.position);

			SoundManager.PlayAudioWithDistance("TornadoEnd", parent.transform.position, null, 24f, -1f, UnityEngine.Random.Range(odPauseValue, 0.85f));
        }

		/// <summary>
		/// Evade and enemy-floor collisions always follow givenStatus, with floor collisions
		/// inverted. Move speed, ignoreFall and the prevent-fall collider change only in the
		/// empowered case, and that collider is also inverted.
		/// </summary>
		private void ToggleMods(bool givenStatus, bool givenEmpStatus)
		{
			if(parent.health != null)
			{
				parent.health.evadeStat.Modify(evadeMod, givenStatus);
			}

			if(givenEmpStatus)
			{
                if (parent.movement != null)
                {
	                parent.movement.moveSpeedStat.Modify(moveMod, givenStatus);
                }
                parent.fall.ignoreFall.Modify(fallMod, givenStatus);
                parent.TogglePreventFallCollider(!givenStatus);
            }

			parent.ToggleEnemyFloorCollisions(!givenStatus);

			ToggleEffects(givenStatus);
        }

		private void ToggleEffects(bool givenStatus)
		{
			// Created lazily at the hurt box the first time it is needed, then reused for the rest
			// of the cast.
			if(currentEffect == null)
			{
				currentEffect = Globals.ChaosInst<ParticleEffect>(EffectPrefab, null, parent.hurtBoxTransform.position);
			}
			// Switching on emits a burst of 30 particles, then attaches the effect to the hurt box
			// and plays it continuously. Switching off just stops it.
			if(givenStatus)
			{
				currentEffect.Emit(30, overrides: evadeEffectOverride);
				currentEffect.followTransform = parent.hurtBoxTransform;
				currentEffect.Play(overrides: evadeEffectOverride);
			}
			else
			{
				currentEffect.Stop();
			}
		}
	}

	/// <summary>
	/// Summons WindMinion instances through BaseSummonState, with up to 5 alive.
	/// </summary>
	public class UseWindMinion : BaseSummonState
	{
		public static string staticID = "UseWindMinion";

		public UseWindMinion(FSM parentFSM, Player parentEntity)
			: base(staticID, parentFSM, parentEntity)
		{
			isMeleeSkill = true;
			hasEmpowered = true;

			minionPrefab = WindMinion.Prefab;
			maxSummonCount = 5;
		
		}

        public override string OnEnterAnimStr { get => parent.PBAoEAnimStr; }

    }

	/// <summary>
	/// Jumps straight up (jumpRange 0). On the first falling frame it redirects the fall toward a
	/// point along the aim, then slams on landing. When empowered it adds up to two more slams,
	/// each further out.
	/// </summary>
	public class UseWindSlam : BaseJumpState
	{
		public static string staticID = "UseWindSlam";

		WindSlam currentWS;

		/// <summary>
		/// attackQueued is set by OnLanding. attackFirstFrame splits the slam into an animation
		/// frame and a spawn frame.
		/// </summary>
		bool attackQueued = false;

		bool attackFirstFrame = false;

		bool fallAnimPlayed = false;

		int empStopwatchID;

		float calcDelay;

		int empCounter;

        /// <summary>
        /// Sets how often the rising-pitch wind sound plays during the ascent.
        /// </summary>
        ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.055f);

        float attackRange = 6f;

		float calcPitch;

        /// <summary>
        /// Empowered follow-ups begin 0.1 s after the first slam, and at most empMaxCount of them
        /// are spawned.
        /// </summary>
        float empDelay = 0.1f;

        int empMaxCount = 2;

		float startPitch = 0.75f;

        public UseWindSlam(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			isMeleeSkill = true;
			hasEmpowered = true;

			SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);

			jumpRange = 0f;
			jumpTime = 0.5f;
			jumpHeight = 4f;
			jumpBalance = 0.5f;

			landingDelay = 0.25f;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.PlayDirectional("Jump" + parent.facingDirection);

			startPosition = parent.transform.position;
			SoundManager.PlayAudioWithDistance("StandardJump", startPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
			
			attackQueued = false;
			attackFirstFrame = true;

			fallAnimPlayed = false;

			// Decorative wind pillar at the take-off point, started a third of the way into
			// "Swirl" at 0.7 speed.
			var swirlObj = this.ChaosInst<Animator>(TornadoKick.WindPillarPrefab, parent.transform.position);
			swirlObj.speed = 0.7f;
            swirlObj.Play("Swirl", -1, 0.33f);

            // Pitch is reset on every cast and climbs by 0.05 per sound while rising.
            calcPitch = startPitch;
        }

		public override void Update()
		{
			// While airborne, the method always returns before base.Update.
			if (!hasLanded)
			{
				// During the ascent, WindCircle plays every 0.055 s at pitches 0.75, 0.80, 0.85
				// and so on.
				if(!fallAnimPlayed && !parentThrow.isFalling)
				{
					if(!audioStopwatch.IsRunning)
					{
                        audioStopwatch.IsRunning = true;
                        SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, null, 24f, 0.5f, calcPitch, true);
                        calcPitch += 0.05f;
                    }
				}

				// Runs once, on the first falling frame. Flight time drops to 0.1 s and height to
				// half, and the target is re-aimed.
				if(!fallAnimPlayed && parentThrow.isFalling)
				{
					fallAnimPlayed = true;

                    parent.anim.PlayDirectional("Fall" + parent.facingDirection);

					SetThrowValues(0.1f, jumpHeight * 0.5f);

                    // The target is a linecast from startPosition toward 6 units along the aim,
                    // stopped by walls, then pulled back 0.5 units. With an aim of (1,0) and no
                    // wall, it lands at startPosition plus (5.5,0).
                    parentThrow.ThrowToTargetVector(Globals.GetLinecastVector(startPosition, startPosition + inputVector * attackRange, ChaosCollisions.layerAllWall) - inputVector * 0.5f);

                    // Two wind trails with lifetimes of 0.1 and 0.2 s run from one unit above the
                    // sprite to one unit above the target, and an air burst points away from the
                    // target.
                    Vector3 feetPos = parent.spriteRenderer.transform.position + Vector3.up;
                    Vector3 finalDir = (feetPos - (Vector3)parentThrow.targetPosition).normalized;

                    GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(feetPos, (Vector2)parentThrow.targetPosition + Vector2.up,
                        emitEveryOther: false, useEndEmitter: false, snapToFit: true, startLifetime: 0.1f);
                    GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(feetPos, (Vector2)parentThrow.targetPosition + Vector2.up,
                        emitEveryOther: false, useEndEmitter: false, snapToFit: true, startLifetime: 0.2f);

                    DashAirBurstPool.Burst(feetPos, finalDir, offset: false);

                }

				return;
			}

			if(attackQueued)
			{
				// The first frame after landing only starts the slam animation at animExecTime.
				// The next frame spawns the slam, shakes the camera and plays the sound.
				if(attackFirstFrame)
				{
					attackFirstFrame = false;
					
					parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);

                    return;
                }
				else
				{
					attackQueued = false;

					if(IsEmpowered)
					{
						// Starts the empowered chain with a 0.1 s delay and a counter of 0.
						empCounter = 0;
						calcDelay = empDelay;
						empStopwatchID = ChaosStopwatch.Begin(calcDelay);
					}

                    CameraController.ShakeCamera(1f);

                    CreateWindSlam(parent.attackOriginTrans.position);

                    SoundManager.PlayAudioWithDistance("ThrowBoulder", startPosition, null, 24f, -1f, SoundManager.StandardPitchRange);

                    return;
				}
			}
			else
			{
				if(landingStopwatch.IsRunning)
				{
					// While the landing stopwatch runs, the slam animation is replayed from
					// cancelThreshold whenever it has passed that point.
					if(parent.anim.AnimPlayed(cancelThreshold))
					{
                        parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, cancelThreshold);
                    }
				}

				// Skill cancels are checked before the empowered follow-ups, so a cancel ends the
				// chain.
				if(CancelToSkills(false))
				{
					return;
				}

				if(IsEmpowered)
				{
					// base.Update is skipped while waiting for the next follow-up.
					if (!ChaosStopwatch.Check(empStopwatchID))
					{
						return;
					}

					if(empCounter < empMaxCount)
					{
						empCounter++;

						// Each follow-up multiplies the delay by odPauseValue and spawns a level-2
						// slam 1.5 × empCounter units along the aim: 1.5 units for the first and 3
						// for the second. Once empCounter reaches empMaxCount, control falls
						// through to base.Update.
						calcDelay *= odPauseValue;
						empStopwatchID = ChaosStopwatch.Begin(calcDelay);

						CreateWindSlam(parent.attackOriginTrans.position + (Vector3)inputVector * 1.5f * empCounter, 2);

						return;
					}
				}
			}

			base.Update();
		}

		public override void OnLanding()
		{
			base.OnLanding();

			// Queues the slam for the next Update, removes the airborne modifier and re-enables
			// the prevent-fall collider.
			attackQueued = true;

			parent.airborneStat.RemoveMod(airborneStatMod);

			parent.TogglePreventFallCollider(true);
        }

		private void SetThrowValues(float givenTime, float givenHeight)
		{
			parentThrow.baseFlightTime = givenTime;
			parentThrow.throwHeight = givenHeight;
		}

		/// <summary>
		/// Spawns a slam rotated to the aim, with the given attack level and knockback along
		/// inputVector. It is mirrored in x when aiming left.
		/// </summary>
		private void CreateWindSlam(Vector2 givenPosition, int givenLevel = 1)
		{
            currentWS = this.ChaosInst<WindSlam>(WindSlam.Prefab, givenPosition, Globals.GetRotationQuaternion(inputVector));
            currentWS.attack.SetAttackInfo(parent.skillCategory, skillID, givenLevel);
            currentWS.attack.knockbackOverwriteVector = inputVector;

            if (inputVector.x < 0)
            {
                // WindSLam Only looks identical when mirrored
                // its just an asymmetric sprite
                currentWS.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
	}

	/// <summary>
	/// Three-hit ranged combo. Each hit fires a water arc projectile, and the final hit fires a
	/// second arc curving the other way.
	/// </summary>
	public class WaterArcBasic : MeleeAttackState
	{
		public static string staticID = "WaterArcBasic";

		WaterArcProjectile currentWA;

		float attackRange = 5f;

		public WaterArcBasic(FSM parentFSM, Player parentEntity)
			: base(staticID, parentFSM, parentEntity)
		{
			isBasic = true;
			isProjectileSkill = true;
			hasEmpowered = true;

			attackPrefab = WaterArcProjectile.Prefab;

			setParent = false;

			destroyAttackObjectOnExit = false;

			maxComboCount = 3;
			animStartTime = 0.2f;
			animExecTime = 0.3f;
			baseCancelThreshold = 0.5f;
			finalCancelThreshold = 0.5f;
			baseRunThreshold = 0.7f;
			finalRunThreshold = 0.9f;
			baseExitThreshold = 1f;
			finalExitThreshold = 1f;

			flipObjectForBackhand = false;

			attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 4f, 10, VarStatModType.OverrideWithMods);
			finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 6f, 10, VarStatModType.OverrideWithMods);

			sfxNames = new string[maxComboCount];
			for (int i = 0; i < maxComboCount; i++)
			{
				sfxNames[i] = "WaterArcBasic";
			}
		}

		public bool DoubleShot
		{
			get
			{
				// True on hit 3 of 3, or on hit 2 when repeatFinalHit is set. ExecuteAttack reads
				// it after HandleComboCount and HandleSelfTransition have run.
				return comboCounter == maxComboCount || (repeatFinalHit && comboCounter == maxComboCount - 1);
			}
		}

		public override void PlayAnimation(int attackCount)
		{
			// The final hit uses the PBAoE animation, and earlier hits use NextHandAnimStr.
			parent.anim.PlayDirectional(comboCounter == maxComboCount ? parent.PBAoEAnimStr : parent.NextHandAnimStr, -1, animStartTime);
		}

		public override void ExecuteAttack()
		{
			HandleComboCount(comboCounter);
			HandleSelfTransition(comboCounter);

			// Facing right uses forehandAnimPlayed as is, and facing left inverts it.
			var posArc = parent.isFacingRight ? parent.forehandAnimPlayed : !parent.forehandAnimPlayed;

            CreateWaterArc(posArc);

            if(DoubleShot)
			{
				CreateWaterArc(!posArc);

                CameraController.ShakeCamera(0.3f);
			}
		}

		private void CreateWaterArc(bool posArc)
		{
            // The projectile is parented to the player's parent, not the player, so it does not
            // move with the player after firing.
            currentWA = Instantiate(attackPrefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector), parent.transform.parent).GetComponentInChildren<WaterArcProjectile>();
            currentWA.parentObject = parent.gameObject;
            currentWA.parentEntity = parent;
            
            currentWA.positiveApproach = posArc;

            currentWA.targetVector = inputVector;

            currentWA.arcRange = attackRange;

            currentWA.flyTime = 0.25f;

            currentWA.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentWA.attackBox.knockbackOverwriteVector = inputVector;

            currentWA.spawnPos = parent.attackOriginTrans.position;

            // Up/Down
            if(Globals.DirectionIsVert(parent.facingDirection))
            {
				currentWA.sortSpriteLayer.yValueOffset = 0;
            }
            else if(parent.facingDirection == FacingDirection.Down)
            {
                currentWA.sortSpriteLayer.yValueOffset = 0;
            }
            // Right/Left
            else
            {
                if(posArc == parent.isFacingRight)
                {
                    currentWA.sortSpriteLayer.yValueOffset = -1;
                }
            }

            currentWA.isEmpowered = IsEmpowered;

            // The splash sits half a unit along the aim, offset sideways by odPauseValue on the
            // side opposite posArc's sign.
            Vector3 explosionSpawnPosition = currentWA.transform.position + 
                (Vector3)(inputVector * 0.5f) + 
                (Vector3)(Globals.GetPerpendicular(inputVector) * odPauseValue * (posArc ? -1f : 1f));

			GetPoolItem<WaterDropEmitter>().Emit(2, explosionSpawnPosition, WaterDropEmitter.MedWaterExplosionOverride);

			GetPoolItem<ParticleEffect>("WaterHitSmallEffect").Emit(1, explosionSpawnPosition, localEulerAngles: Globals.GetRotationVector(inputVector));
		}
	}

	public partial class WaterDash :  BaseDashState
	{
		WaterBallProjectile currentWB;
		Entity currentEnt;

		/// <summary>
		/// Shield bookkeeping, so that OnExit removes only what is left of this dash's bonus.
		/// </summary>
		int shieldOriginalValue;
		int shieldCurrentValue;
		int shieldIncrease = 25;
		bool shieldActive = false;

		NumVarStatMod shieldMod;
		/// <summary>
		/// Entities in this list are pushed with the player's velocity every physics step.
		/// </summary>
		List<Entity> hitEntList = new List<Entity>();

		

        public WaterDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			hasEmpowered = true;

			InitChargeSkillSettings(1, 0f, skillData, this);

			shieldMod = new NumVarStatMod(skillID, shieldIncrease, 10, VarStatModType.Additive);
		}

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod = null)
        {
            base.SetEmpowered(givenStatus, givenMod);

			// The bonus is 50 when empowered and 25 otherwise, and shieldMod's value is kept in
			// step with it.
			shieldIncrease = IsEmpowered ? 50 : 25;
            shieldMod.modValue = shieldIncrease;
        }

		public override void OnEnter()
		{
			base.OnEnter();

			// The shield, water ball and sound are only set up when cooldownReady is true.
			if(cooldownReady)
			{
				SetShieldStatus(true);
				shieldActive = true;

				hitEntList.Clear();

				CreateWaterBall();

				SoundManager.PlayAudioWithDistance("AquaPrisonImpact", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			}
		}

		public override void FixedUpdate()
		{
			// Keeps the ball at the attack origin. The list is walked backwards so RemoveAt can
			// drop destroyed (null) entries without skipping any. Entities without a rigidbody or
			// health, or with ignoreGrab or IgnoreKnockback, are left alone.
			if (currentWB != null)
			{
				currentWB.transform.position = parent.attackOriginTrans.position;

				for (int i = hitEntList.Count - 1; i >= 0; i--)
				{
					if (hitEntList[i] == null)
					{
						hitEntList.RemoveAt(i);
					}
					else
					{
						currentEnt = hitEntList[i];

                        if (currentEnt.rigidbody2D == null || currentEnt.health == null || currentEnt.health.ignoreGrab || currentEnt.health.IgnoreKnockback)
						{
                            continue;
						}

                        currentEnt.rigidbody2D.velocity = parent.rigidbody2D.velocity;
					}
				}
			}

			base.FixedUpdate();
		}

		public override void OnExit()
		{
			base.OnExit();

			// The shield is only removed if OnEnter applied it.
			if(shieldActive)
			{
				shieldActive = false;
				SetShieldStatus(false);
			}

            if(currentWB != null)
			{
				// Entering Hurt or Dead resets the ball. Any other exit launches it along the aim
				// at attack level 2, stops the hit handler, re-enables projectile collisions and
				// drops the reference.
				if(fsm.nextStateName.Contains("Hurt") || fsm.nextStateName.Contains("Dead"))
				{
					currentWB.ResetProjectile();
				}
				else
				{
                    currentWB.moveVector = inputVector;
                    currentWB.attackBox.ChangeAttackInfoLevel(2);
                    currentWB.attackBox.entityCollisionEventHandlers -= OnHitTarget;
                    currentWB.ignoreProjectileCollisions = false;
                    currentWB = null;
                    SoundManager.PlayAudioWithDistance("AquaVortex", parent.transform.position, null, 24f, -1f, UnityEngine.Random.Range(0.85f, 0.95f));
                }
			}
		}

		/// <summary>
		/// On: records the current shield, adds the mod and raises the shield by the bonus. Off:
		/// removes only what is left of the bonus. Example with original 10 and bonus 25: a shield
		/// at 30 returns to 10, one at 40 drops to 15, and one at 10 or below is left as is.
		/// </summary>
		private void SetShieldStatus(bool givenStatus)
		{
            shieldCurrentValue = parent.health.CurrentShieldValue;

			if(givenStatus)
			{
				parent.health.shieldStat.AddMod(shieldMod);

				shieldOriginalValue = shieldCurrentValue;
				parent.health.CurrentShieldValue += shieldIncrease;
			}
			else
			{
				if(shieldCurrentValue > shieldOriginalValue)
				{
					if(shieldCurrentValue > shieldOriginalValue + shieldIncrease)
					{
						parent.health.CurrentShieldValue -= shieldIncrease;
					}
					else
					{
						parent.health.CurrentShieldValue = shieldOriginalValue;
					}
				}

				parent.health.shieldStat.RemoveMod(shieldMod);
			}
		}
	}
}
