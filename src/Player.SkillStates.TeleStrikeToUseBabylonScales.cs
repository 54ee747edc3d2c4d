/*
 * Holds several player skill states, each a SkillState subclass nested in Player and run by the
 * FSM through OnEnter, Update, FixedUpdate and OnExit. TeleStrike dashes along the input in
 * FixedUpdate until its attack touches a non-destructible entity. OnTargetHit then builds
 * per-clone strike records, each with its own stopwatch, and Update spawns a slash at a random
 * nearby enemy whenever a stopwatch is Ready. After the strikes it lerps the player back and hands
 * off to PlayerSlide. The other states read IsEmpowered, set through SetEmpowered, to scale their
 * projectiles, waves, beams or charges.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Chaos.VectorExtensions;
using Chaos.TransformExtensions;
using Chaos.ListExtensions;
using Chaos.AnimatorExtensions;
#pragma warning disable

public partial class Player : Entity {
	#region States
	public partial class TeleStrikeState : SkillState {
		/// <summary>
		/// Per-clone strike record: the chain of positions the lightning trail runs between, the
		/// next slash direction index, the spawned slash object and the stopwatch that paces its
		/// hits.
		/// </summary>
		public class TeleStrikeHistoryObjectVars {
			public Vector3 lastPosition;
			public Vector3 nextPosition;
			public int lastAnimation;
			public GameObject strikeObj;
			public Animator strikeAnim;
			public int strikeStopwatchID;

			/// <summary>
			/// The first strike waits a random delay between startTime and strikeDelay. strikeDelay
			/// and totalHits go to the stopwatch so that Update's CheckInterval can report Ready
			/// per hit and Done after the last.
			/// </summary>
			public TeleStrikeHistoryObjectVars(Vector3 startPos, float strikeDelay, int totalHits, float startTime = 0.0f) {
				lastPosition = startPos;
				nextPosition = Vector3.zero;
				// The integer Random.Range excludes the upper bound, so this yields 0 to 3,
				// matching the four slash cases in SpawnNewTeleStrike.
				lastAnimation = UnityEngine.Random.Range(0, 4);

				strikeStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(startTime, strikeDelay), 
					true, strikeDelay, totalHits);
			}
		}

		public static new string staticID = "TeleStrike";
		/// <summary>
		/// SetEmpowered overwrites both strike counts, always to the same value: 6 when empowered,
		/// 4 otherwise.
		/// </summary>
		int ultCloneCount = 5, ultNumberOfStrikes = 4, numberOfStrikes = 4;
		/// <summary>
		/// strikeRange limits where each new slash may land. maxCheckRange decides in Update
		/// whether any target is left at all.
		/// </summary>
		float strikeRange = 9f;
		float maxCheckRange = 9f;
		float baseStrikeDelay = 0.1f, ultStrikeDelay = 0.1f, finishDelay = 0.15f;
		float attackRange = 6f;
		/// <summary>
		/// Length of the dash phase. FixedUpdate moves the body by this stopwatch's TimePercentage.
		/// </summary>
		ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.125f);

		public TeleStrikeState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			isMeleeSkill = isMovementSkill = true;
			teleStrikePrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/TeleStrike.prefab");

			teleStrikeHistoryList = new List<TeleStrikeHistoryObjectVars>();
			airborneStatMod = new BoolVarStatMod(skillID, true, 1);
			hasSignatureVariant = hasEmpowered = true;
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			base.SetEmpowered(givenStatus, givenMod);

			if (IsEmpowered) {
				numberOfStrikes = ultNumberOfStrikes = 6;
			}
			else {
				numberOfStrikes = ultNumberOfStrikes = 4;
			}
		}

		/// <summary>
		/// The end of the dash is clipped by wall and obstacle layers. With input (1,0) from (0,0)
		/// and nothing in the way, it is (6,0), given attackRange 6.
		/// </summary>
		public override void OnEnter() {
			BaseOnEnter();
			inputVector = GetInputVector();
			parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, 0.5f);
			// The state object is reused on every entry, so the phase flags must be reset here.
			attackStarted = targetHit = false;

			//Calc Travel End Position
			startPosition = parent.transform.position;
			endPosition = Globals.GetLinecastVector(startPosition, startPosition + inputVector * attackRange,
				ChaosCollisions.layerAllWallAndObst);
		}

		/// <summary>
		/// Runs only after a hit. Each pass first assumes the strikes are finished, then any clone
		/// whose stopwatch is Running or successfully Ready clears the flag again.
		/// </summary>
		public override void Update () {
			if(!targetHit) {
				return;
			}

			if (!strikeFinished) {
				strikeFinished = true;

				for (int i = 0; i < teleStrikeHistoryList.Count; i++) {
					switch (ChaosStopwatch.CheckInterval(teleStrikeHistoryList [i].strikeStopwatchID)) {
						case StopwatchState.Running:
							strikeFinished = false;
							break;
						case StopwatchState.Ready: //spawn a teleport strike and set target
							// Vector3.zero is the no-target sentinel. On it this clone skips its
							// hit without clearing strikeFinished, so the hit is lost rather than
							// retried.
							targetPosition = GetTargetPosition(parent.transform.position, strikeRange);
							if(targetPosition == Vector3.zero) {
								continue;
							}

							SpawnNewTeleStrike(teleStrikeHistoryList [i], targetPosition);
							strikeFinished = false;
							break;
						case StopwatchState.Done: //continue loop until all strikes dealt
							break;
					}
				}

				//if there is no target available, finish state immediately
				if(GetTargetPosition(parent.transform.position, maxCheckRange) == Vector3.zero) {
					strikeFinished = true;
				}

				//finish state if all strikes completed, screenshake and stuff
				if(strikeFinished) {
					// strikeFinished stays true afterwards, so this block runs once. It starts the
					// 0.15 s timer that paces the trip back.
					finishStopwatchID = ChaosStopwatch.Begin(finishDelay);
					SoundManager.PlayAudioWithDistance("BallLightningEnd", attackStartPosition);
				}
			}
			else {
				// Return phase: position = lerp(endPosition, startPosition, elapsed share of
				// finishDelay). At 0.075 s the player stands halfway back.
				if (!returnedToStartPosition) {
					//calculate new position	
					//calculate percentage to reach destination, then find the result vector from end till start position
					moveLerpValue = ChaosStopwatch.GetTimePercentage(finishStopwatchID);
					parent.rigidbody2D.MovePosition(Vector2.Lerp(endPosition, startPosition, moveLerpValue));

					// The slide hand-off waits for the next Update after the lerp reaches 1.
					returnedToStartPosition = moveLerpValue >= 1.0f;
				}
				else {
					//state finished, run to final position
					parent.FaceTarget((Vector2)parent.transform.position - inputVector);
					parent.movement.moveVector = -inputVector;
					parent.movement.MoveToMoveVector();
					parent.movement.dashVector = -inputVector;
					fsm.ChangeState("PlayerSlide");
				}
			}
		}

		/// <summary>
		/// Drives the dash before any hit. Once targetHit is set, this does nothing and Update
		/// takes over.
		/// </summary>
		public override void FixedUpdate() {
			if(targetHit) {
				return;
			}

			//phase 1: initalize attack
			if (!attackStarted) {
				// The attack waits until the animation reaches odPauseValue, but starts at once
				// when empowered.
				if(parent.anim.AnimPlayed(odPauseValue) || IsEmpowered) {
					attackStarted = true;
					InitAttack();
				}
			}
			else if(attackStopwatch.IsRunning) {
				// The attack hitbox is moved along with the body each step, so collisions follow
				// the dash.
				parent.rigidbody2D.MovePosition(Vector2.Lerp(startPosition, endPosition, attackStopwatch.TimePercentage));
				currentAttack.transform.position = parent.attackOriginTrans.position;
			}
			else {
				//phase 3: finish off by moving to final position
				//emit lightning trail to end position

				PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine")
					.Emit(attackStartPosition, parent.attackOriginTrans.position);
				parent.movement.dashVector = inputVector;
				fsm.ChangeState("PlayerSlide");
			}
		}

		/// <summary>
		/// Cleans up however the state ends: releases the marker lock, shows the player again,
		/// fires a trail from each clone's last landing point to the player and destroys any attack
		/// still alive.
		/// </summary>
		public override void OnExit() {
			base.OnExit();
			parent.playerMarker.ReleasePositionLock(!playerMarkerStatus);
			ToggleObjects(true);

			//end all remaining strikes and send to emitter
			foreach (TeleStrikeHistoryObjectVars strike in teleStrikeHistoryList) {
				PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine")
					.Emit(strike.nextPosition, parent.hurtBoxTransform.position);
			}

			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect")
				.Emit(7, parent.hurtBoxTransform.position);

			// The list is cleared on exit and again in InitTeleStrike, so records never carry into
			// the next use.
			teleStrikeHistoryList.Clear();
			parent.playerSummonsList.RemoveNullValues();

			if(currentAttack != null) {
				Destroy(currentAttack.gameObject);
			}
		}

		//What Happens:
		//When the attack first initiates, an atatck is created and thrown in the direction inputted
		//The attack will continue until it has touched something, and this will end it immediately
		public void InitAttack() {
			// The attack starts at the attack origin, rotated to the input. Its position is later
			// synced each FixedUpdate.
			attackStartPosition = parent.attackOriginTrans.position;
			currentAttack = this.ChaosInst<Attack>(Attack.CirclePrefab, attackStartPosition, Globals.GetRotationQuaternion(inputVector));
			currentAttack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
			// Removing the handler before adding it keeps OnTargetHit subscribed exactly once.
			currentAttack.entityCollisionEventHandlers -= OnTargetHit;
			currentAttack.entityCollisionEventHandlers += OnTargetHit;
			// Starting this stopwatch is what moves FixedUpdate into its dash branch.
			// ToggleObjects(false) hides the player and marks them airborne.
			attackStopwatch.IsRunning = true; //run the attack
			ToggleObjects(false);

			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect")
				.Emit(10, (Vector3)attackStartPosition);
			parent.dustEmitter.EmitCircle(80, 0.5f);
			CameraController.ShakeCamera(0.3f);
			SoundManager.PlayAudioWithDistance("TeleStrike", attackStartPosition, null, 24f, -1f, 0.85f);
			SoundManager.PlayAudioWithDistance("BallLightningEnd", attackStartPosition);
		}

		/// <summary>
		/// Called once from OnTargetHit. It stores the marker state for OnExit, locks the marker at
		/// the dash start and builds the clone records.
		/// </summary>
		public void InitTeleStrike() {
			playerMarkerStatus = parent.playerMarker.isActive;
			teleStrikeHistoryList.Clear(); //clear any old ones

			//initalize history and/or ult clones and begin strikes
			parent.playerMarker.SetLockPosition(startPosition);
			// Ultimate: five clones, each first hit at a random time in [0, 0.1] s. Normal: one
			// clone with startTime equal to the delay, so Random.Range(0.1, 0.1) fixes its first
			// hit at 0.1 s.
			calcStrikeDelay = (isUltimate ? ultStrikeDelay : baseStrikeDelay);

			if (isUltimate) {
				SetSkillLevel(2);
				for(int i = 0; i < ultCloneCount; i++) {
					teleStrikeHistoryList.Add(new TeleStrikeHistoryObjectVars(parent.transform.position, calcStrikeDelay, ultNumberOfStrikes));
				}
			}
			else {
				SetSkillLevel(1);
				teleStrikeHistoryList.Add(new TeleStrikeHistoryObjectVars(parent.transform.position, calcStrikeDelay, numberOfStrikes, calcStrikeDelay));
			}
			// Clearing strikeFinished lets Update start polling the new stopwatches.
			returnedToStartPosition = strikeFinished = false;
		}

		/// <summary>
		/// Only the first valid hit counts. Later calls, null entities and Destructible objects are
		/// ignored.
		/// </summary>
		public void OnTargetHit(Entity givenEnt) {
			if(targetHit || givenEnt == null || givenEnt is Destructible) {
				return;
			}

			targetHit = true;
			// endPosition is moved to where the hit happened, so the return lerp in Update runs
			// from here back to the dash start.
			endPosition = parent.transform.position;
			//finish the dashing to the end position after deploying new strike clones
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine")
				.Emit(attackStartPosition, givenEnt.hurtBoxTransform.position);
			InitTeleStrike();

			//break attack instantly
			if(currentAttack != null) {
				Destroy(currentAttack.gameObject);
			}
		}

		/// <summary>
		/// Gathers enemies in range around givenPosition, picks one at random and returns its
		/// hurtbox position, or Vector3.zero when nothing usable is found.
		/// </summary>
		Vector3 GetTargetPosition(Vector3 givenPosition, float range) {
			targetsInArea = GetAllTargetsInRange(GameController.enemies, givenPosition, range, false, parent.playerSummonsList, parent.gameObject, true, ChaosCollisions.layerUpperWall);

			//pick a target at random
			if (targetsInArea.Count > 0) {
				// The integer Random.Range excludes Count, so the index is always valid for a
				// non-empty list.
				targetObj = targetsInArea [UnityEngine.Random.Range(0, targetsInArea.Count)];
				targetEntity = targetObj.GetComponent<Entity>();

				//if result is something to hit, then set final values.
				if (targetEntity != null && targetEntity.hurtBoxTransform != null) {
					return targetEntity.hurtBoxTransform.position;
				}
			}

			return Vector3.zero;
		}


		/// <summary>
		/// Each clone chains its trail: the previous landing point becomes the new start, while the
		/// first strike keeps the position given to the constructor. The slash is parented under
		/// playerObjTrans and added to playerSummonsList.
		/// </summary>
		public void SpawnNewTeleStrike(TeleStrikeHistoryObjectVars strike, Vector3 givenPosition) {
			if (strike.nextPosition != Vector3.zero) {
				strike.lastPosition = strike.nextPosition;
			}

			strike.strikeObj = Instantiate(teleStrikePrefab, parent.hurtBoxTransform.position, 
				Quaternion.identity, parent.playerObjTrans);
			parent.playerSummonsList.Add(strike.strikeObj);
			strike.strikeAnim = strike.strikeObj.GetComponent<Animator>();
			strike.strikeObj.transform.Find("Sprite").GetComponent<SpriteRenderer>().material
				.SetFloat("_PaletteIndex", parent.outfitColorIndex);
			strike.strikeObj.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

			strike.nextPosition = givenPosition;
			strike.strikeObj.transform.position = givenPosition;
			// Each direction offsets the trail's end one unit (1.5 sideways) and the sprite 0.25
			// units. For example, SlashUp at (4,2) ends the trail at (4,1) and draws the sprite at
			// (4,1.75).
			switch (strike.lastAnimation) {
				case 0:
					strike.strikeAnim.Play("SlashUp");
					strike.nextPosition += new Vector3(0, -1);
					strike.strikeObj.transform.position += new Vector3(0, -0.25f);
					break;
				case 1:
					strike.strikeAnim.Play("SlashDown");
					strike.nextPosition += new Vector3(0, 1);
					strike.strikeObj.transform.position += new Vector3(0, 0.25f);
					break;
				case 2:
					strike.strikeAnim.Play("SlashRight");
					strike.nextPosition += new Vector3(-1.5f, 0);
					strike.strikeObj.transform.position += new Vector3(-0.25f, 0);
					break;
				case 3:
					strike.strikeAnim.Play("SlashLeft");
					strike.nextPosition += new Vector3(1.5f, 0);
					strike.strikeObj.transform.position += new Vector3(0.25f, 0);
					break;
			}
			// Adding 1 to 3 modulo 4 always gives a different index. For example, 3 + 2 = 5 gives
			// 1, so the same slash never plays twice in a row.
			strike.lastAnimation = (strike.lastAnimation + UnityEngine.Random.Range(1, 4)) % 4; //RNG it but different than last

			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine")
				.Emit(strike.lastPosition, strike.nextPosition);
			SoundManager.PlayAudioWithDistance("BallLightningLoop", strike.lastPosition);
		}

		/// <summary>
		/// Hides or shows every visible and colliding part of the player during the dash. The
		/// airborne mod is applied exactly when they are hidden, and the sprite trail comes back
		/// only if overdrive is ready.
		/// </summary>
		public virtual void ToggleObjects(bool status) {
			parent.spriteRenderer.gameObject.SetActive(status);
			parent.shadowSprite.gameObject.SetActive(status);
			parent.spriteTrail.Toggle(status && parent.overdriveReady);
			parent.hurtBoxObj.SetActive(status);
			parent.floorContact.SetActive(status);
			parent.TogglePreventFallCollider(status);
			parent.airborneStat.Modify(airborneStatMod, !status);
		}
	}

	/// <summary>
	/// Held projectile throw. An icicle effect forms on entry and is stopped once, either at 0.2 of
	/// the animation or at the throw. Empowerment adds a multiplicative damage mod of 0.2 and a
	/// 1.25× faster, bigger lance.
	/// </summary>
	public class ThrowIceLance : ProjectileHoldAttackState {
		public static new string staticID = "ThrowIceLance";
		NumVarStatMod damageMod;
		IcicleFormEffect formEffect;
		bool formEffectStopped;
		float spearScale = 1f, spearSpeed = 40.0f, damageIncrease = 0.2f;

		public ThrowIceLance(FSM fsm, Player ent) : base(staticID, fsm, ent) {
			SetAnimTimes(0, 0.2f, 0.25f, 0.6f, 0.8f, 1);
			fireAudioID = "IceSwordSwing";
			projectilePrefab = IceLance.Prefab;
			holdRange = odPauseValue;
			updateRotation = true;
			recenterOnRelease = false;
			damageMod = new NumVarStatMod("empower", damageIncrease, 10, VarStatModType.Multiplicative, false, false);
			hasEmpowered = true;
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			base.SetEmpowered(givenStatus, givenMod);

			if(IsEmpowered) {
				skillData.AddMod("damage", damageMod);
				spearScale = 1.25f;
				spearSpeed = 55;
			}
			else {
				// The mod is removed by the ID it was added with, so switching empowerment off
				// undoes the AddMod above.
				skillData.RemoveMod("damage", damageMod.ID);
				spearScale = 1.0f;
				spearSpeed = 40; //100%
			}
		}

		public override void Update() {
			base.Update();
			// formEffectStopped keeps Stop from being called more than once per entry.
			if(!SkillExecuted && !formEffectStopped && parent.anim.AnimPlayed(0.2f)) {
				formEffectStopped = true;
				if (formEffect != null) {
					formEffect.Stop();
				}
			}
		}

		public override void OnEnter() {
			base.OnEnter();
			formEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
			formEffect.Play(80, -20, -1, 3f, 0.2f, parent.attackOriginTrans.position);
			formEffectStopped = false;
		}

		public override void ExecuteSkill() {
			if(!formEffectStopped && formEffect != null) {
				formEffect.Stop();
			}

			// Enemy floor collisions stay off from the throw until OnExit turns them back on.
			parent.ToggleEnemyFloorCollisions(false);
			currentProjectile.moveSpeed = spearSpeed;
			currentProjectile.flyTime = 0.4f;
			base.ExecuteSkill();
			currentProjectile.anim.Play("Idle");
			((IceLance)currentProjectile).thrown = true;
			SoundManager.PlayAudioWithDistance(IsEmpowered ? "StandardHeavySwing" : "StandardThrow", currentProjectile.transform.position);
			CameraController.ShakeCamera(0.3f);
		}

		public override void OnExit() {
			base.OnExit();
			formEffect.Stop();
			parent.ToggleEnemyFloorCollisions(true);
		}

		public override Projectile CreateHoldProjectile() {
			currentProjectile = base.CreateHoldProjectile();

			// Only when empowered: 1.25 times the prefab's scale.
			if(IsEmpowered) {
				currentProjectile.transform.localScale *= spearScale;
			}

			return currentProjectile;
		}
	}

	/// <summary>
	/// Dash-based skill that spawns an AirTrail at the player, stretched and turned along the dash
	/// vector, with a hit cap of 8 and a duration taken from skill data.
	/// </summary>
	public class UseAirTrailState : BaseDashState {
		public static new string staticID = "UseAirTrail";
		private static GameObject _airTrailPrefab;
		int maxHitCount = 8;

		public static GameObject AirTrailPrefab {
			get {
				if(_airTrailPrefab == null) {
					_airTrailPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/AirTrail.prefab");
				}
				return _airTrailPrefab;
			}
		}

		public UseAirTrailState(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
			// The charge count comes from the skill data value "spawnCount".
			InitChargeSkillSettings(skillData.GetValue<int>("spawnCount"), 0, skillData, this);
			isDash = false;
			isMovementSkill = false;
			dashDuration = 0.075f;
		}

		public override bool IsReady() {
			// The MovementEnabled check only matters for movement skills, which this state is not.
			// Ultimates need overdrive, and others need their cooldown ready.
			if((isMovementSkill && !parent.MovementEnabled) || (isUltimate && !IsOverdriveReady()) ||
				(!isUltimate && !cooldownRef.Ready)) {
				return false;
			}

			// Self-transition without repeating is blocked while repeatLock is set.
			if(allowSelfTransition && !allowRepeating && repeatLock) {
				return false;
			}

			return true;
		}

		public override void OnEnter() {
			base.OnEnter();
			GameObject obj = Globals.ChaosInst<Transform>(AirTrailPrefab, null, parent.transform.position).gameObject;
			obj.transform.localScale = new Vector3(1, 5.5f, 0);
			obj.transform.localEulerAngles = Globals.GetRotationVector(parent.movement.dashVector);
			Attack atk = obj.GetComponentInChildren<Attack>();
			atk.SetAttackInfo(parent.skillCategory, skillID);
			obj.GetComponent<AirTrail>().maxHitCount = maxHitCount;
			obj.GetComponent<AirTrail>().duration = skillData.GetValue<float>("duration");
			// Knockback pushes along the dash direction rather than away from the hit.
			atk.knockbackOverwriteVector = parent.movement.dashVector;
		}

		public override void ExitTransition() {
			ExitToSkillOrRunOrIdle();
		}
	}

	/// <summary>
	/// On execute, creates an AirWave moving along the input and sets its spawn rate, wave count
	/// and pool size from the empowered state.
	/// </summary>
	public class UseAirWave : SkillState {
		public static new string staticID = "UseAirWave";
		private AirWave currentAW;
		private float calcDuration;
		float normalSpawnRate = 0.03f, empoweredSpawnRate = 0.02f;
		int normalWaveCount = 10, empoweredWaveCount = 15;

		//Durationvars
		private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(2.0f);

		public UseAirWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			isWaveSkill = true;
			hasEmpowered = true;
			SetAnimTimes(0.1f, 0.2f, 0.35f, 0.6f, 0.8f, 1);
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			CreateWave();
			CameraController.ShakeCamera(0.4f);
			PoolManager.GetPoolItem<DustEmitter>()
				.EmitDirBurst(18, Globals.GetRotationVector(-inputVector).z, 16, -1, 0.4f, parent.transform.position + (Vector3)inputVector * 0.5f);
		}

		public void CreateWave() {
			currentAW = this.ChaosInst<AirWave>(AirWave.Prefab);
			currentAW.SetSkillData(parent.skillCategory, skillID);
			currentAW.moveVector = inputVector;

			// Duration is 2 s, or 3 s when empowered, times 0.65 in PvP. For example, empowered in
			// PvP gives 3 × 0.65 = 1.95 s.
			calcDuration = (IsEmpowered ? 3f : 2f) * (GameController.pvpOn ? 0.65f : 1f);
			durationStopwatch.SetDelay(calcDuration);
			// The wave receives this state's stopwatch ID, so it reads the timing set just above.
			currentAW.durationStopwatchID = durationStopwatch.ID;
			if (IsEmpowered) {
				currentAW.spawnRate = empoweredSpawnRate;
				currentAW.maxWaveCount = empoweredWaveCount;
				currentAW.wavePoolSize = empoweredWaveCount;
			}
			else {
				currentAW.spawnRate = normalSpawnRate;
				currentAW.maxWaveCount = normalWaveCount;
				currentAW.wavePoolSize = normalWaveCount;
			}
		}
	}
	#endregion States
	#region 3rd
	/// <summary>
	/// Channelled beam that needs at least 5 charges. The beam deals one hit per charge held when
	/// it was created, and the player can steer it while holding.
	/// </summary>
	public class UseAquaBeam : ProjectileChainAttackState {
		public static new string staticID = "UseAquaBeam";
		AquaBeam currentAB;
		Vector2 targetVector;
		float beamThickness = 1.0f, targettingSpeed = 1.75f;


		public UseAquaBeam(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			hasEmpowered = true;
			SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
			shotDelay = 0.125f;
			updateInput = false;
		}

		public override string OnEnterAnimStr {
			get {
				return parent.PBAoEAnimStr;
			}
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			base.SetEmpowered(givenStatus, givenMod);
			beamThickness = IsEmpowered ? 1.5f : 1.0f;
		}

		public override bool IsReady() {
			return base.IsReady() && cooldownRef.chargeCount >= 5;
		}

		/// <summary>
		/// The beam is created only on the frame the attack first starts. Afterwards the early
		/// return skips both the base call and creation.
		/// </summary>
		public override bool AttackStarted() {
			if(attackStarted) {
				return true;
			}

			base.AttackStarted();

			if(attackStarted) {
				CreateAquaBeam();
				CameraController.ShakeCamera(0.4f);
			}

			return attackStarted;
		}

		public override void HandleHoldButton() {
			//constantly replay casting animation
			if(parent.anim.AnimPlayed(cancelThreshold)) {
				// Replays the cast animation from cancelThreshold whenever it gets there, so it
				// loops while held.
				parent.anim.PlayDirectional(OnEnterAnimStr, -1, cancelThreshold);
			}

			if(currentAB != null) {
				UpdateTargetVector();
				currentAB.transform.position = (Vector2)parent.attackOriginTrans.position + targetVector;
				currentAB.transform.localEulerAngles = Globals.GetRotationVector(targetVector);
			}

			base.HandleHoldButton();
		}

		public override void OnExit() {
			base.OnExit();
			if(currentAB != null) {
				currentAB.StopBeam();
			}
		}

		void CreateAquaBeam() {
			targetVector = inputVector;
			currentAB = this.ChaosInst<AquaBeam>(AquaBeam.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector, Globals.GetRotationQuaternion(targetVector));
			currentAB.attack.SetAttackInfo(parent.skillCategory, skillID);
			currentAB.hitCount = cooldownRef.chargeCount;
			currentAB.hitInterval = shotDelay;
			currentAB.beamThickness = beamThickness;
			currentAB.maxRange = 24;
		}

		void UpdateTargetVector() {
			inputVector = GetInputVector(false);
            // With no input the beam keeps its current aim.
            if (inputVector == Vector2.zero)
            {
                return;
            }

            // Aim turns gradually. From (1,0) with input (0,1) and a 0.02 s frame, it adds
            // (0,0.035), which normalizes to about (0.9994,0.035).
            targetVector = (targetVector + inputVector * targettingSpeed * Time.deltaTime).normalized;
			parent.FaceTarget((Vector2)parent.transform.position + targetVector);
		}
	}

	/// <summary>
	/// Hold skill whose AquaFrost sits at the attack origin plus the input. Release is ignored
	/// until the frost has landed 3 hits, and an explosion forces the release.
	/// </summary>
	public class UseAquaFrost : SkillState {
		public static new string staticID = "UseAquaFrost";
		AquaFrost currentAF;
		int minHitCount = 3;

		public UseAquaFrost(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt) {
			animStartTime = 0.2f;
			animHoldTime = 0.2f;
			animExecTime = 0.3f;
			cancelThreshold = 0.8f;
			startCooldownOnEnter = false;
			isHoldSkill = true;
		}

		//Derived Class Properties
		Vector2 HoldPosition { get { return (Vector2)parent.attackOriginTrans.position + inputVector; } }

		//Overriden Class Properties
		public override bool SkillExecuted {
			get {
				// A destroyed or missing AquaFrost (Unity null) counts as executed.
				return base.SkillExecuted || currentAF == null;
			}

			set {
				base.SkillExecuted = value;
			}
		}

		public override string OnEnterAnimStr {
			get {
				return parent.ForehandAnimStr;
			}
		}

		//Overriden Class Methods
		public override void OnEnter() {
			base.OnEnter();
			inputVector = GetInputVector(true);
			parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
			currentAF = Instantiate(AquaFrost.Prefab, HoldPosition, Quaternion.identity, parent.transform.parent).GetComponent<AquaFrost>();
			currentAF.attack.SetAttackInfo(parent.skillCategory, skillID);
			parent.movement.moveVector = inputVector;
			parent.movement.MoveToMoveVector(0);
		}

		public override void HandleHoldButton() {
			base.HandleHoldButton();
			currentAF.transform.position = HoldPosition;
			// A release only holds once hitCounter reaches minHitCount. Releasing at 2 hits is
			// undone here.
			holdReleased = holdReleased && currentAF.hitCounter < minHitCount;

			if (currentAF.isSwirling) {
				parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
			}
			else if (currentAF.exploded) {
				parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
				holdReleased = true;
			}
		}

		public override void OnExit() {
			base.OnExit();
			if(currentAF != null && currentAF.gameObject != null) {
				Destroy(currentAF.gameObject);
			}
		}
	}

	/// <summary>
	/// Charge projectile with 2 base charges. Empowerment adds 1 to the max-charge stat and makes
	/// the projectile 1.25× faster.
	/// </summary>
	public class UseAquaPrison : ProjectileAttackState {
		public static new string staticID = "UseAquaPrison";
		Projectile currentProjectile;
		NumVarStatMod empoweredMod;
		float empSpeedMulti = 1.25f;

		public UseAquaPrison(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			allowSelfTransition = allowRepeating = hasEmpowered = true;
			SetAnimTimes(0, 0.2f, 0.25f, 0.55f, 0.8f, 1);
			InitChargeSkillSettings(2, 0.125f, skillData, this);
			empoweredMod = new NumVarStatMod("empower", 1, 10);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			base.SetEmpowered (givenStatus, givenMod);
			cooldownRef.maxChargeStat.Modify(empoweredMod, IsEmpowered);
			// Any change of empowerment empties the charges and restarts the cooldown.
			cooldownRef.chargeCount = 0;
			StartCooldownTimer();
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			currentProjectile = CreateProjectile(AquaPrisonProjectile.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));
			if (IsEmpowered) {
				currentProjectile.moveSpeed *= empSpeedMulti;
			}

			FireProjectile(currentProjectile, inputVector);
			CameraController.ShakeCamera(0.3f);
		}
	}

	public partial class UseBabylonScales : SkillState {
		float cdrValue = 3f;
		float buffSpeed = 0.75f;
		BabylonScales currentBS;


		/// <summary>
		/// Buff skill. OnEnter creates the scales and then plays the slam and tornado sounds at the
		/// player.
		/// </summary>
		public UseBabylonScales(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			isBuffSkill = true;
			hasEmpowered = true;
			SetAnimTimes(0.2f, 0.2f, 0.3f, odPauseValue, odPauseValue, 1);
		}

		public override string OnEnterAnimStr {
			get {
				return parent.GSlamAnimStr; //no other anims
			}
		}

		public override void OnEnter() {
			base.OnEnter();
			CreateBabylonScales();
			SoundManager.PlayAudioWithDistance("StandardSlam", parent.transform.position);
			SoundManager.PlayAudioWithDistance("TornadoStart", parent.transform.position);
		}
	}
	#endregion 3rd
}
