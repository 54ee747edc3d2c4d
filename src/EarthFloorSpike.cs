/*
 * Erupts a spike from the floor. Activate records the position, emits spawn effects and applies
 * the collider flags. PostSpawnCallback can shake the camera and schedules Break after breakDelay.
 * With useDuration set, it opens a hit window that FixedUpdate closes after hitDuration; without
 * it, the spike breaks at once with both colliders off. Break emits debris and, if autoDestroy is
 * set, destroys the spike 0.3 seconds later.
 */
using System;
using UnityEngine;

public class EarthFloorSpike : MonoBehaviour
{
	private static GameObject prefab;

	public Attack attack;

	private Collider2D floorCollider;

	private Collider2D attackCollider;

	private bool hitBoxActive;

	private Vector2 currentPosition;

	public bool shakeOnSpawn = true;

	public bool useAttackBox = true;

	public bool useFloorCollider = true;

	public int spawnParticleCount = 1;

	public float hitDuration = 0.1f;

	/// <summary>
	/// Stays -1 until PostSpawnCallback starts the hit stopwatch.
	/// </summary>
	public int hitDurationStopwatchID = -1;

	public int breakPrimaryParticleCount;

	public int breakSeconaryParticleCount;

	[HideInInspector]
	public bool useDuration = true;

	/// <summary>
	/// A value of -1 turns off the scheduled Break.
	/// </summary>
	public float breakDelay = 0.5f;

	public bool autoDestroy = true;

	public static GameObject Prefab
	{
		get
		{
			if (prefab != null)
			{
				return prefab;
			}
			return prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthFloorSpike.prefab");
		}
	}

	private void Awake()
	{
		attack = base.transform.Find("AttackBox").GetComponent<Attack>();
		floorCollider = base.transform.Find("FloorContact").GetComponent<Collider2D>();
		attackCollider = attack.transform.GetComponent<Collider2D>();
	}

	public void Activate(bool useAttackBox = true, bool useFloorCollider = true)
	{
		currentPosition = base.transform.position;
		if (spawnParticleCount > 0)
		{
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(spawnParticleCount, currentPosition + new Vector2(0f, 0.5f), RockDebrisEmitter.SmallCircleExplosionOverride);
		}
		PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(1, currentPosition);
		PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition, 0f, 0f, 0.75f);
		// The arguments overwrite the public fields, and PostSpawnCallback reapplies those same
		// values later.
		this.useAttackBox = useAttackBox;
		this.useFloorCollider = useFloorCollider;
		attackCollider.enabled = useAttackBox;
		floorCollider.enabled = useFloorCollider;
	}

	private void FixedUpdate()
	{
		// hitBoxActive makes the attack collider close only once. The floor collider is left as it
		// is.
		if (useDuration && hitBoxActive && ChaosStopwatch.Check(hitDurationStopwatchID))
		{
			hitBoxActive = false;
			attackCollider.enabled = false;
		}
	}

	private void Break()
	{
		if (breakSeconaryParticleCount > 0)
		{
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(breakSeconaryParticleCount, base.transform.position + new Vector3(0f, 0.5f, 0f));
		}
		if (breakPrimaryParticleCount > 0)
		{
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(breakPrimaryParticleCount, base.transform.position + new Vector3(0f, 1f, 0f));
		}
		if (autoDestroy)
		{
			UnityEngine.Object.Destroy(base.gameObject, 0.3f);
		}
	}

	public void PostSpawnCallback()
	{
		if (shakeOnSpawn)
		{
			CameraController.ShakeCamera(0.125f, false);
		}
		if (breakDelay != -1f)
		{
			// Invoke looks the method up by name, so renaming Break without changing this string
			// stops the break silently.
			Invoke("Break", breakDelay);
		}
		if (useDuration)
		{
			hitBoxActive = true;
			hitDurationStopwatchID = ChaosStopwatch.Begin(hitDuration);
			attackCollider.enabled = useAttackBox;
			floorCollider.enabled = useFloorCollider;
		}
		else
		{
			// Without a hit window, the spike breaks at once and both colliders are turned off.
			Break();
			attackCollider.enabled = false;
			floorCollider.enabled = false;
		}
	}
}
