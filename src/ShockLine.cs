/*
 * A lightning line that slows to a stop while widening from startWidth to endWidth over
 * expandTime. Each physics step it resizes the wall and attack colliders, the core sprites and the
 * particle emitter radius. The attack collider is pulsed off on an interval so that overlapping
 * targets are hit again. Hitting a wall halts the line but keeps it alive, and only the life
 * stopwatch ends it.
 */
using UnityEngine;

public class ShockLine : Projectile
{
	private static GameObject prefab;

	private Transform spriteTransLeft;
	private Transform spriteTransRight;
	private BoxCollider2D wallCol;
	private BoxCollider2D atkCol;
	private ParticleSystem partSys;
	private ParticleSystem.ShapeModule partSysShapeMod;
	private ParticleSystem.EmissionModule partSysEmitMod;

	private bool isMoving = true;
	/// <summary>
	/// Holds the inspector moveSpeed so the slowdown can lerp from it to 0.
	/// </summary>
	private float originalMoveSpeed = 10;

	public float expandTime = .5f;
	private int expandStopwatchID;
	private float currentWidth;
	private float expandPercentage = 1;
	private float lerpValue;
	private Vector2 calcVector;
	public float startWidth = 1;
	public float endWidth = 4;
	private float halfWidth = 1;

	private bool isExpanding = true;

	private int attackStopwatchID;
	private float attackInterval = .5f;

	protected ParticleEffect lightningAuraEffect0;
	protected ParticleEffect lightningAuraEffect1;

	private AudioSource lineAudio;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ShockLine.prefab"));
		}
	}

	// ==============================================
	public override void Awake()
	{
		base.Awake();

		spriteTransLeft = transform.Find("LightningCoreLeft");
		spriteTransRight = transform.Find("LightningCoreRight");
		wallCol = transform.Find("WallCollider").GetComponent<BoxCollider2D>();
		atkCol = transform.Find("AttackBox").GetComponent<BoxCollider2D>();
		partSys = transform.Find("Emitter").GetComponent<ParticleSystem>();
		partSysShapeMod = partSys.shape;
		partSysEmitMod = partSys.emission;
	}

	// ==============================================
	public override void Start()
	{
		base.Start();

		originalMoveSpeed = moveSpeed;
		expandStopwatchID = ChaosStopwatch.Begin(expandTime);
		// An interval stopwatch ticking every attackInterval, with a count of ceil(flyTime / 0.5);
		// for example, flyTime 3 gives 6.
		attackStopwatchID = ChaosStopwatch.Begin(0f, true, attackInterval, Mathf.CeilToInt(flyTime / attackInterval));

		lightningAuraEffect0 = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningAuraEffect0.reqFollowTrans = true;
		// Each aura follows one end of the line by following its core transform.
		lightningAuraEffect0.Play(8.0f, null, LightningAuraEffect.SmallAuraOverride, null, spriteTransLeft, null, 0, true);

		lightningAuraEffect1 = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningAuraEffect1.reqFollowTrans = true;
		lightningAuraEffect1.Play(8.0f, null, LightningAuraEffect.SmallAuraOverride, null, spriteTransRight, null, 0, true);

		// Emission grows with the square root of the final width: endWidth 4 gives 2 * 45 = 90.
		partSysEmitMod.rateOverTime = Mathf.Sqrt(endWidth) * 45;

		SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, null, 24f, -1, .85f);
	}

	public override void Update()
	{
		base.Update();

		lineAudio = SoundManager.PlayIfNotPlaying("BallLightningLoop", lineAudio, transform, true, .8f);
	}

	// ==============================================
	public override void FixedUpdate()
	{
		base.FixedUpdate();

		// Turning the collider off on the step the interval is ready, and back on in the next
		// step, lets targets still inside enter it again.
		if (ChaosStopwatch.CheckInterval(attackStopwatchID, true) == StopwatchState.Ready)
		{
			atkCol.enabled = false;
		}
		else
		{
			atkCol.enabled = true;
		}

		if (!isMoving && !isExpanding) { return; }

		expandPercentage = 1f - ChaosStopwatch.GetTimePercentage(expandStopwatchID);
		// With t as the value GetTimePercentage returns, lerpValue = (1 - (1 - t)²) * 2. At t 0 it
		// is 0; at about t 0.29 it reaches 1, and Mathf.Lerp clamps anything above that.
		lerpValue = (1f - (expandPercentage * expandPercentage)) * 2f;

		if (isMoving)
		{
			moveSpeed = Mathf.Lerp(originalMoveSpeed, 0, lerpValue);
			isMoving = lerpValue < 1f;
		}

		if (isExpanding)
		{
			currentWidth = Mathf.Lerp(startWidth, endWidth, lerpValue);
			halfWidth = currentWidth * 0.5f;
			calcVector = Vector2.zero;
			// The cores sit 0.125 beyond each edge: endWidth 4 puts them at ±2.125.
			calcVector.x = -(halfWidth + 0.125f);
			spriteTransLeft.localPosition = calcVector;
			calcVector.x = (halfWidth + 0.125f);
			spriteTransRight.localPosition = calcVector;
			// Both colliders become currentWidth wide and 0.5 tall.
			calcVector.x = currentWidth; calcVector.y = 0.5f;
			wallCol.size = calcVector; atkCol.size = calcVector;
			partSysShapeMod.radius = halfWidth;
			isExpanding = lerpValue < 1f;
		}

		// Runs on the step growth completes; later steps return early at the flag check, and
		// StopLerp ends growth without reaching this line.
		if (lerpValue >= 1f)
		{
			// set attack box level
			attackBox.ChangeAttackInfoLevel(2);
		}
	}
	// ==============================================

	public override bool CheckMaxLifeTime()
	{
		// Ignores flagForReset, so attack hits do not end the line; only lifeTime does.
		if (ChaosStopwatch.Check(lifeStopwatchID))
		{
			ResetProjectile();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skips the base wall handling, so neither reset nor boomerang logic runs; the line stops,
	/// ignores later walls and still goes through HandleCollision.
	/// </summary>
	public override void HandleWallCollision(Collider2D other)
	{
		//stop from moving:
		isMoving = false;
		moveSpeed = 0;

		// lightning can go through walls
		goThroughWalls = true;

		base.HandleCollision(other);
	}

	public void StopLerp()
	{
		isMoving = false;
		moveSpeed = 0;
		isExpanding = false;
	}

	public override void ResetProjectile()
	{
		// The auras and hit sparks are handled before base.ResetProjectile, which disables or
		// destroys the object and its core transforms.
		lightningAuraEffect0.Stop();
		lightningAuraEffect1.Stop();

		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, spriteTransLeft.position, LightningAuraEffect.SmallAuraOverride);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, spriteTransRight.position, LightningAuraEffect.SmallAuraOverride);

		base.ResetProjectile();
	}
}
