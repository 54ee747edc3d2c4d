/*
 * Arrow that waits in place until SpeedUp launches it at five times its speed and enables its
 * attack collider, optionally drawing a wind trail. CancelProjectile removes it only if it was
 * never launched. A wall hit spawns an impact effect turned along its travel direction.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class MultiShotArrow : Projectile
{
	new public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/MultiShotArrow.prefab"));
		}
	}
	private static GameObject prefab;
	
	public bool spawnTrail;
	private Collider2D atkCollider;
	private bool destroyQueued;
	private bool isReleased;
	
	public override void Awake()
	{
		base.Awake();
		
		atkCollider = attackBox.GetComponent<Collider2D>();
	}
	
	public override void HandleWallCollision(Collider2D other)
	{
		PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector), 0, null, null);
		base.HandleWallCollision(other);
	}
	
	public void CancelProjectile(){
		if (!isReleased)
			ResetProjectile();
	}
	
	public void SpeedUp()
	{
		isReleased = true;
		moveSpeed *= 5f;
		atkCollider.enabled = true;
		if (spawnTrail) {
			SectionedTrailEmitter temp = PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail");
			// The trail runs from one moveVector behind the arrow to three ahead.
			temp.Emit((Vector2)transform.position - moveVector, (Vector2)transform.position + moveVector * 3f);
		}
	}
}
