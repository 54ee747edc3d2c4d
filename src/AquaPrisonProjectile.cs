using UnityEngine;

/// <summary>
/// Water orb of Aqua Prison. It flies as a plain projectile (the prison itself comes from the
/// skill's root chance) and bursts into a ring of water drops where it ends.
/// </summary>
public class AquaPrisonProjectile : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AquaPrison.prefab")); }
	}

	public float splashRadius = 1.25f;

	public override void ResetProjectile()
	{
		WaterDropEmitter.EmitCircle(transform.position, 2, 18, splashRadius);
		SoundManager.PlayAudioWithDistance("AquaPrisonImpact", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

		base.ResetProjectile();
	}
}
