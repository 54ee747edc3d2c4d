/*
 * A bouncing water projectile whose motion is driven by its rigidbody velocity. Start launches it
 * along moveVector at moveSpeed. Each entity hit raises a ricochet count, and when the count
 * reaches ricochetAmount the flight stopwatch is stopped. Until then it retargets the nearest
 * unhit entity within ricochetRadius, or reflects off the one it hit. Physics contacts drive the
 * splash, animation and sound in OnImpact, and LateUpdate keeps the knockback direction matched to
 * the current velocity.
 */
using System;
using UnityEngine;

public class WaterBounceProjectile : Projectile
{
    private static GameObject prefab;
    private Vector2 impactPoint;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get(@"Assets/Prefabs/Projectiles/WaterBounce.prefab"));
        }
    }

    public override void Start()
    {
        base.Start();
        rigidbody2D.velocity = moveVector * moveSpeed;
        // Range with int arguments yields 0 to 3, so the sprite starts at 0, 90, 180 or 270
        // degrees.
        transform.localEulerAngles = new Vector3(0, 0, 90 * UnityEngine.Random.Range(0, 4));
    }

    public override void HandleWallCollision(Collider2D other)
    {
        // Wall hits only emit a spark here; bouncing off walls comes from the physics collision.
        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, transform.position, transform.position);
    }

    public override void HandleCollision(Collider2D other)
    {
        // Colliders without a parent, and the projectile's own parent object, are ignored.
        if (other.transform.parent != null && !IsParentObject(other.gameObject))
        {
            if (impactAudioID != string.Empty)
            {
                SoundManager.PlayAudioWithDistance(impactAudioID, transform.position);
            }
            // A zero-damage projectile is flagged for reset on its first entity hit.
            if (calculatedDamage == 0)
            {
                flagForReset = true;
            }
            ricochetCounter++;
            // With ricochetAmount 3, the third counted hit stops the flight stopwatch instead of
            // retargeting.
            if (ricochetCounter >= ricochetAmount)
            {
                ChaosStopwatch.Stop(flyStopwatchID);
            }
            else
            {
                // Each hit target is recorded so GetClosestTarget skips it for the next bounce.
                targetsHitList.Add(other.transform.parent.gameObject);
                nextTargetInfo = Entity.GetClosestTarget(targetGroup, transform.position, ricochetRadius, false, targetsHitList, null, true, ChaosCollisions.layerUpperWallAndObst);
                if (nextTargetInfo == null)
                {
                    // With no unhit target in range, the list is cleared so earlier targets become
                    // eligible again. The velocity is then reflected about the normal from the hit
                    // collider to the projectile.
                    targetsHitList.Clear();
                    moveVector = Vector2.Reflect(rigidbody2D.velocity.normalized, (transform.position - other.transform.position).normalized);
                }
                else
                {
                    moveVector = (nextTargetInfo.hurtBoxPosition - transform.position).normalized;
                }
                rigidbody2D.velocity = moveVector * moveSpeed;
            }
        }
    }

    public void LateUpdate() 
    {
        attackBox.knockbackOverwriteVector = rigidbody2D.velocity.normalized;
    }

    private void OnImpact(Vector2 givenPosition, Vector2 givenVector)
    {
        // The splash sits 0.25 units back along the velocity and faces opposite the impact
        // direction.
        PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, givenPosition - (rigidbody2D.velocity.normalized * 0.25f), null, 
                                                                Globals.GetRotationVector(-givenVector));
        anim.Play("Bounce");
        SoundManager.PlayAudioWithDistance("ImpactWater", transform.position);
        transform.localEulerAngles = Globals.GetRotationVector(-givenVector);
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        // Only the first contact point is used; the impact direction runs from the projectile
        // toward it.
        impactPoint = col.contacts[0].point;
        OnImpact(impactPoint, (impactPoint - (Vector2)transform.position).normalized);
    }

    public override bool OnReflect(Vector2 givenVec, float givenMod = 1)
    {
        if (!base.OnReflect(givenVec, givenMod))
        {
            return false;
        }
        // The base decides whether the reflect is allowed; velocity must then be reset, because
        // the rigidbody carries the motion.
        rigidbody2D.velocity = givenVec * moveSpeed;
        return true;
    }

    public override void ResetProjectile()
    {
        // Effects play before the base reset, while the position is still the impact point.
        PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
        SoundManager.PlayAudioWithDistance("WaterExplode", transform.position);
        base.ResetProjectile();
    }

    public void DisableAllColliders()
    {
        Collider2D[] arr = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D item in arr)
        {
            item.enabled = false;
        }
    }
}
