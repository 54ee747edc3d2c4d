/*
 * Runs a warn-then-detonate area attack. Start begins two stopwatches, one for warmUpTime and one
 * for warmUpTime + attackActiveTime. It also schedules destruction after destroyTime more, which
 * is 1 + 0.125 + 1 = 2.125 seconds with the defaults. During warm-up, LateUpdate follows
 * followTransform. When warm-up ends, Update makes waveCount rings, emits the explosion, enables
 * the hit collider and shakes the camera. The collider is disabled again once the second stopwatch
 * is done. Public fields are read in Start, so a spawner must set them before the first frame.
 */
using System;
using UnityEngine;

public class EarthExplosion : MonoBehaviour
{
	private static GameObject prefab;

	[HideInInspector]
	public Attack attackBox;

	private Collider2D attackCol;

	private ParticleEffect warmUpEmitter;

	private ParticleEffect explosionEmitter;

	private SpriteRenderer shadowSprite;

	private CastingCircle castingCircle;

	public bool showCastingCircle = true;

	public Transform followTransform;

	public bool useWarmUpEmitter;

	/// <summary>
	/// -1 means the emit count is derived from attackRadius instead.
	/// </summary>
	public int emitCountOverride = -1;

	/// <summary>
	/// -1 means attackRadius is used as the emit radius.
	/// </summary>
	public float emitRadiusOverride = -1f;

	[HideInInspector]
	public float warmUpTime = 1f;

	private float attackActiveTime = 0.125f;

	private float destroyTime = 1f;

	public int waveCount = 1;

	public int spikeCount = 4;

	public float spawnRange = 1f;

	public float attackRadius = 1.5f;

	private int warmUpStopwatchID;

	private int attackStopwatchID;

	/// <summary>
	/// Makes the detonation happen once and also ends following in LateUpdate.
	/// </summary>
	private bool exploded;

	private bool soundPlayed;

	public float floorCrackAnimDuration = 0.2f;

	private int waveCounter;

	public static GameObject Prefab
	{
		get
		{
			if (prefab != null)
			{
				return prefab;
			}
			return prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthExplosion.prefab");
		}
	}

	private void Awake()
	{
		GameObject gameObject = base.transform.Find("AttackBox").gameObject;
		attackBox = gameObject.GetComponent<Attack>();
		attackCol = gameObject.GetComponent<Collider2D>();
		// The collider stays off through warm-up and is only enabled at detonation.
		attackCol.enabled = false;
		warmUpEmitter = base.transform.Find("WarmUpEmitter").GetComponent<ParticleEffect>();
		explosionEmitter = base.transform.Find("ExplosionEmitter").GetComponent<ParticleEffect>();
		shadowSprite = base.transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
		exploded = false;
		soundPlayed = false;
	}

	private void Start()
	{
		warmUpStopwatchID = ChaosStopwatch.Begin(warmUpTime);
		attackStopwatchID = ChaosStopwatch.Begin(warmUpTime + attackActiveTime);
		UnityEngine.Object.Destroy(base.gameObject, warmUpTime + attackActiveTime + destroyTime);
		if (showCastingCircle)
		{
			// The circle draws over 75% of the warm-up, which is 0.75 seconds for a 1 second
			// warm-up.
			castingCircle = CastingCirclePool.Spawn("Draw", base.transform.position, true, base.gameObject, true, false, 0f, attackRadius, attackRadius, CastingCircle.enemyColor, warmUpTime * 0.75f);
		}
		((CircleCollider2D)attackCol).radius = attackRadius;
		if (useWarmUpEmitter && warmUpTime > 0f)
		{
			ParticleEffect particleEffect = warmUpEmitter;
			// The count scales with radius, with 25 particles at radius 1.5. A radius of 3 gives
			// 50, and fractions are truncated.
			int? num = (int)(25f * attackRadius / 1.5f);
			Vector3? position = base.transform.position;
			ParticleSystemOverride particleSystemOverride = new ParticleSystemOverride();
			particleSystemOverride.radius = attackRadius;
			particleEffect.Play(num, position, particleSystemOverride);
		}
	}

