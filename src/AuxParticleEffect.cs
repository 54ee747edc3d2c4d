using System;
using UnityEngine;

/// <summary>
/// A second pooled effect that a ParticleEffect fires along with each of its bursts: the named
/// effect emits with these settings at the burst position plus positionOffset.
/// </summary>
[Serializable]
public class AuxParticleEffect
{
	public string effectName;
	public int? particleCount;
	public Vector3? position;
	public ParticleSystemOverride overrides;
	public Vector3? localEulerAngles;
	public float delayTime;
	public float? sortYOffset;
	public Vector3 positionOffset;
	public Transform followTransform;

	public AuxParticleEffect(string effectName, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Vector3? positionOffset = null, Transform followTransform = null)
	{
		this.effectName = effectName;
		this.particleCount = particleCount;
		this.position = position;
		this.overrides = overrides;
		this.localEulerAngles = localEulerAngles;
		this.delayTime = delayTime;
		this.sortYOffset = sortYOffset;
		this.positionOffset = positionOffset ?? Vector3.zero;
		this.followTransform = followTransform;
	}
}
