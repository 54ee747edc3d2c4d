/*
 * A chaos bolt that brakes from its spawn speed to rest over 0.1 seconds, then spends 0.33 seconds
 * shrinking. During the shrink its main attack collider is off, its attack radius is set to 0.4
 * and its light dims from 5 to 1. When the shrink ends it raises its attack level, re-enables the
 * collider and stops passing through walls. It then either launches at speed 40 for 0.35 seconds
 * or resets on the spot.
 */
using UnityEngine;
using Chaos.VectorExtensions;

public class ChaosBasic : Projectile
{
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosBasic.prefab")); }
	}

	ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.1f);
	ChaosQuickStopwatch shrinkStopwatch = new ChaosQuickStopwatch(0.33f);

	float shootSpeed = 40f;
	float shootTime = 0.35f;
	float shrinkAttackRadius = 0.4f;
	public Light chaosLight;
	public CircleCollider2D attackCollider;

	bool moveStopped;
	float moveLerpValue;
	float baseMoveSpeed;

	bool shrinkCompleted;
	float shrinkLerpValue;
	const float shrinkTime = 0.33f;

	public override void Start()
	{
		base.Start();
		baseMoveSpeed = moveSpeed;
		moveStopwatch.IsRunning = true;
		SoundManager.PlayAudioWithDistance("ChaosBeamStart", transform.position, maxDistFromListener: 24f, overrideVol: 0.2f, overridePitch: Random.Range(1.1f, 1.2f));
		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(1, transform.position + (Vector3)moveVector, darkChaosOverride);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if(!moveStopped)
		{
			moveLerpValue = moveStopwatch.TimePercentage;
			// Linear brake: halfway through the 0.1 second timer, a base speed of 20 becomes 10.
			moveSpeed = Mathf.Lerp(baseMoveSpeed, 0f, moveLerpValue);
			// The move branch runs until this turns true, so Shrink is called once, at that
			// moment.
			moveStopped = moveLerpValue >= 1f;
			if(moveStopped)
			{
				Shrink();
			}
		}
		else if(!shrinkCompleted)
		{
			shrinkLerpValue = shrinkStopwatch.TimePercentage;
			(attackBox.collider as CircleCollider2D).radius = shrinkAttackRadius;
			chaosLight.intensity = Mathf.Lerp(5f, 1f, shrinkLerpValue);
			shrinkCompleted = shrinkLerpValue >= 1f;
			if(shrinkCompleted)
			{
				attackBox.ChangeAttackInfoLevel(2);
				attackCollider.enabled = true;
				goThroughWalls = false;
				// The bolt fires only when it is clear of the upper-wall layer. Inside a wall it
				// bursts and resets at once.
				if(Globals.CheckCircle(transform.position, shrinkAttackRadius, ChaosCollisions.layerUpperWall))
				{
					moveSpeed = shootSpeed;
					flyTime = shootTime;
					RefreshFlightTime();
					ChaosBurst.Spawn(transform.position, 1);
					DashAirBurstPool.Burst(transform.position + (Vector3)moveVector * 0.25f, moveVector, true);
					SoundManager.PlayAudioWithDistance("ChaosBall", transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
				}
				else{
					ResetProjectile();
				}
			}
		}
	}

	/// <summary>
	/// Adds a two-count burst and a death sound on top of the base reset, so every reset of the
	/// bolt plays them.
	/// </summary>
	public override void ResetProjectile()
	{
		base.ResetProjectile();
		ChaosBurst.Spawn(transform.position, 2);
		SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, maxDistFromListener: 24f, overridePitch: Random.Range(1.1f, 1.2f));
	}

	void Shrink()
	{
		shrinkStopwatch.IsRunning = true;
		attackCollider.enabled = false;
		ChaosBurst.Spawn(transform.position, 1);
	}

	/// <summary>
	/// Purple colour, small radius and slow start speed for the lightning burst emitted one
	/// move-vector ahead at spawn.
	/// </summary>
	public static ParticleSystemOverride darkChaosOverride = new ParticleSystemOverride
	{
		startColor = new Color32(85, 40, 180, 255),
		radius = 0.25f,
		startSpeed = 0.1f
	};

}