	private void Update()
	{
		// Once warm-up passes 60%, Stop is called every frame after that.
		if (ChaosStopwatch.GetTimePercentage(warmUpStopwatchID) > 0.6f)
		{
			warmUpEmitter.Stop();
		}
		if (!exploded && ChaosStopwatch.Check(warmUpStopwatchID))
		{
			// Only the first wave (i == 0) also checks the center point.
			for (int i = 0; i < waveCount; i++)
			{
				CreateRing(i == 0, i);
			}
			exploded = true;
			if (emitCountOverride != -1)
			{
				ParticleEffect particleEffect = explosionEmitter;
				int? num = emitCountOverride;
				Vector3? position = base.transform.position;
				ParticleSystemOverride particleSystemOverride = new ParticleSystemOverride();
				particleSystemOverride.radius = ((emitRadiusOverride == -1f) ? attackRadius : emitRadiusOverride);
				particleEffect.Emit(num, position, particleSystemOverride);
			}
			else
			{
				ParticleEffect particleEffect2 = explosionEmitter;
				// With no override, the count is 20 at radius 1.5, and radius 0.75 gives 10.
				int? num2 = (int)(20f * attackRadius / 1.5f);
				Vector3? position2 = base.transform.position;
				ParticleSystemOverride particleSystemOverride2 = new ParticleSystemOverride();
				particleSystemOverride2.radius = ((emitRadiusOverride == -1f) ? attackRadius : emitRadiusOverride);
				particleEffect2.Emit(num2, position2, particleSystemOverride2);
			}
			if (castingCircle != null)
			{
				castingCircle.Reset();
			}
			attackCol.enabled = true;
			CameraController.ShakeCamera(1f, false);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(200, 1f, -1f, 1.5f, base.transform.position);
			shadowSprite.enabled = false;
		}
		// Closes the hit window about attackActiveTime after detonation, which is 0.125 seconds by
		// default.
		if (ChaosStopwatch.Check(attackStopwatchID))
		{
			attackCol.enabled = false;
		}
	}

	private void LateUpdate()
	{
		// Following stops at detonation, so the blast stays where the target was when warm-up
		// ended.
		if (!exploded && followTransform != null)
		{
			base.transform.position = followTransform.position;
		}
	}

	private void CreateRing(bool isFirst, int currentWaveCount)
	{
		int slotsPerSpike = 3;
		// The ring is split into spikeCount * 3 slots, starting at a random slot from 0 to 2 and
		// then taking every third slot. With 4 spikes there are 12 slots, and a start of 1 picks
		// slots 1, 4, 7 and 10, which rotates the pattern randomly.
		for (int i = UnityEngine.Random.Range(0, slotsPerSpike); i < spikeCount * slotsPerSpike; i += slotsPerSpike)
		{
			// Each wave is pushed out one unit further: with spawnRange 1, wave 0 sits at 1 and
			// wave 1 at 2.
			Vector3 spikePosition = base.transform.position + (Vector3)Globals.GetCirclePositionVector(spikeCount * slotsPerSpike, i) * (spawnRange + (float)currentWaveCount);
			if (Globals.CheckCircle(spikePosition, 0.25f, ChaosCollisions.layerAll))
			{
				CreateFloorCrack(spikePosition);
			}
		}
		if (isFirst && Globals.CheckCircle(base.transform.position, 0.25f, ChaosCollisions.layerAll))
		{
			CreateFloorCrack(base.transform.position);
		}
		// Plays once per ring, so the sound repeats waveCount times.
		SoundManager.PlayAudioWithDistance("EarthExplosion", base.transform.position);
	}

	public void CreateFloorCrack(Vector3 spawnPosition)
	{
	}
}
