/*
 * Controls a drill hazard that can stick to followTransform at followOffset on every physics step.
 * Start plays the spawn animation, rock effects and the drill sound. StartInterval begins a
 * repeating stopwatch, and FixedUpdate switches the attack box on and off according to that
 * stopwatch's state until it is done. Reset emits debris, stops the sound and effects, and
 * destroys the drill.
 */
using System;
using UnityEngine;

public class EarthDrill : MonoBehaviour
{
	private static GameObject prefab;

	[HideInInspector]
	public Rigidbody2D rigidbody2D;

	[HideInInspector]
	public Animator anim;

	[HideInInspector]
	public Attack attack;

	private RockDebrisEmitter rockDebrisEffect;

	[HideInInspector]
	public SortSpriteLayer spriteSorter;

	/// <summary>
	/// Built on first access and then shared by every drill.
	/// </summary>
	private static ParticleSystemOverride _debrisEffectSettings;

	public Transform followTransform;

	public Vector3 followOffset;

	private AudioSource drillAudio;

	public int hitCount = 5;

	public float hitInterval = 0.125f;

	private int hitStopwatchID;

	[HideInInspector]
	public bool hitIntervalRunning;

	public static GameObject Prefab
	{
		get
		{
			if (prefab != null)
			{
				return prefab;
			}
			return prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthDrill.prefab");
		}
	}

	public static ParticleSystemOverride DebrisEffectSettings
	{
		get
		{
			if (_debrisEffectSettings == null)
			{
				_debrisEffectSettings = new ParticleSystemOverride();
				_debrisEffectSettings.radius = 1.5f;
				_debrisEffectSettings.startLifetime = 0.6f;
				_debrisEffectSettings.startSpeed = 7f;
				_debrisEffectSettings.emissionRate = 20f;
			}
			return _debrisEffectSettings;
		}
	}

	public void Awake()
	{
		anim = GetComponent<Animator>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		attack = base.transform.Find("AttackBox").GetComponent<Attack>();
		spriteSorter = base.transform.Find("Sprite").GetComponent<SortSpriteLayer>();
	}

	public void Start()
	{
		anim.Play("Spawn");
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(10, base.transform.position, RockFormEffect.MedSettings);
		rockDebrisEffect = PoolManager.GetPoolItem<RockDebrisEmitter>();
		rockDebrisEffect.PlaySingle(5f, base.transform.position, DebrisEffectSettings, 5f, base.transform);
		if (drillAudio == null || !drillAudio.isPlaying)
		{
			drillAudio = SoundManager.PlayAudioWithDistance("Drill", base.transform.position);
		}
	}

	public void Activate()
	{
		anim.Play("Spin");
	}

	public void Deactivate()
	{
		anim.Play("Idle");
		// rockDebrisEffect is assigned in Start, so calling this before Start only changes the
		// animation.
		if (rockDebrisEffect != null)
		{
			rockDebrisEffect.Stop();
		}
	}

	public void StartInterval()
	{
		hitIntervalRunning = true;
		// With the defaults, an interval of 0.125 and a count of 5 are passed, so the hit cycle
		// lasts about five steps of 0.125 seconds.
		hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
	}

	private void FixedUpdate()
	{
		if (followTransform != null)
		{
			// Following happens whether or not a hit interval is running.
			base.transform.position = followTransform.position + followOffset;
		}
		if (!hitIntervalRunning)
		{
			return;
		}
		// Running turns the attack box on and Ready turns it off, so hits pulse once per interval.
		switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true))
		{
		case StopwatchState.Running:
			attack.gameObject.SetActive(true);
			break;
		case StopwatchState.Ready:
			attack.gameObject.SetActive(false);
			break;
		// Clearing hitIntervalRunning stops the polling, so the box keeps the state set here.
		case StopwatchState.Done:
			Deactivate();
			hitIntervalRunning = false;
			attack.gameObject.SetActive(true);
			break;
		}
	}

	public void Reset()
	{
		Vector3 debrisPosition = base.transform.position + spriteSorter.transform.TransformPoint(Vector3.up).normalized;
		Deactivate();
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(6, debrisPosition, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, debrisPosition, RockDebrisEmitter.SmallCircleExplosionOverride);
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(1, debrisPosition, RockDebrisEmitter.SmallCircleExplosionOverride);
		// The sound returned by PlayAudioWithDistance is stopped only if it is still playing.
		if (drillAudio != null && drillAudio.isPlaying)
		{
			drillAudio.Stop();
		}
		SoundManager.PlayAudioWithDistance("EarthPebble", debrisPosition);
		if (rockDebrisEffect != null)
		{
			rockDebrisEffect.Stop();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
