/*
 * Turns a projectile into a lance that grabs entities it touches and drags them along. Caught
 * entities are dropped if they are more than inRangeDist away. On a wall hit it stops, pins and
 * damages everything it holds, then damages them again when it resets. Snow particles start only
 * once thrown is set, so an unthrown lance has no trail.
 */
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class IceLance : Projectile
{
	new public static GameObject Prefab 
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceLance.prefab")); }
	}
	private static GameObject prefab;
	private Entity tempEnt;
	private float inRangeDist = 3f;
	/// <summary>
	/// Entities currently held, filled by GrabTargetOnContact through the attack box collision
	/// event and cleared on reset.
	/// </summary>
	private List<Entity> hitList = new List<Entity>();
	private bool hitWall;
	public bool thrown;
	private Vector2 dragVector;
	private ParticleEffect snowEffect;

	public override void Start()
	{
		base.Start();
		attackBox.entityCollisionEventHandlers += GrabTargetOnContact;
		SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	public override void Update()
	{
		if (thrown && snowEffect == null) {
			snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
			snowEffect.reqFollowTrans = true;
			snowEffect.followTransform = transform;
			snowEffect.Play(40, null, null, lifeTime, null, null, 0, true);
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, transform.position, null, null, 0, null, null);
		}
		if (!hitWall) {
			// Held entities get the lance's own velocity, so they move with it instead of being
			// knocked away.
			dragVector = moveVector * moveSpeed;
			// Iterating backwards lets RemoveAt drop an entry without skipping the next one.
			for (int i = hitList.Count - 1; i >= 0; i--) {
				tempEnt = hitList[i];
				if (tempEnt == null || tempEnt.hurtBoxTransform == null || Vector2.Distance(tempEnt.hurtBoxTransform.position, transform.position) > inRangeDist) {
					hitList.RemoveAt(i);
					continue;
				}
				tempEnt.rigidbody2D.velocity = dragVector;
			}
		}
		base.Update();
	}

	/// <summary>
	/// Handled at most once. The knockback direction is saved before moveVector is zeroed, and the
	/// lance is pushed a quarter step further along its path. Held entities are stopped and
	/// damaged, then the attack box is switched off so nothing new is grabbed during the 0.35
	/// flight time left before it breaks.
	/// </summary>
	public override void HandleWallCollision(Collider2D other)
	{
		if (hitWall)
			return;
		hitWall = true;
		projectileLight.SetActive(false);
		attackBox.knockbackOverwriteVector = moveVector;
		transform.position += (Vector3)moveVector * 0.25f;
		moveVector = Vector2.zero;
		foreach (Entity hitEnt in hitList) {
			if (hitEnt == null) continue;
			hitEnt.rigidbody2D.velocity = Vector2.zero;
			hitEnt.health.TakeDamage(attackBox.GenerateAttackInfo(attackBox.statData, 2));
		}
		attackBox.gameObject.SetActive(false);
		flyTime = 0.35f;
		RefreshFlightTime();

		base.HandleWallCollision(other);
	}

	public override void ResetProjectile()
	{
		//Extra damage on break
		if (hitWall) {
			foreach (Entity hitEnt in hitList) {
				if (hitEnt == null) continue;
				hitEnt.rigidbody2D.velocity = Vector2.zero;
				hitEnt.health.TakeDamage(attackBox.GenerateAttackInfo(attackBox.statData, 3));
			}
		}
		if (snowEffect != null)
			snowEffect.Stop();
		base.ResetProjectile();
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position, null, null, 0, null, null);
		SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		hitList.Clear();
	}
	
	private void GrabTargetOnContact(Entity hitEntity)
	{
		// Accepts only new, non-null, dynamic-bodied, vulnerable entities that have health, and
		// never after a wall hit.
		if (hitWall || hitEntity == null || hitList.Contains(hitEntity) || hitEntity.rigidbody2D == null || hitEntity.rigidbody2D.bodyType != RigidbodyType2D.Dynamic || hitEntity.health == null || hitEntity.health.invulnerable) return;
		hitList.Add(hitEntity);
		// An entity that ignores grabs or knockback is still added, and the lance breaks at once,
		// so it takes the break damage instead of being dragged.
		if (hitEntity.health.ignoreGrab || hitEntity.health.IgnoreKnockback) {
			hitWall = true;
			ResetProjectile();
		}
	}
}
