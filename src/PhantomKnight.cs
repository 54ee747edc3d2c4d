/*
 * A summoned knight entity that charges, locks onto the nearest enemy around its parent, dashes to
 * it and attacks. It repeats this until its hit count runs out or it loses its target or parent.
 * Update steps a state machine through the flags dashStarted, frameSkipped and moveDone, while
 * FixedUpdate moves the knight during a dash and sets moveDone on arrival. skillLevel must be set
 * before Start runs, because Start picks colour, hit count and dash threshold from it. Every exit
 * goes through DestroyKnight, which queues a Destroy that Update carries out once destroyStopwatch
 * stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public class PhantomKnight : Entity {
	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ??= ChaosBundle.Get("Assets/Prefabs/Effects/PhantomKnight.prefab");
		}
	}

	public Entity targetEntity;
	public float targetRange = 12f;
	/// <summary>
	/// Always overwritten in Start by SetElementParams; it counts down once per finished dash.
	/// </summary>
	private int hitCount = 3;

	private bool moveDone;
	private bool frameSkipped;
	private bool dashStarted;
	private float failSafeTime = 2f;

	public string skillID = string.Empty;
	public int skillLevel;

	[HideInInspector]
	public List<GameObject> playerSummonsList;
	[HideInInspector]
	public GameObject parentObj;

	public float chargeAnimThreshold = 1f;
	public float chargeAnimStartTime = 0.25f;
	private float dashAnimThreshold = 0.75f;

	private NumVarStatMod finalAtkMoveSpeedMod;
	private NumVarStatMod firstAtkMoveSpeedMod;

	/// <summary>
	/// Started when a dash begins; if it stops running before the knight arrives, FixedUpdate ends
	/// the knight.
	/// </summary>
	private ChaosQuickStopwatch failSafeTimer;
	private ChaosQuickStopwatch destroyStopwatch = new ChaosQuickStopwatch(0.35f);
	private bool destroyQueued;

	/// <summary>
	/// Effects and sounds are placed one unit above the transform position.
	/// </summary>
	private Vector3 BodyPos => transform.position + Vector3.up;

	public override void Awake() {
		disablePreventFallCollider = true;

		// These mods are created once and reused across dashes, so each AddMod and RemoveMod works
		// on the same instances.
		finalAtkMoveSpeedMod = new NumVarStatMod("PhantomKnightFinalAtkMoveSpeedMod", 50f, 10, VarStatModType.Override, false);
		firstAtkMoveSpeedMod = new NumVarStatMod("PhantomKnightFirstAtkMoveSpeedMod", 5f, 10, VarStatModType.Override, false);

		failSafeTimer = new ChaosQuickStopwatch(failSafeTime);

		base.Awake();
	}

	public override void Start() {
		base.Start();
		// skillLevel is treated as 1-based, so level 1 maps to case 0. Any level outside 1 to 5
		// falls to the default case, which gives 4 hits and a 0.625 threshold.
		SetElementParams(skillLevel - 1);
		spriteRenderer.material.SetColor("_OutlineColor", new Color(1f, 1f, 1f, 0.2f));
		movement.moveSpeedStat.SetInitialBaseValue(18f);
		// Plays ChargeAlt from normalized time 0.25; passing -1 as the layer lets Unity choose the
		// layer.
		anim.Play("ChargeAlt", -1, chargeAnimStartTime);

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, BodyPos);
	}

	private void SetElementParams(int givenIndex) {
		switch (givenIndex) {
			case 0:
				spriteRenderer.color = new Color(1f, 0.4f, 0f, 0.4f);
				hitCount = 3;
				dashAnimThreshold = 1.25f;
				break;
			case 1:
				spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
				hitCount = 6;
				dashAnimThreshold = 0.5f;
				break;
			case 2:
				spriteRenderer.color = new Color(0.4f, 0.4f, 0.2f, 0.4f);
				hitCount = 3;
				dashAnimThreshold = 1.375f;
				break;
			case 3:
				spriteRenderer.color = new Color(1f, 1f, 0f, 0.4f);
				hitCount = 4;
				dashAnimThreshold = 0.625f;
				break;
			case 4:
				spriteRenderer.color = new Color(0f, 1f, 1f, 0.4f);
				hitCount = 5;
				dashAnimThreshold = 0.7f;
				break;
			default:
				hitCount = 4;
				dashAnimThreshold = 0.625f;
				break;
		}
	}

	public override void Update() {
		// DESTROYING
		if (destroyQueued) {
			if (!destroyStopwatch.IsRunning && gameObject != null) {
				Destroy(gameObject);
				PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect").Emit(3, BodyPos, ParticleEffectOverrides.StartLifeTime0p25);
				PoolManager.GetPoolItem<AnimEffect>().Play(BodyPos, "Depart", 0f, default, rotation: new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
				SoundManager.PlayAudioWithDistance("EnemyDead", BodyPos, null, 24f, -1f, UnityEngine.Random.Range(1.1f, 1.2f));
			}
			return;
		}

		base.Update();

		// Safety
		if (parentObj == null) {
			DestroyKnight();
			return;
		}

		// STARTING to DASH
		if (!dashStarted) {
			if (anim.AnimPlayed(chargeAnimThreshold)) {
				// Skips a frame
				if (!frameSkipped) {
					frameSkipped = true;
					return;
				}

				// Waits for target confirmation
				dashStarted = true;
				failSafeTimer.IsRunning = true;
				AquireTarget();
				if (targetEntity == null) {
					DestroyKnight();
					return;
				}

				// Initial dash effect
				anim.Play("Dash", -1, 0f);
				frameSkipped = false;
				// The air burst points from the knight toward the target, with the direction
				// normalized.
				DashAirBurstPool.Burst(BodyPos, (targetEntity.transform.position - transform.position).normalized);
				SoundManager.PlayAudioWithDistance("StandardDash", transform.position);
			}
			else {
				return;
			}
		}

		// Re-aquire target?
		if (targetEntity == null) {
			AquireTarget();
			if (targetEntity == null) {
				DestroyKnight();
				return;
			}
		}

		// ENDING DASH
		if (moveDone) {
			// Skips a frame
			if (!frameSkipped) {
				frameSkipped = true;
				return;
			}
			// Waits for dash to end
			if (anim.AnimPlayed(dashAnimThreshold)) {
				movement.moveSpeedStat.RemoveMod(firstAtkMoveSpeedMod);
				movement.moveSpeedStat.RemoveMod(finalAtkMoveSpeedMod);

				hitCount--;
				if (hitCount <= 0) {
					DestroyKnight();
				}
				else {
					Reset();
				}
				return;
			}
			else {
				return;
			}
		}
	}

	private void Reset() {
		dashStarted = false;
		frameSkipped = false;
		moveDone = false;
	}
	private void DestroyKnight() {
		// This guard stops repeated calls from replaying effects and restarting the stopwatch.
		if (destroyQueued) {
			return;
		}
		destroyQueued = true;
		destroyStopwatch.IsRunning = true;
		anim.Play("Charge", -1, 0.4f);
		movement.EndMovement();

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(5, BodyPos);
		SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position);
	}

	public void AquireTarget() {
		// An existing target is kept, and a search runs only when none is held.
		if (targetEntity != null) {
			return;
		}

		// The search is centred on the parent if it exists, or otherwise on the knight itself,
		// within targetRange (12 by default).
		TargetInfo targetInfo = GetClosestTarget(GameController.enemies, (parentObj == null ? transform.position : parentObj.transform.position), targetRange, false, playerSummonsList, parentObj, true, ChaosCollisions.layerAllWallAndObst);
		if (targetInfo != null) {
			targetEntity = targetInfo.entity;
		}
	}

	public override void FixedUpdate() {
		// Safety
		if (targetEntity == null || !dashStarted || moveDone) {
			return;
		}

		// Tracking
		FaceTarget(targetEntity.transform.position, 2);
		if (movement.MoveToTarget(targetEntity.transform, 2.5f)) {
			// On reached
			FaceTarget(targetEntity.transform.position, 4);
			moveDone = true;
			movement.EndMovement();
			anim.PlayDirectional("Attack" + facingDirection, -1, 0.45f);
			attack.SetAttackInfo(skillCategory, skillID, skillLevel);
		
			// Give dash a speed boost for the attack
			movement.moveSpeedStat.AddMod(finalAtkMoveSpeedMod);

			// Start moving
			movement.MoveToMoveVector(0f);
		}
		else if (!failSafeTimer.IsRunning) {
			DestroyKnight();
		}
	}
}
