/*
 * Runs a two-layer aura that can follow a transform. Play resets, positions and starts both
 * emitters. Every scene load resets the aura through the sceneLoaded subscription, which OnDestroy
 * removes. Play calls Start itself when needed, so it works before Unity has run Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MiniBossAura : MonoBehaviour
{
    public ParticleSystem fgEmitter;
    public ParticleSystem bgEmitter;
    /// <summary>
    /// EmissionModule is a struct wrapping its particle system, so writes through these cached
    /// copies still reach the emitters.
    /// </summary>
    private ParticleSystem.EmissionModule fgEmitMod;
    private ParticleSystem.EmissionModule bgEmitMod;
    public FollowTransform followScript;
    private bool initialized;

    public void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void Start()
    {
        fgEmitMod = fgEmitter.emission;
        bgEmitMod = bgEmitter.emission;
        initialized = true;
    }

    public void Play(float emissionRate, Vector3 position, Transform followTransform)
    {
        if (!initialized) Start();
        Reset();

        transform.position = position;
        fgEmitMod.rateOverTime = emissionRate;
        // The background layer emits 3.25 times the foreground rate; a rate of 10 gives 32.5.
        bgEmitMod.rateOverTime = emissionRate * 3.25f;
        fgEmitMod.enabled = true;
        bgEmitMod.enabled = true;

        fgEmitter.Play();
        bgEmitter.Play();

        // A null follow target leaves the one Reset cleared, so the aura stays at position.
        if (followTransform != null)
        {
            followScript.followTransform = followTransform;
        }
    }

    public void Stop()
    {
        bgEmitter.Stop();
        fgEmitter.Stop();
        fgEmitMod.enabled = false;
        bgEmitMod.enabled = false;
    }

    public void Clear()
    {
        bgEmitter.Clear();
        fgEmitter.Clear();
    }

    public void Reset()
    {
        // Before Start the cached modules are defaults, so a scene load that arrives earlier is
        // ignored.
        if (!initialized) return;

        Stop();
        Clear();
        followScript.followTransform = null;
        followScript.followOffset = Vector3.zero;
    }

    // Unity Functions
    public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        Reset();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
