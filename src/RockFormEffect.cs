using UnityEngine;

/// <summary>
/// Rocks gathering into a shape (Effects/RockFormEffect.prefab, pooled as a ParticleEffect).
/// </summary>
public class RockFormEffect : ParticleEffect
{
	private static ParticleSystemOverride _medSettings;
	public static ParticleSystemOverride MedSettings => _medSettings ??= new ParticleSystemOverride
	{
		radius = 0.75f,
		startLifetime = 0.35f
	};
}
