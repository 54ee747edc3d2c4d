/*
 * Runs a two-layer particle aura that follows a transform. It shuts itself off when its parent
 * object is null or inactive, depending on the flags given to Play. Start caches the emission
 * modules that Play and Reset switch on and off.
 */
using UnityEngine;

public class CursedAura : MonoBehaviour
{
    private bool active;
    public FollowTransform followTransform;
    public ParticleSystem fgEmitter;
    public ParticleSystem bgEmitter;

    private GameObject parentGameObj;
    private ParticleSystem.EmissionModule fgEmitterMod;
    private ParticleSystem.EmissionModule bgEmitterMod;

    private bool stopIfParentNull = true;
    private bool stopIfParentInactive = true;

    public void Start()
    {
        fgEmitterMod = fgEmitter.emission;
        bgEmitterMod = bgEmitter.emission;
    }

    public void Play(Transform followTrans = null, GameObject parentGameObj = null, bool stopIfParentNull = false, bool stopIfParentInactive = true, Vector3? followOffset = null)
    {
        fgEmitter.Play();
        bgEmitter.Play();
        // Random start times keep the two layers from beginning at the same point of their cycles.
        fgEmitter.time = Random.Range(0f, 1f);
        bgEmitter.time = Random.Range(0f, 1f);

        this.stopIfParentNull = stopIfParentNull;
        this.stopIfParentInactive = stopIfParentInactive;
        this.parentGameObj = parentGameObj;
        followTransform.followTransform = followTrans;
        if (followOffset != null)
            followTransform.followOffset = followOffset.Value;

        fgEmitterMod.enabled = true;
        bgEmitterMod.enabled = true;
        active = true;
    }

    public void Stop()
    {
        Reset();
    }

    public void Update()
    {
        if (!active) return;

        // The inactive check also counts a null parent. So with stopIfParentInactive true, which
        // is Play's default, an aura played without a parent stops on its first Update.
        if ((stopIfParentNull && parentGameObj == null) || (stopIfParentInactive && (parentGameObj == null || !parentGameObj.activeSelf)))
        {
            Reset();
        }
    }

    public void Reset()
    {
        followTransform.followTransform = null;
        followTransform.followOffset = Vector3.zero;
        fgEmitter.Stop();
        bgEmitter.Stop();
        fgEmitterMod.enabled = false;
        bgEmitterMod.enabled = false;
            active = false;
    }
}
