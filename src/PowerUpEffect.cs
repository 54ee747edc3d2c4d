using UnityEngine;

/// <summary>
/// Coloured aura that follows a caster while it powers up a skill (Effects/PowerUpEffect.prefab).
/// </summary>
public class PowerUpEffect : ParticleEffect
{
	private ParticleSystemOverride colorOverride = new ParticleSystemOverride();

	public void Activate(Transform followTarget, Color color)
	{
		colorOverride.startColor = color;
		Play(null, followTarget != null ? followTarget.position : (Vector3?)null, colorOverride, null, followTarget);
		// ends by itself if the caster goes away
		reqFollowTrans = followTarget != null;
	}

	public void Deactivate()
	{
		Stop();
	}
}
