using UnityEngine;

/// <summary>
/// Chaos storm circle: hits in intervals from the moment it appears. The first real hit restarts
/// the timer with maxHitCount intervals, and the last of those hits at finalAttackLevel (the
/// ready-less twin of ChaosPillar).
/// </summary>
public class ChaosCircle : MonoBehaviour
{
	private static GameObject prefab = null;
	public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosCircle.prefab") : prefab; } }

	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public Attack attack;
	private Collider2D attackCollider;

	public int finalAttackLevel = 1;
	public float attackDuration = 0.75f;
	public float hitInterval = 0.125f;
	public int maxHitCount = 6;
	[HideInInspector]
	public bool attackComplete = false;

	private int hitStopwatchID = -1;
	private bool targetHit = false;
	private AudioSource stormAudio;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
		// Removing before adding keeps the handler from being registered twice on the same Attack.
		attack.entityCollisionEventHandlers -= OnTargetHit;
		attack.entityCollisionEventHandlers += OnTargetHit;
		attackCollider.enabled = false;
	}

	private void Start()
	{
		if (anim != null)
		{
			anim.Play("Burst", -1, 0);
		}
		// Interval count rounds up, e.g. 1.5 / 0.1 gives 15 hits.
		hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, Mathf.CeilToInt(attackDuration / hitInterval));
		CameraController.ShakeCamera(0.5f);
		SoundManager.PlayAudioWithDistance("ChaosStormStart", transform.position);
		stormAudio = SoundManager.PlayAudioWithDistance("ChaosStormLoop", transform.position);
	}

	private void FixedUpdate()
	{
		if (attackComplete)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
		{
			case StopwatchState.Running:
				// On only for the tick an interval fires, so each interval hits overlapping
				// targets again.
				attackCollider.enabled = false;
				break;
			case StopwatchState.Ready:
				if (targetHit && ChaosStopwatch.GetRemainingIntervals(hitStopwatchID) == 0)
				{
					attack.ChangeAttackInfoLevel(finalAttackLevel);
				}
				attackCollider.enabled = true;
				break;
			case StopwatchState.Done:
				StopStorm();
				break;
		}
	}

	private void OnTargetHit(Entity givenEnt)
	{
		// Only the first non-destructible hit counts.
		if (targetHit || givenEnt == null || givenEnt is Destructible)
		{
			return;
		}
		targetHit = true;
		hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, maxHitCount);
	}

	public void StopStorm()
	{
		if (attackComplete)
		{
			return;
		}
		attackComplete = true;
		ChaosStopwatch.Stop(hitStopwatchID);
		attackCollider.enabled = false;
		if (anim != null)
		{
			anim.Play("BurstEnd", -1, 0);
		}
		if (stormAudio != null)
		{
			stormAudio.Stop();
			stormAudio = null;
		}
		SoundManager.PlayAudioWithDistance("ChaosStormEnd", transform.position, null, 24, -1, SoundManager.StandardPitchRange);
		// The delay lets the end animation play before removal.
		Destroy(gameObject, 1);
	}
}
