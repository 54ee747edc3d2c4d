/*
 * Wraps the first ParticleSystem found under this object so it can fire in bursts (Emit) or run
 * continuously (Play). Each call starts from the settings captured in Awake and then applies an
 * optional position, rotation, overrides and sort offset. A delay sends the call through a
 * coroutine that repeats it with no delay. Play can run for a fixed time, which Update checks, and
 * both paths can pin the emitter to a followed transform in LateUpdate. Emit can also play random
 * sounds and fire extra pooled effects, and a scene load stops and clears everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;
using Chaos.ArrayExtensions;

public class ParticleEffect : MonoBehaviour
{
    [HideInInspector]
    public ParticleSystem effectEmitter;

    [HideInInspector]
    public ParticleSystem.EmissionModule emissionMod;

    [HideInInspector]
    public ParticleSystem.ShapeModule shapeMod;

    [HideInInspector]
    private ParticleSystemOverride tempOverride;

    private int calcParticleCount;

    [HideInInspector]
    private SortParticleLayer particleSorter;

    [HideInInspector]
    private float initialSortYOffset;

    public int defaultParticleCount = 30;

    public int playTimerID = -1;

    public string[] soundOnEmit;

    public int soundEmitCount;

    public bool playing;

    /// <summary>
    /// Captured once in Awake before any change. It is reloaded at the start of Emit and Play so
    /// that overrides from an earlier call don't carry over.
    /// </summary>
    public Chaos.ParticleSystemExtensions.ParticleSystemSnapshot initialSettings;

    public Transform followTransform;

    public Vector3 followOffset;

    /// <summary>
    /// If this is set and the followed transform goes away while playing, LateUpdate stops the
    /// effect.
    /// </summary>
    public bool reqFollowTrans;

    public AuxParticleEffect[] auxParticleEffects;

    public virtual void Awake()
    {
        effectEmitter = GetComponentInChildren<ParticleSystem>();
        emissionMod = effectEmitter.emission;
        shapeMod = effectEmitter.shape;
        tempOverride = new ParticleSystemOverride();
        initialSettings = Chaos.ParticleSystemExtensions.ParticleSystemExtension.GetSnapshot(effectEmitter);
        SetRandomSeed();
        particleSorter = GetComponentInChildren<SortParticleLayer>();
        if (particleSorter != null)
        {
            initialSortYOffset = particleSorter.yValueOffset;
        }
        // Paired with the unsubscribe in OnDestroy.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void ResetParticleSorter(float? newYOffset = null)
    {
        if (particleSorter == null)
        {
            return;
        }
        // Restoring the Awake value first keeps a one-off offset from lingering into later calls.
        particleSorter.yValueOffset = initialSortYOffset;
        if (newYOffset.HasValue)
        {
            particleSorter.yValueOffset = newYOffset.Value;
        }
    }

    public virtual void SetRandomSeed()
    {
        // Unity accepts a new random seed only on a stopped system, so Stop comes before the
        // assignment.
        effectEmitter.Stop();
        // The integer Range excludes its upper bound, so seeds run from 0 to 9999998.
        effectEmitter.randomSeed = ((uint)Random.Range(0, 9999999));
        effectEmitter.Play();
        effectEmitter.Stop();
    }

    public virtual void Emit(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, Transform followTransform = null)
    {
        if (delayTime > 0f)
        {
            StartCoroutine(EmitDelayed(delayTime, particleCount, position, overrides, localEulerAngles, sortYOffset, followTransform));
            return;
        }
        // A null count means defaultParticleCount. A count of zero returns before any sound or aux
        // effect.
        calcParticleCount = ((!particleCount.HasValue) ? defaultParticleCount : particleCount.Value);
        if (calcParticleCount == 0)
        {
            return;
        }
        Chaos.ParticleSystemExtensions.ParticleSystemExtension.LoadSnapshot(effectEmitter, initialSettings);
        ResetParticleSorter(sortYOffset);
        if (position.HasValue)
        {
            effectEmitter.transform.position = position.Value;
        }
        // Emit drops any follow target left over from an earlier call, whereas Play keeps it.
        this.followTransform = null;
        if (followTransform != null)
        {
            this.followTransform = followTransform;
            effectEmitter.transform.position = this.followTransform.position;
        }
        // Overrides are applied last, on top of the reloaded snapshot and the new position.
        Chaos.ParticleSystemExtensions.ParticleSystemExtension.ApplyOverrides(effectEmitter, overrides);
        if (localEulerAngles.HasValue)
        {
            base.transform.localEulerAngles = localEulerAngles.Value;
        }
        effectEmitter.Emit(calcParticleCount);
        // Each of the soundEmitCount plays picks its own random clip from soundOnEmit and sounds
        // at this object's position.
        if (soundOnEmit != null && soundOnEmit.Length >= 1 && soundEmitCount > 0)
        {
            for (int i = 0; i < soundEmitCount; i++)
            {
                SoundManager.PlayAudioWithDistance(soundOnEmit.GetRandomValue(), (Vector2)base.transform.position, null, 24);
            }
        }
        if (auxParticleEffects != null && auxParticleEffects.Length > 0)
        {
            for (int j = 0; j < auxParticleEffects.Length; j++)
            {
                AuxParticleEffect auxParticleEffect = auxParticleEffects[j];
                // position is nullable, so with no position the sum stays null and the aux effect
                // emits where it already is. Otherwise the aux effect lands at position plus its
                // offset.
                PoolManager.GetPoolItem<ParticleEffect>(auxParticleEffect.effectName).Emit(auxParticleEffect.particleCount, position + auxParticleEffect.positionOffset, auxParticleEffect.overrides, auxParticleEffect.localEulerAngles, auxParticleEffect.delayTime, auxParticleEffect.sortYOffset, auxParticleEffect.followTransform);
            }
        }
    }

    public IEnumerator EmitDelayed(float delayTime, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float? sortYOffset = null, Transform followTransform = null)
    {
        yield return new WaitForSeconds(delayTime);
        // Passing a delay of 0 makes this run at once instead of scheduling again.
        Emit(particleCount, position, overrides, localEulerAngles, 0f, sortYOffset, followTransform);
    }

    public void Play(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true)
    {
        if (delayTime > 0f)
        {
            // The loop argument is forwarded along with the other settings.
            StartCoroutine(PlayDelayed(delayTime, emissionRate, position, overrides, playTime, followTransform, localEulerAngles, loop));
            return;
        }
        Chaos.ParticleSystemExtensions.ParticleSystemExtension.LoadSnapshot(effectEmitter, initialSettings);
        ResetParticleSorter();
        if (emissionRate.HasValue)
        {
            effectEmitter.emissionRate = emissionRate.Value;
        }
        effectEmitter.loop = loop;
        if (position.HasValue)
        {
            effectEmitter.transform.position = position.Value;
        }
        if (localEulerAngles.HasValue)
        {
            base.transform.localEulerAngles = localEulerAngles.Value;
        }
        if (followTransform != null)
        {
            this.followTransform = followTransform;
        }
        // Either the new target or one kept from an earlier call moves the emitter now, and
        // LateUpdate keeps it there.
        if (this.followTransform != null)
        {
            effectEmitter.transform.position = this.followTransform.position;
        }
        Chaos.ParticleSystemExtensions.ParticleSystemExtension.ApplyOverrides(effectEmitter, overrides);
        // Stop disables emission, so emission has to be turned back on before playing.
        emissionMod.enabled = true;
        effectEmitter.Play();
        if (playTime.HasValue)
        {
            // Update polls the returned id; without playTime, no new timer is started here.
            playTimerID = ChaosStopwatch.Begin(playTime.Value);
        }
        playing = true;
    }

    public IEnumerator PlayDelayed(float delayTime, float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, bool loop = true)
    {
        yield return new WaitForSeconds(delayTime);
        Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, 0f, loop);
    }

    public void Stop()
    {
        playing = false;
        followTransform = null;
        reqFollowTrans = false;
        // -1 means no timer, and Update skips it.
        playTimerID = -1;
        emissionMod.enabled = false;
        effectEmitter.Stop();
    }

    public void Update()
    {
        if (playing && playTimerID != -1 && ChaosStopwatch.Check(playTimerID))
        {
            Stop();
        }
    }

    public void LateUpdate()
    {
        if (followTransform != null)
        {
            // followOffset is added only here, not in the first placement done by Emit or Play.
            effectEmitter.transform.position = followTransform.position + followOffset;
        }
        else if (playing && reqFollowTrans)
        {
            // A destroyed target compares equal to null, so this also stops an effect whose target
            // was destroyed.
            Stop();
        }
    }

    public void SetSortLayer(string layerName)
    {
        effectEmitter.GetComponent<Renderer>().sortingLayerName = layerName;
    }

    public void SetStartRotation(float rotation)
    {
        // The constant is pi/180, so degrees become radians, with the sign flipped.
        tempOverride.startRotation = -0.017453292f * rotation;
        // tempOverride is reused, so the value stays on it for later calls.
        Chaos.ParticleSystemExtensions.ParticleSystemExtension.ApplyOverrides(effectEmitter, tempOverride);
    }

    public void SetStartRotationAngles(Vector3 rotationAngles)
    {
        // Only the z angle is used, the same way SetStartRotation uses its single angle.
        tempOverride.startRotation = -0.017453292f * rotationAngles.z;
        Chaos.ParticleSystemExtensions.ParticleSystemExtension.ApplyOverrides(effectEmitter, tempOverride);
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        Stop();
        // Clear also removes particles that are already alive, which Stop alone leaves to finish.
        effectEmitter.Stop();
        effectEmitter.Clear();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
