/*
 * An explosion that picks which child particle system serves as its emitter, by element, before
 * each emit. Awake maps Neutral and Fire to two child systems. EmitSingle swaps effectEmitter
 * through InitElementType and then calls the base Emit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmallFireballExplosion : ParticleEffect
{
    Dictionary<ElementType, ParticleSystem> elementParticleSys;

    public override void Awake()
    {
        base.Awake();

        elementParticleSys = new Dictionary<ElementType, ParticleSystem>();
        elementParticleSys[ElementType.Neutral] = transform.Find("PurpleExplosion/FirePrimaryBlast").GetComponent<ParticleSystem>();
        elementParticleSys[ElementType.Fire] = transform.Find("RedExplosion/FirePrimaryBlast").GetComponent<ParticleSystem>();
    }

    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null,
    Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, ElementType element = ElementType.Neutral)
    {
        InitElementType(element);
        Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    }

    /// <summary>
    /// Any element without its own entry falls back to the Neutral system. The chosen emitter stays
    /// in place for later plain Emit calls until it is switched again.
    /// </summary>
    public void InitElementType(ElementType element)
    {
        if (elementParticleSys.ContainsKey(element))
            effectEmitter = elementParticleSys[element];
        else
            effectEmitter = elementParticleSys[ElementType.Neutral];
    }
}
