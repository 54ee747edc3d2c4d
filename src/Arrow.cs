using UnityEngine;

/// <summary>
/// Wind arrow of the bow's chain shot: a plain projectile that sparks against walls.
/// </summary>
public class Arrow : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Arrow.prefab")); }
	}

	public override void HandleWallCollision(Collider2D other)
	{
		PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector), 0, null, null);
		SoundManager.PlayAudioWithDistance("WindArrowEnd", transform.position);
		base.HandleWallCollision(other);
	}
}
