using UnityEngine;

/// <summary>
/// Partial particle-system settings for ParticleSystemExtension.ApplyOverrides: the nullable twin of
/// Chaos.ParticleSystemExtensions.ParticleSystemSnapshot. A null field means "not provided", so that
/// setting keeps its current value.
/// </summary>
public class ParticleSystemOverride
{
	public Vector3? position;
	public Vector3? localEulerAngles;
	public float? startRotation;
	public Vector3? startRotation3D;
	public Color? startColor;
	public float? startLifetime;
	public float? startSize;
	public float? startSpeed;
	public float? radius;
	public Vector3? boxThickness;
	public float? angle;
	public Vector3? localScale;
	public float? emissionRate;
	public bool? loop;
	public string sortingLayer;
	public int? sortingOrder;
	public ParticleSystemSimulationSpace? simulationSpace;
}
