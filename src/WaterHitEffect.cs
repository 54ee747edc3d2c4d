/*
 * A water hit effect whose wrappers store a rotation in a kept override object and then emit or
 * play through the base ParticleEffect. SetRotation adopts the caller's override object when one
 * is given. For a given angle, it sets the particle start rotation from the z angle and turns the
 * WaterParticleEffect child to match.
 */
using UnityEngine;

public class WaterHitEffect : ParticleEffect
{
    public Transform secondaryEmitterTrans;
    ParticleSystemOverride pSysOverride;

    public void Awake()
    {
        base.Awake();

        pSysOverride = new ParticleSystemOverride();
        secondaryEmitterTrans = transform.Find("WaterParticleEffect");
    }

    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null,
    Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null)
    {
        SetRotation(overrides, localEulerAngles);
        // The base always receives pSysOverride and null angles; the rotation reaches it only
        // through the override and the child transform.
        Emit(particleCount, position, pSysOverride, null, delayTime, sortYOffset);
    }

    public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null,
    float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true)
    {
        SetRotation(overrides, localEulerAngles);
        Play(emissionRate, position, pSysOverride, playTime, followTransform, null, delayTime, true);
    }

    void SetRotation(ParticleSystemOverride overrides, Vector3? localEulerAngles)
    {
        // Adopting the caller's object means the start rotation written next also lands in that
        // caller's instance, including any shared static preset.
        if (overrides != null)
            pSysOverride = overrides;

        if (localEulerAngles != null)
        {
            Vector3 le = (Vector3)localEulerAngles;
            pSysOverride.startRotation = -(Mathf.Deg2Rad * le.z);
            secondaryEmitterTrans.localEulerAngles = le;
        }
    }
}
