/*
 * Controls one icicle-forming particle system. Awake records its original start speed, size,
 * lifetime and shape radius, and Play and Emit take -1 in any of those parameters to mean the
 * recorded value. Play turns on continuous emission at a given rate and starts a 10-second
 * stopwatch. LateUpdate calls Stop when that stopwatch runs out and also keeps the effect on a
 * followed transform. Emit fires a single burst with the rate set to zero. Stop calls Reset, which
 * turns emission off and clears the follow target.
 */
using UnityEngine;

public class IcicleFormEffect : MonoBehaviour
{
	private Transform parentTransform;

	[HideInInspector]
	public ParticleSystem icicleFormEffectEmitter;
	public bool playing;
	
	/// <summary>
	/// These are recorded once in Awake, so later overrides never change the values that -1 brings
	/// back.
	/// </summary>
	float emitterOriginalSpeed, emitterOriginalSize, emitterOriginalStartLifetime, emitterOriginalRadius;
	/// <summary>
	/// ShapeModule is a Unity handle into the particle system, so setting radius on this copy
	/// changes the live emitter.
	/// </summary>
	ParticleSystem.ShapeModule emitterShape;
	
	int durationStopwatchID;
	float maxDuration = 10f;
	
	public static GameObject _icicleFormEffectPrefab;
	public static GameObject IcicleFormEffectPrefab
	{
		get {
			if(_icicleFormEffectPrefab == null) {
				_icicleFormEffectPrefab = ChaosBundle.Get(Constants.Effects + "IcicleFormEffect.prefab");
			}
			return _icicleFormEffectPrefab;
		}
		set
		{
		}
	}

	//=========================================================================
	// Awake
	//=========================================================================
	void Awake()
	{
		icicleFormEffectEmitter = GetComponent<ParticleSystem>();
		emitterOriginalSpeed = icicleFormEffectEmitter.startSpeed;
		emitterOriginalSize = icicleFormEffectEmitter.startSize;
		emitterOriginalStartLifetime = icicleFormEffectEmitter.startLifetime;
		emitterShape = icicleFormEffectEmitter.shape;
		emitterOriginalRadius = emitterShape.radius;
	}
	
	//=========================================================================
	// FollowTransform
	//=========================================================================
	public void FollowTransform(Transform parentTrans = null)
	{
		// A null argument leaves any existing follow target in place.
		if(parentTrans != null)
			parentTransform = parentTrans;
	}

	//=========================================================================
	// LateUpdate
	//=========================================================================
	void LateUpdate()
	{
		// The position is copied in LateUpdate, after the parent has moved this frame.
		if (parentTransform != null)
			transform.position = parentTransform.position;

		// The timeout only counts while playing, so bursts from Emit are never stopped by it.
		if (playing && ChaosStopwatch.Check(durationStopwatchID))
				Stop();
	}

	void SetPosition(Vector3 pos)
	{
		// A non-zero position drops the follow target. The default zero position keeps following,
		// but with no target it moves the effect to the world origin.
		if (pos != default(Vector3) && parentTransform != null)
			parentTransform = null;

		if (parentTransform == null)
			transform.position = pos;
	}

	//=========================================================================
	// Play - Turns on particle emission for up to maxDuration
	//=========================================================================
	public void Play(int emissionRate = 10, float startSpeed = -1, float startSize = -1, float radius = -1, float startLifetime = -1, Vector3 position = default(Vector3))
	{		
		playing = true;
		SetPosition(position);
		// Each -1 argument restores the value recorded in Awake, so a call such as Play(20,
		// startSize: 2) changes only the rate and the size.
		icicleFormEffectEmitter.startSpeed = startSpeed == -1 ? emitterOriginalSpeed : startSpeed;
		icicleFormEffectEmitter.startSize = startSize == -1 ? emitterOriginalSize : startSize;
		icicleFormEffectEmitter.startLifetime = startLifetime == -1 ? emitterOriginalStartLifetime : startLifetime;
		emitterShape.radius = radius == -1 ? emitterOriginalRadius : radius;
		icicleFormEffectEmitter.emissionRate = (float)emissionRate;
		icicleFormEffectEmitter.enableEmission = true;
		icicleFormEffectEmitter.Play();

		// Each Play restarts the full maxDuration window from the time of the call.
		durationStopwatchID = ChaosStopwatch.Begin(maxDuration);
	}

	//=========================================================================
	// Emit - Emits a set particle count at a set speed/size
	//=========================================================================
	public void Emit(int particleCount = 5, float startSpeed = -1, float startSize = -1, float startLifetime = -1, float radius = -1, Vector3 position = default(Vector3))
	{
		SetPosition(position);
		icicleFormEffectEmitter.startSpeed = startSpeed == -1 ? emitterOriginalSpeed : startSpeed;
		icicleFormEffectEmitter.startSize = startSize == -1 ? emitterOriginalSize : startSize;
		icicleFormEffectEmitter.startLifetime = startLifetime == -1 ? emitterOriginalStartLifetime : startLifetime;
		emitterShape.radius = radius == -1 ? emitterOriginalRadius : radius;
		// The rate is zeroed so only the burst's particles appear, and any continuous emission
		// from Play stops.
		icicleFormEffectEmitter.emissionRate = 0;
		icicleFormEffectEmitter.enableEmission = true;
		icicleFormEffectEmitter.Emit(particleCount);
	}
	
	//=========================================================================
	// Stop
	//=========================================================================
	public void Stop()
	{
		playing = false;
		icicleFormEffectEmitter.Stop();
		// Reset also clears parentTransform, so the effect stops following after Stop.
		Reset();
	}

	//=========================================================================
	// Reset
	//=========================================================================
	public void Reset()
	{
		// Reset does not clear playing. When called directly, LateUpdate can still call Stop once
		// the stopwatch expires.
		icicleFormEffectEmitter.emissionRate = 0;
		icicleFormEffectEmitter.enableEmission = false;
		icicleFormEffectEmitter.Stop();
		parentTransform = null;
	}
}
