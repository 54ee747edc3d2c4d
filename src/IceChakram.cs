/*
 * Spins an ice chakram and, once parentTrans is set, orbits it around that transform while its
 * orbit radius changes every physics step. The radius grows until maxRadius, where the chakram is
 * either destroyed or, with returnToCenter, shrinks back to minReturnRadius and is destroyed after
 * resetDelay. Awake caches the Movement and child Attack, Start sets up spin, orbit speed, snow
 * particles and audio, and FixedUpdate drives spin, radius, move speed and orbiting through
 * Movement.
 */
using UnityEngine;

public class IceChakram : MonoBehaviour
{
	public Movement movement;
	[UnityEngine.HideInInspector] public float orbitSpeed = 6f;
	[UnityEngine.HideInInspector] public Transform parentTrans;
	public Attack attack;
	public bool increaseMoveSpeed = true;
	private Vector3 rotationVector;
	public float rotationsPerSecond;
	public float minReturnRadius = 3f;
	public float maxRadius;
	public float expandRate;
	public bool returnToCenter;
	private bool reverse;
	private int spinDelayStopwatchID = -1;
	private float spinDelay = 0.2f;
	private ParticleEffect snowEmitter;
	private bool spinLerpDone;
	public float resetDelay;
	private int resetStopwatchID;
	private bool resetQueued;

	private static GameObject _prefab;
	/// <summary>
	/// Static, so one looping spin sound is shared by every chakram, and PlayAudio only starts it
	/// when none is playing.
	/// </summary>
	private static AudioSource spinAudio;
	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceChakram.prefab");
			}
			return _prefab;
		}
	}

	private void Awake()
	{
		movement = GetComponent<Movement>();
		attack = GetComponentInChildren<Attack>();
	}

	private void Start()
	{
		spinDelayStopwatchID = ChaosStopwatch.Begin(spinDelay);
		// Spin starts at a third of the full rate, since a rotation is 360 degrees; e.g.
		// rotationsPerSecond 2 gives 240 degrees per second, then 720 once spinDelay has passed.
		rotationVector = new Vector3(0, 0, rotationsPerSecond * 120f);
		movement.orbitSpeed = orbitSpeed;
		snowEmitter = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
		snowEmitter.followTransform = transform;
		snowEmitter.Play(null, null, null, null, null, null);
		PlayAudio();
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(7, transform.position, ParticleEffectOverrides.Radius1p5, null, 0, null, null);
	}
	private void FixedUpdate()
	{
		transform.Rotate(rotationVector * Time.fixedDeltaTime);

		if (!spinLerpDone && ChaosStopwatch.Check(spinDelayStopwatchID)) {
			rotationVector = new Vector3(0, 0, rotationsPerSecond * 360f);
			spinLerpDone = true;
		}

		// Without a parent the chakram only spins, with no audio refresh, radius change or
		// orbiting.
		if (parentTrans == null)
			return;

		PlayAudio();

		//Expand
		if (!resetQueued)
			movement.orbitRadius += expandRate * Time.fixedDeltaTime * (reverse ? -1 : 1);

		// On the way back, reaching minReturnRadius starts the reset timer once, and resetQueued
		// also freezes the radius. The chakram is destroyed when resetDelay has elapsed.
		if (reverse && movement.orbitRadius <= minReturnRadius) {
			if (!resetQueued) {
				resetQueued = true;
				resetStopwatchID = ChaosStopwatch.Begin(resetDelay);
				return;
			}
			if (ChaosStopwatch.Check(resetStopwatchID)) {
				ResetChakram();
				return;
			}
		}
		// Reaching maxRadius either switches to shrinking or ends the chakram, and that step skips
		// the orbit move.
		if (movement.orbitRadius >= maxRadius) {
			if (returnToCenter)
				reverse = true;
			else
				ResetChakram();
			return;
		}

		if (increaseMoveSpeed) {
			// Move speed follows the radius, so wider orbits travel faster; e.g. radius 5 gives a
			// base move speed of 8.
			movement.moveSpeedStat.SetInitialBaseValue(movement.orbitRadius * 1.6f);
		}
		movement.OrbitTarget(parentTrans.position);
	}

	private void ResetChakram()
	{
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(15, transform.position, null, null, 0, null, null);
		snowEmitter.Stop();
		StopAudio();
		Destroy(gameObject);
	}

	/// <summary>
	/// Stopping rather than despawning the pooled emitter lets its snow particles play out after
	/// the chakram is gone.
	/// </summary>
	private void OnDestroy()
	{
		//Prevents particle emitter from destroying lingering particles
		if (snowEmitter != null)
			snowEmitter.Stop();
	}

	private void PlayAudio()
	{
		if (spinAudio == null || !spinAudio.isPlaying)
			spinAudio = SoundManager.PlayAudioWithDistance("BlizzardLoop", null, transform, 24f, -1f, 1f);
	}
	private void StopAudio()
	{
		if (spinAudio != null) {
			spinAudio.Stop();
			spinAudio = null;
		}
		SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, 1.25f);
	}
}
