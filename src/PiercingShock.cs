/*
 * Shows a short-lived lightning needle. Start starts a two-second life timer, attaches a pooled
 * aura effect that follows this transform, and plays a sound. When the timer stops, or when Reset
 * is called from outside, Reset plays the break animation and hit effects and destroys the object
 * a quarter second later.
 */
using Chaos;
using UnityEngine;

public class PiercingShock : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PiercingShock.prefab")); }
    }

    public Animator anim;
    public Attack attack;

    ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(2f);

    ParticleEffect auraEffect;

    public bool destroyQueued;

    void Start() {
        lifeStopwatch.IsRunning = true;
        auraEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        auraEffect.reqFollowTrans = true;
        auraEffect.Play(25, null, ParticleEffectOverrides.WorldSpaceOverride, followTransform: transform);

        SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, overridePitch: Random.Range(1.15f, 1.25f));
    }

    void Update() {
        if(!destroyQueued)
            if (!lifeStopwatch.IsRunning)
                Reset();
    }

    public void Reset() {
        // destroyQueued makes Reset run its effects only once, whether it is reached from Update
        // or from an outside call; anim must already be assigned.
        if (destroyQueued)
            return;

        destroyQueued = true;

        anim.Play("NeedleBreak", -1, 0f);

        if (auraEffect != null) {
            auraEffect.Stop();
        }

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, transform.position, null, null);
        SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);

        if (gameObject != null) {
            Destroy(gameObject, 0.25f);
        }
    }
}
