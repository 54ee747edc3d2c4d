/*
 * A lightning burst projectile that, on its first attack contact or wall hit, recoils backwards at
 * an eighth of its speed and refreshes its flight time. It also turns off its attack box, while
 * its aura emission ramps from 1 to 24 over the remaining flight. When it resets it fires a
 * follow-up. That follow-up is a LightningStream aimed at the struck collider, or an area
 * lightning burst at a higher attack level when no usable collider remains.
 */
using UnityEngine;


public class CurrentBurst : Projectile
{
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/CurrentBurst.prefab")); }
	}

	ParticleEffect lightningEmitter;
	float followupAtkDist = 10f;
	int followupHitCount = 10;
	public int followupAtkLevel = 2;
	int noTargetAtkLevel = 4;

	bool targetHit;
	Collider2D targetCol;
	Vector2 spawnLocation;
	LightningStream currentLS;

	public override void Awake()
	{
		base.Awake();
		attackBox.attackCollisionEventHandlers -= OnTargetHit;
		attackBox.attackCollisionEventHandlers += OnTargetHit;
	}

	public override void Start()
	{
		base.Start();
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, transform.position);
		lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningEmitter.reqFollowTrans = true;
		lightningEmitter.Play(5f, transform.position, null, null, transform);
		SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, maxDistFromListener: 24f, overridePitch: 0.85f);
	}

	public override void Update()
	{
		base.Update();
		if(targetHit)
		{
			lightningEmitter.effectEmitter.emissionRate = Mathf.Lerp(1f, 24f, ChaosStopwatch.GetTimePercentage(flyStopwatchID));
		}
	}

	public override void ResetProjectile()
	{
		// The follow-up fires before the base reset runs.
		FireLightningStream();
		SoundManager.PlayAudioWithDistance("LightningBurst", transform.position, maxDistFromListener: 24f, overridePitch: 0.9f);
		base.ResetProjectile();
	}

	public override void HandleWallCollision(Collider2D other)
	{
		(PoolManager.GetPoolItem<HitSparkEmitter>() as HitSparkEmitter).EmitSingle(HitSparkType.Small, transform.position, transform.position);
		SoundManager.PlayAudioWithDistance("ImpactLightning", transform.position, maxDistFromListener: 24f, overridePitch: 1f);
		// A wall hit passes null, so the follow-up in FireLightningStream takes the no-target
		// branch.
		OnTargetHit(null);
	}

	private void OnTargetHit(Collider2D col)
	{
		if(targetHit) return;
		targetHit = true;
		targetCol = col;
		updateVelocity = false;
		rigidbody2D.velocity = -moveVector * moveSpeed * 0.125f;
		RefreshFlightTime();
		attackBox.gameObject.SetActive(false);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, transform.position);
	}

	private void FireLightningStream()
	{
		spawnLocation = transform.position;
		LightningBurst.CreateBurst(spawnLocation, string.Empty, string.Empty, 1, 1f);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, spawnLocation);
		CameraController.ShakeCamera(0.4f);
		// A collider that was hit but has since been disabled is treated the same as no target.
		if(targetCol == null || !targetCol.enabled)
		{
			attackBox.ChangeAttackInfoLevel(noTargetAtkLevel);
			LightningBurst.CreateBurst(transform.position, attackBox.atkInfo, 2f);
		}
		else
		{
			currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, transform.parent, (Vector3)spawnLocation);
			attackBox.ChangeAttackInfoLevel(followupAtkLevel);
			currentLS.attack.SetAttackInfo(attackBox.atkInfo);
			// The stream uses the follow-up level and hits 10 times on the collider's transform.
			currentLS.hitCount = followupHitCount;
			currentLS.targetTrans = targetCol.transform;
		}
	}
}
