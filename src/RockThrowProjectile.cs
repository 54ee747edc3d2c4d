/*
 * A thrown rock that adds debris bursts and a dust sound at the spot where it resets. Extra debris
 * is emitted when SetSprite chose the large variant.
 */
using UnityEngine;

public class RockThrowProjectile : Projectile
{
	private bool isLarge = false;
	public Sprite[] spriteVars;

	/// <summary>
	/// Taken after base.ResetProjectile returns, the last position at which the effects are placed.
	/// </summary>
	private Vector2 resetPosition; // used for effects, can't just get it from base transform after reset was called.

	// ==============================================
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			// Loads the prefab from the bundle on first access and reuses the cached object after
			// that.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/RockThrowProjectile.prefab"));
		}
	}

	// ==============================================
	public override void ResetProjectile()
	{
		base.ResetProjectile();

		resetPosition = transform.position;
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(1, resetPosition);
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, resetPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
		SoundManager.PlayAudioWithDistance("EarthDust", resetPosition, null, 24f, -1, SoundManager.StandardPitchRange);

		// Large rocks add two more medium and two more small debris bursts.
		if (isLarge)
		{
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(2, resetPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, resetPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
		}
	}
	// ==============================================

	public void SetSprite(int spriteIndex = 0)
	{
		projectileSpriteRenderer.sprite = spriteVars[spriteIndex];
		// Only index 1 marks the rock as large; other indices leave isLarge unchanged, and nothing
		// here sets it back to false.
		if (spriteIndex == 1)
		{
			isLarge = true;
		}
	}
}
