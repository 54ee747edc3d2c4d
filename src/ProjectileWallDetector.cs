/*
 * A trigger that forwards wall contacts to its projectile's HandleWallCollision. It reacts to
 * colliders on the upper-wall layers unless the projectile goes through walls, and optionally to
 * objects tagged "Railing".
 */
using UnityEngine;

public class ProjectileWallDetector : MonoBehaviour
{
	public Projectile parentProjectile;
	public bool forceParentHandleWallCol;
	public bool collideWithRailings;

	[HideInInspector]
	public LayerMask collisionLayermask;

	// Unity Functions
	//================================================================================================

	private void Awake()
	{
		// Awake sets the mask from ChaosCollisions.layerUpperWall, so a value entered in the
		// inspector is replaced.
		collisionLayermask = ChaosCollisions.layerUpperWall;
	}

	private void Start()
	{
		if (parentProjectile == null)
		{
			// Falls back to the Projectile on the direct parent; when there is none,
			// OnTriggerEnter2D returns at once.
			parentProjectile = transform.parent.GetComponent<Projectile>();
		}
	}
	//================================================================================================

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (parentProjectile == null)
		{
			return;
		}

		// Check regular walls first
		if (((!parentProjectile.goThroughWalls || forceParentHandleWallCol) && (((1 << other.gameObject.layer) & collisionLayermask)) != 0) ||
			(collideWithRailings && other.gameObject.CompareTag("Railing")))
		{
			// The layer test checks bit other.layer of the mask. forceParentHandleWallCol passes
			// it even when goThroughWalls is on, and railings are handled whatever goThroughWalls
			// is.
			parentProjectile.HandleWallCollision(other);
		}
	}
}
