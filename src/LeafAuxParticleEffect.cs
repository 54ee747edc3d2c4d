/*
 * Serializable auxiliary particle effect that also stores a leaf color. The constructor passes
 * every other argument to the base constructor unchanged and keeps leafColor, which defaults to
 * green.
 */
using UnityEngine;
using System;

[Serializable]
public class LeafAuxParticleEffect : AuxParticleEffect
{
	public LeafEmitter.LeafColor leafColor;
	
	public LeafAuxParticleEffect(string effectName, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Vector3? positionOffset = null, Transform followTransform = null, LeafEmitter.LeafColor leafColor = LeafEmitter.LeafColor.Green) : 
	base(effectName, particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, positionOffset, followTransform)
	{
		this.leafColor = leafColor;
	}
}
