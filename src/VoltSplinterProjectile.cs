/*
 * Runs a projectile that orbits followTrans until it hits something, then ricochets toward the
 * nearest untouched target until ricochetAmount is reached. When no next target is found it homes
 * back toward followTrans and orbits again once inside the orbit radius. The spin sound lives in a
 * static AudioSource shared by every instance; it is restarted while orbiting and stopped on
 * reset.
 */
using UnityEngine;

public class VoltSplinterProjectile : Projectile {
    public Transform followTrans;
    public bool clockwiseOrbit = true;

    private float orbitRadiusSquared;
    private Vector2 distanceVector;
    private bool isOrbiting;
    private static GameObject prefab;
    public Movement movement;
    private bool targetHit;
    /// <summary>
    /// Static, so all instances share one source; PlayIfNotPlaying receives and returns it so it is
    /// reused rather than stacked.
    /// </summary>
    private static AudioSource spinAudio;
    public Transform trailTrans;

    public static GameObject Prefab {
        get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/VoltSplinterProjectile.prefab"); }
    }

    public override void Awake() {
        base.Awake();

        movement = GetComponent<Movement>();
    }

    public override void Start() {
        base.Start();

        if (followTrans != null) {
            // Starts the orbit at the angle of the current offset from the followed transform.
            movement.InitOrbitAngle((transform.position - followTrans.position).normalized, clockwiseOrbit);
            PlaySpinAudio();
        }

        // Squared radius lets FixedUpdate compare with SqrMagnitude and skip a square root.
        orbitRadiusSquared = movement.orbitRadius * movement.orbitRadius;
        isOrbiting = true;
    }

    public override void FixedUpdate() {
        // After a hit, the base class flies the projectile straight along moveVector.
        if (targetHit) {
            base.FixedUpdate();
        } else if (followTrans != null) {
            if (isOrbiting) {
                movement.OrbitTarget(followTrans.position, false);
                PlaySpinAudio();
            } else {
                distanceVector = followTrans.position - transform.position;
                // Outside the orbit radius the projectile moves straight toward the followed
                // transform; once inside, it switches back to orbiting.
                if (distanceVector.SqrMagnitude() > orbitRadiusSquared) {
                    movement.moveVector = distanceVector.normalized;
                    movement.MoveToMoveVector(0f, false);
                } else {
                    isOrbiting = true;
                    // Resumes orbiting from the follower-to-projectile direction, and always
                    // clockwise whatever clockwiseOrbit holds.
                    movement.InitOrbitAngle(-distanceVector.normalized, true);
                }
            }
        }

        // Trail faces the orbit tangent while orbiting, the ricochet direction after a hit, and
        // the homing direction otherwise.
        trailTrans.localEulerAngles = Globals.GetRotationVector(isOrbiting ? movement.orbitVector.GetPerpendicular(true) : targetHit ? moveVector : movement.moveVector);
    }

    public override void HandleCollision(Collider2D other) {
        // Only colliders that have a parent and are not the projectile's own parent object count
        // as hits.
        if (other.transform.parent != null && !IsParentObject(other.gameObject)) {
            targetHit = true;
            isOrbiting = false;
            if (impactAudioID != string.Empty) {
                SoundManager.PlayAudioWithDistance(impactAudioID, transform.position);
            }

            ricochetCounter++;

            // Ends the projectile when the ricochet budget is used up or it deals no damage; with
            // ricochetAmount 3 the third hit resets it.
            if (ricochetCounter >= ricochetAmount || calculatedDamage == 0) {
                ResetProjectile();
                return;
            }

            // Excludes the target just hit from the next closest-target search.
            targetsHitList.Add(other.transform.parent.gameObject);
            nextTargetInfo = Entity.GetClosestTarget(targetGroup, transform.position, ricochetRadius, false, targetsHitList, null, true, ChaosCollisions.layerUpperWallAndObst);

            if (nextTargetInfo == null) {
                // With no target in range the hit list is cleared and the projectile falls into
                // the homing branch, since isOrbiting is already false.
                targetHit = false;
                targetsHitList.Clear();
            } else {
                // Each ricochet gets a full flyTime again.
                ChaosStopwatch.Refresh(flyStopwatchID, flyTime);
                moveVector = (nextTargetInfo.hurtBoxPosition - transform.position).normalized;
                attackBox.atkInfo.knockbackOverwrite = true;
                // Knockback is forced along the new flight direction.
                attackBox.knockbackOverwriteVector = moveVector;
                isPointedAtMoveVector = false;
            }
        }
    }

    public override void ResetProjectile() {
        base.ResetProjectile();

        if (spinAudio != null) {
            spinAudio.Stop();
        }

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, transform.position);
    }

    private void PlaySpinAudio() {
        spinAudio = SoundManager.PlayIfNotPlaying("LightningPinball", spinAudio, followTrans);
    }
}
