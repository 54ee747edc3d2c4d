/*
 * Runs a delayed fire pillar in phases driven by Update. During the delay, a warning emitter, a
 * floor crack and a casting circle mark the spot. When the delay stopwatch finishes, the collider
 * turns on, the fire emitters start, and bursts, a burn mark, dust and a camera shake fire once.
 * After the duration, the fire stops and the object is destroyed a second later. attackRadius,
 * delay, duration and castingCircleColor must be set before Start, because Start sizes everything
 * from them.
 */
using UnityEngine;

public class FirePillar : MonoBehaviour {
	#region Static Properties
	private static GameObject prefab;
	#endregion

	#region Static Properties
	public static GameObject Prefab {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FirePillar.prefab") : prefab; }
	}
	#endregion

	public Attack attack;
	public ParticleSystem warningEmitter;
	public ParticleSystem fireEmitter;
	public ParticleSystem fireBaseEmitter;

	private int delayStopwatchID;
	private int durationStopwatchID;
	private bool delayComplete, durationComplete, destroyQueued;
	private ParticleSystemOverride flameCirclePSysOverride;
	private CastingCircle castingCircle;
	private AudioSource audioSource;

	public float attackRadius = 1.5f;
	[HideInInspector]
	public float delay = 1;
	[HideInInspector]
	public float duration = 1;
	private Vector3 upwardRotation = Vector3.zero;
	[HideInInspector]
	public Color castingCircleColor = CastingCircle.enemyColor;

	private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.25f);

	void Start() {
		// This override is used for the flame circle burst when the delay ends.
		flameCirclePSysOverride = new ParticleSystemOverride() {radius = 1.25f};
        delayStopwatchID = ChaosStopwatch.Begin(delay);
		PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position, delay, 0, 0, FloorCrackEffectType.Small);
		castingCircle = CastingCirclePool.Spawn("Draw", 
		                        	transform.position, 
		                        	parentObj:gameObject, 
			                        unitSizeX: attackRadius,
		                        	unitSizeY: attackRadius, 
		                        	color: castingCircleColor, 
		                        	drawTime: delay);
		warningEmitter.Play();
		fireEmitter.Stop();
		fireBaseEmitter.Stop();

		attack.GetComponent<CircleCollider2D>().radius = attackRadius;
		ParticleSystem.ShapeModule fireShape = fireEmitter.shape;
		// Emitter shapes sit 0.25 inside the attack radius. With the default radius of 1.5, the
		// shape radius is 1.25, the fire rate is 450 and the base rate is 150.
		fireShape.radius = attackRadius - 0.25f;
		ParticleSystem.EmissionModule fireEmission = fireEmitter.emission;
		fireEmission.rate = (int)(attackRadius * 300);
		attack.GetComponent<CircleCollider2D>().radius = attackRadius;
		ParticleSystem.ShapeModule fireBaseShape = fireBaseEmitter.shape;
		fireBaseShape.radius = attackRadius - 0.25f;
		ParticleSystem.EmissionModule fireBaseEmission = fireBaseEmitter.emission;
		fireBaseEmission.rate = (int)(attackRadius * 100);
	}

	void Update() {
        if (destroyQueued) { return; }

		if (!delayComplete) {
            if (ChaosStopwatch.Check(delayStopwatchID)) {
				delayComplete = true;
				attack.collider.enabled = true;
				SoundManager.PlayAudioWithDistance("FireBlast", soundOrigin: transform.position, maxDistFromListener: 24);
                durationStopwatchID = ChaosStopwatch.Begin(duration);
				fireEmitter.Play();
				fireBaseEmitter.Play();
				warningEmitter.Stop();

                // The burn mark outlasts the fire by two seconds.
                PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect").Activate(transform.position, BurnMark.BurnMarkType.Large, duration + 2);

				PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(particleCount: 30, position: transform.position, overrides: flameCirclePSysOverride);
			
				CameraController.ShakeCamera(1);
				PoolManager.GetPoolItem<DustEmitter>().EmitCircle(particleCount: 30, startSpeed: 1.5f, emitPosition: transform.position);
			}
			// Returning here keeps the burn phase from running in the same frame the delay ends.
			return;
		}
        if (!durationComplete)
        {
			// The collider is forced on every frame and turned off only in the frame the 0.25 s
			// stopwatch is restarted, giving one frame without a collider in each cycle.
			attack.collider.enabled = true;
			if (!attackStopwatch.IsRunning) {
				attackStopwatch.IsRunning = true;
				attack.collider.enabled = false;
			}
            if (ChaosStopwatch.Check(durationStopwatchID)) {
				durationComplete = true;
				attack.collider.enabled = false;
				fireEmitter.Stop();
				fireBaseEmitter.Stop();

				if(castingCircle != null)castingCircle.Reset();
			}
			// PlayAudio restarts the loop whenever it is missing or has finished, so the sound
			// lasts through the burn phase.
			PlayAudio();
			return;
		}

        // Reached on the frame after the burn ends. destroyQueued makes every later Update return
        // at once, so Destroy is requested only once.
        Destroy(gameObject, 1);
		destroyQueued = true;
        if (audioSource != null)
        {
            audioSource.Stop();
        }
	}

	private void PlayAudio() {
		if (audioSource == null || !audioSource.isPlaying) {
			audioSource = SoundManager.PlayAudioWithDistance("FireWallLoop", soundOrigin: transform.position, maxDistFromListener: 24);
		}
	}
}
