/*
 * Drops a boulder onto its spawn point and crushes what lies under it. Start begins a stopwatch of
 * dropTime. Update lowers the sprite by that stopwatch's progress and calls Land once it expires.
 * Land switches the attack on, starts a second stopwatch of attackTime, plays the impact effects
 * and schedules the object's removal. Update then switches the attack off when that second
 * stopwatch stops.
 */
using UnityEngine;

/// <summary>
/// A boulder that falls onto its spawn point: its sprite drops from dropHeight over dropTime, then
/// it crushes what is under it (the attack is live for attackTime) and crumbles.
/// </summary>
public class BoulderDrop : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BoulderDrop.prefab")); }
	}

	[HideInInspector]
	public Attack attack;

	public float dropTime = 0.4f;
	public float dropHeight = 8f;
	public float attackTime = 0.125f;
	public float destroyDelay = 1f;

	private Collider2D attackCollider;
	private Transform spriteTrans;
	private SpriteRenderer spriteRenderer;
	private Vector3 spriteLandedPosition;
	private int dropStopwatchID = -1;
	private ChaosQuickStopwatch attackStopwatch;
	private bool landed;
	private bool attackCompleted;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>();
		// The attack stays off during the fall, so nothing is hit before the landing.
		attackCollider = attack.GetComponent<Collider2D>();
		attackCollider.enabled = false;
		// attackTime is read here, so changing it after Awake does not change the length of the
		// hit window.
		attackStopwatch = new ChaosQuickStopwatch(attackTime);

		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			spriteTrans = spriteRenderer.transform;
			// The sprite's starting local position is where it comes to rest, and the fall is
			// measured from it.
			spriteLandedPosition = spriteTrans.localPosition;
		}
	}

	private void Start()
	{
		dropStopwatchID = ChaosStopwatch.Begin(dropTime);
		SoundManager.PlayAudioWithDistance("SummonRock", transform.position);
	}

	private void Update()
	{
		if (landed)
		{
			// This runs once, after the hit window has ended.
			if (!attackCompleted && !attackStopwatch.IsRunning)
			{
				attackCompleted = true;
				attackCollider.enabled = false;
			}
			return;
		}

		// Halfway through the fall the percentage is 0.5, so the sprite sits at 1 - 0.25 = 0.75 of
		// dropHeight, which is 6 units with the default 8.
		float fallPercentage = ChaosStopwatch.GetTimePercentage(dropStopwatchID);
		if (spriteTrans != null)
		{
			// Falls with growing speed, as a dropped stone does.
			spriteTrans.localPosition = spriteLandedPosition + Vector3.up * dropHeight * (1f - fallPercentage * fallPercentage);
		}
		if (ChaosStopwatch.Check(dropStopwatchID))
		{
			Land();
		}
	}

	private void Land()
	{
		landed = true;
		if (spriteTrans != null)
		{
			spriteTrans.localPosition = spriteLandedPosition;
		}

		attackCollider.enabled = true;
		// Starting the quick stopwatch opens the hit window that Update closes.
		attackStopwatch.IsRunning = true;

		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(8, transform.position, RockMedDebrisEmitter.CircleExplosionOverride);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(60, 1f, -1, -1, transform.position);
		PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position);
		SoundManager.PlayAudioWithDistance("RockPunchImpact", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		CameraController.ShakeCamera(0.75f);

		// With the defaults, the 0.125 s hit window ends well before the object is removed after 1
		// s.
		Destroy(gameObject, destroyDelay);
	}
}
