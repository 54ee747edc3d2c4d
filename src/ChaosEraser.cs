/*
 * A chaos projectile that starts at rest, ramps up to its spawn speed over 0.5 seconds and latches
 * onto the first non-Destructible entity it touches. While latched it deals repeated damage on a
 * ChaosStopwatch interval. Ordinary enemies (not mini-bosses, bosses, training dummies or pinatas)
 * are erased: their AI ranges are zeroed and they are pulled into the eraser and shrunk. For other
 * targets the eraser is pinned to their hurt box instead. ResetProjectile sets resetQueued, which
 * halts every update loop while the close animation plays before the object is destroyed.
 */
using System;
using UnityEngine;


public class ChaosEraser : Projectile
{
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosEraser.prefab")); }
	}

	private float EffectDelay => UnityEngine.Random.Range(0.1f, 0.15f);
	float hitInterval = 0.08f;
	/// <summary>
	/// Default number of damage intervals. Erase mode raises it to 99 before the interval stopwatch
	/// starts.
	/// </summary>
	int hitCount = 12;

	bool targetHit;
	bool eraseMode;
	bool resetQueued;

	ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.5f);
	ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(0.5f);

	int hitStopwatchID;
	int effectStopwatchID;
	Entity hitEntity;
	AttackInfo hitAtkInfo;
	Vector2 hitPosition;
	float originalMoveSpeed;
	float moveLerpValue;
	bool moveSpeedReset;
	float lerpValue;
	Transform followTrans;
	Vector3 followOffset;
	Transform hitTrans;


	public ParticleSystem chaosEffect;
	public ParticleEffect chargeEffect;
	bool chargeEffectStarted;

	public override void Start()
	{
		base.Start();

		attackBox.entityCollisionEventHandlers -= OnTargetHit;
		attackBox.entityCollisionEventHandlers += OnTargetHit;

		originalMoveSpeed = moveSpeed;
		moveSpeed = 0f;
		moveStopwatch.IsRunning = true;
		SoundManager.PlayAudioWithDistance("ChaosBeamStart", transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
	}

	public override void Update()
	{
		// Once latched on, base movement is skipped and LateUpdate positions the eraser instead.
		if(resetQueued) return;
		if(!targetHit)
		{
			base.Update();
		}
	}

	public override void FixedUpdate()
	{
		if(resetQueued) return;

		if(ChaosStopwatch.Check(effectStopwatchID))
		{
			PlayEffects();
		}

		if(targetHit)
		{
			chaosEffect.Stop();

			// stop charge effect
			if(chargeEffect != null)
			{
				chargeEffect.Stop();
				chargeEffect.effectEmitter.Clear();	
			}

			// stop early if target status is dead or invalid
			if(hitEntity == null || hitEntity.currentStateName.Contains("Dead")){
				ChaosStopwatch.Stop(hitStopwatchID);
			}

			switch(ChaosStopwatch.CheckInterval(hitStopwatchID))
			{
				case StopwatchState.Running: break;
				case StopwatchState.Ready: hitEntity.health.TakeDamage(hitAtkInfo); break; // deal damage
				case StopwatchState.Done: ResetProjectile(); break;
			}
		}
		else
		{
			base.FixedUpdate();
			if(!moveSpeedReset)
			{
				moveLerpValue = moveStopwatch.TimePercentage;
				moveSpeedReset = moveLerpValue >= 1f;
				// The 0 to 1 progress is passed through GetSmoothLerpValue before it scales the
				// speed from 0 to originalMoveSpeed.
				moveSpeed = Mathf.Lerp(0f, originalMoveSpeed, Globals.GetSmoothLerpValue(moveLerpValue));

				// The charge effect starts once, three quarters of the way through the 0.5 second
				// ramp, and follows the eraser.
				if(moveLerpValue >= 0.75f && !chargeEffectStarted)
				{
					chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
					chargeEffect.followTransform = transform;
					chargeEffect.reqFollowTrans = true;
					chargeEffect.Play(4f, transform.position);
					chargeEffectStarted = true;
				}
			}
		}
	}

	void LateUpdate()
	{
		if(resetQueued) return;
		if(targetHit){
			if(eraseMode){
				lerpValue = lerpStopwatch.TimePercentage;
				if(hitEntity != null){
					hitEntity.transform.position = Vector3.Lerp(hitPosition, transform.position, lerpValue);
					// Lerping from the current scale each frame, rather than a fixed start,
					// front-loads the shrink. At lerpValue 1 the scale is exactly 0.01.
					hitEntity.transform.localScale = Vector3.Lerp(hitEntity.transform.localScale, Vector3.one * .01f, lerpValue);
				}
			}else if(followTrans != null){
				lerpValue = lerpStopwatch.TimePercentage;
				// The offset from the hurt box uses the same pattern, so the eraser slides onto
				// the target's centre and stays there.
				followOffset = Vector3.Lerp(followOffset, Vector3.zero, lerpValue);
				transform.position = followTrans.position + followOffset;
			}
		}
	}

	public override void ResetProjectile()
	{
		resetQueued = true;
		moveVector = Vector2.zero;
		rigidbody2D.velocity = Vector2.zero;
		anim.Play("Close");

		if(chargeEffect != null) chargeEffect.effectEmitter.Stop();
		chaosEffect.Stop();

		// Replaces the base reset. The object stays one second for the Close animation, with
		// movement already zeroed.
		Destroy(gameObject, 1f);
	}

	void OnTargetHit(Entity givenEntity)
	{
		if(targetHit || givenEntity == null || givenEntity is Destructible) return;
		targetHit = true;
		hitEntity = givenEntity;
		hitPosition = hitEntity.transform.position;
		eraseMode = hitEntity is Enemy && !((hitEntity is MiniBoss)||(hitEntity is Boss)||(hitEntity is TrainingDummy)||(hitEntity is Pinata));
		if(eraseMode){
			hitCount = 99;
			NullifyEnemy(hitEntity as Enemy);
		}
		hitAtkInfo = attackBox.atkInfo;
		// The attack box and wall collider are disabled so no second hit or wall contact occurs
		// while damage comes through the stopwatch.
		attackBox.gameObject.SetActive(false);
		wallCollider.enabled = false;
		
		// With the default values this gives an interval of 0.08 seconds and a count argument of
		// 11. In erase mode the count argument is 98.
		hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount - 1);

		moveVector = Vector2.zero;
		rigidbody2D.velocity = Vector2.zero;
		anim.Play("Open");

		followTrans = hitEntity.hurtBoxTransform;
		followOffset = transform.position - followTrans.position;
		hitTrans = followTrans;
		lerpStopwatch.IsRunning = true;
	}

	void NullifyEnemy(Enemy givenEnemy)
	{
		if(givenEnemy == null) return;
		givenEnemy.myOrigin = transform.position;
		if(!givenEnemy.fsm.currentStateName.Contains("Dead"))
		{
			givenEnemy.fsm.ChangeState(givenEnemy.fsm.defaultStateName);
		}
		// Zeroing every detection and attack range keeps the enemy from alerting, chasing or
		// attacking while it is being erased.
		givenEnemy.alertRadius = 0f;
		givenEnemy.alertNearbyEnemiesRadius = 0f;
		givenEnemy.maxAlertDistance = 0f;
		givenEnemy.escapeRadius = 0f;
		givenEnemy.attackRadius = 0f;
		givenEnemy.surroundRadius = 0f;
		
		HandleEdgeCases(givenEnemy);
	}

	void HandleEdgeCases(Enemy givenEnemy)
	{
		if(givenEnemy is Blob)
		{
			(givenEnemy as Blob).divide = false;
		}
	}

	public void PlayEffects(int givenValue = 0)
	{
		// Each call rearms its own effect stopwatch with a fresh 0.1 to 0.15 second delay, so
		// FixedUpdate keeps calling it at irregular intervals until reset.
		effectStopwatchID = ChaosStopwatch.Begin(EffectDelay);
		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position);
		SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, maxDistFromListener: 24f, overridePitch: UnityEngine.Random.Range(0.8f, 1.2f));
		if(givenValue > 0)
		{
			SoundManager.PlayAudioWithDistance(eraseMode ? "ChaosBarrier" : "EnemyDead", transform.position, maxDistFromListener: 24f, overridePitch: UnityEngine.Random.Range(1.1f, 1.2f));
		}
	}

}
