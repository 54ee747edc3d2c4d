/*
 * Extends the wave effect with a fire wall whose segments damage in pulses. Start creates an
 * interval stopwatch of hitCount ticks and caches each segment's fire emitter. Update then toggles
 * every attack collider on that schedule while a looping sound plays from the middle segment.
 * ActivateWave adds fire bursts and burn marks, and DestroyWave shuts segments down one at a time
 * before destroying the object.
 */
using UnityEngine;

public class FireWall : Wave {
    #region Static Properties
    private static GameObject prefab;
    #endregion

    #region Static Properties
    public static GameObject Prefab {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireWall.prefab") : prefab; }
    }
    #endregion

    [HideInInspector]
    public int hitCount = 30;
    [HideInInspector]
    public float hitInterval = 0.2f;
    private bool colliderFlip;
    private bool waveActive;
    private int hitStopwatch;
    private int soundStopwatchID = -1;
    private float soundInterval = 1.0f;
    private int middleWave;
    private AudioSource audioSource;
	private ParticleSystem[] fireWallEmitters;
	private Vector2 effectVec;

    public override void Start()
    {
        base.Start();

        // With the defaults, this gives 30 ticks 0.2 s apart, for six seconds of pulsing.
        hitStopwatch = ChaosStopwatch.Begin(hitInterval, useInterval:true, intervalTime:hitInterval, totalIntervals:hitCount);
		// The middle index rounds up: 5 segments give 3, and 4 segments give 2.
		middleWave = Mathf.CeilToInt((float)wavePoolSize * 0.5f);
		fireWallEmitters = new ParticleSystem[wavePoolSize];
		for(int i = 0; i < wavePoolSize; ++i){
			fireWallEmitters[i] = wavePoolTrans[i].Find("FireEmitter").GetComponent<ParticleSystem>();
		}
    }

    public override void Update()
    {
        base.Update();

        if (!waveActive) { return; }

        // The sound restarts only when its 1 s stopwatch has finished and the previous clip is
        // missing or over.
        if (ChaosStopwatch.Check(soundStopwatchID) && (audioSource == null || !audioSource.isPlaying))
        {
			if (wavePoolTrans[middleWave] != null) {
				soundStopwatchID = ChaosStopwatch.Begin(soundInterval);
				audioSource = SoundManager.PlayAudioWithDistance("FireWallLoop", soundOrigin: wavePoolTrans[middleWave].position, maxDistFromListener: 24);
			}
        }

        // colliderFlip latches, so colliders are enabled once per interval. A Ready tick turns
        // them off, and the next Running state turns them back on.
        switch (ChaosStopwatch.CheckInterval(hitStopwatch))
        {
            case StopwatchState.Running:
                if (!colliderFlip)
                {
                    colliderFlip = true;
					EnableAttackColliders(colliderFlip);
                }
                break;
            case StopwatchState.Ready:
                colliderFlip = false;
                EnableAttackColliders(colliderFlip);
                break;
            default:
                break;
        }
    }
    public override void ActivateWave()
    {
        base.ActivateWave();
		// When layerMaskHit is set after the base activation, no burst or burn mark is made and
		// waveActive is left unchanged.
		if (layerMaskHit) { return; }
		waveActive = true;
		// Effects are placed at the segment that waveCount currently points to.
		effectVec = wavePoolTrans[waveCount].position;
        FireBurst newFireBurst = PoolManager.GetPoolItem<FireBurst>();
        newFireBurst.EmitDouble(3, effectVec, null, Globals.GetRotationVector(Vector2.up));
		// A burn mark is left only where a circle of radius 0.5 is clear of the pit layer.
		if (Globals.CheckCircle(effectVec, 0.5f, ChaosCollisions.layerPit)) {
			PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect").Activate(effectVec, BurnMark.BurnMarkType.Med, destroyDelay + 1.5f);
		}
    }

    public override void DestroyWave()
    {
		ChaosStopwatch.Stop(destroyStopwatchID);
        // The loop sound is stopped only on calls made after the sequence has reached Done and set
        // setToDestroy.
        if (setToDestroy)
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }

		if (destroyInSequence && !destroySequenceStarted) {
			// Once started, the sequence ticks every spawnRate seconds for wavePoolSize ticks, one
			// tick per segment.
			destroySequenceStopwatchID = ChaosStopwatch.Begin(0f, useInterval:true, intervalTime:spawnRate, totalIntervals:wavePoolSize);
			destroySequenceStarted = true;
		}

        switch (ChaosStopwatch.CheckInterval(destroySequenceStopwatchID))
        {
            case StopwatchState.Ready:
				// Each Ready tick advances waveCount with wrap-around and shuts that segment down:
				// its attack object, its fire emitter and its collision detector. Smoke is puffed
				// only when waveActive is set.
				waveCount++;
				waveCount %= wavePoolSize;

				if (wavePoolAttacks[waveCount] != null) {
					if (wavePoolAttacks[waveCount].collider != null) {
						wavePoolAttacks[waveCount].collider.gameObject.SetActive(false);
					}
				}
				if (wavePoolTrans[waveCount] != null) {
					fireWallEmitters[waveCount].Stop();
					if (waveActive) {
						ParticleEffect emitterPtr = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
						emitterPtr.Emit(4, wavePoolTrans[waveCount].position + (Vector3.up * 1.5f), SmokeEmitter.SmokeSmallOverride);
					}
				}
                if (wavePoolColDetectors[waveCount] != null) {
                    wavePoolColDetectors[waveCount].SetActive(false);
                }
                break;
            case StopwatchState.Done:
                // setToDestroy makes the one-second Destroy request happen only once.
                if (!setToDestroy && gameObject != null)
                {
                    setToDestroy = true;

                    Destroy(this.gameObject, 1f);
                }
                break;
            default:
                break;
        }
    }

    public void EnableAttackColliders(bool status = true)
    {
        // Null entries are skipped, so segments that are already gone do not stop the loop.
        for (int i = 0; i < wavePoolSize; ++i) {
            if (wavePoolAttacks[i] != null) {
                if (wavePoolAttacks[i].collider != null) {
                    wavePoolAttacks[i].collider.enabled = status;
                }
            }
        }
    }
}
