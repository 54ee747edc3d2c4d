/*
 * Runs a short-lived lightning melee strike. On Start it draws a lightning line between the start
 * and end transforms. The attack collider is switched off on the second physics step. The first
 * collision reported can spawn a lightning burst at the struck collider. When empowered, that
 * burst is a circular attack, and each hit it reports runs CreateChain, which reads the
 * collisionLocation stored by CheckCollision.
 */
using UnityEngine;
using Chaos;

public class BoltRail : MeleeAttackObject {

    [HideInInspector] public bool isEmpowered;

    [HideInInspector] public bool addLightningBurst;
    public Transform start;
    public Transform end;

    Vector2 collisionLocation = Vector2.zero;

    [HideInInspector] public string category;
    [HideInInspector] public string burstSkillID;

    static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/BoltRailBasic.prefab"));
        }
    }

    public override void Start () {
        PoolManager.GetPoolItem<SectionedTrailEmitter> ("LightningLine").Emit (
            start.position,
            end.position,
            -1,
            false,
            -1f,
            true
        );

        // The hit effect sits half a unit from start along the normalized start-to-end direction;
        // with start (0,0) and end (4,0), it emits 4 particles at (0.5,0).
        PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect").Emit (
            4,
            start.position + ((end.position - start.position).normalized * 0.5f),
            LightningAuraEffect.SmallAuraOverride
        );
    }

    bool firstFrame = true;
    bool colliderActive = true;

    public void FixedUpdate () {
        // The first FixedUpdate is skipped so the collider stays enabled for one physics step and
        // can register overlaps; the second call turns it off, and colliderActive keeps that from
        // repeating.
        if (firstFrame) {
            firstFrame = false;
            return;
        }

        if (colliderActive) {
            colliderActive = false;
            attackCollider.enabled = false;
        }
    }

    public override void CheckCollision (Collider2D col) {
        // Only the first collision is handled, and the flag is set even when addLightningBurst is
        // false and nothing is spawned.
        if (collisionOccurred) {
            return;
        }

        collisionOccurred = true;

        if (addLightningBurst) {
            CameraController.ShakeCamera (0.3f);

            collisionLocation = col.transform.position;

            if (isEmpowered) {
                Attack newBurst = Globals.ChaosInst<Attack>(Attack.CirclePrefab, this.transform, collisionLocation);
                newBurst.GetComponent<CircleCollider2D>().radius = 2.5f;
                newBurst.SetAttackInfo (category, burstSkillID, 2);
                // Removing before adding keeps CreateChain subscribed only once on this burst.
                newBurst.attackCollisionEventHandlers -= CreateChain;
                newBurst.attackCollisionEventHandlers += CreateChain;
            } else {

                // create a much smaller lightning burst
                LightningBurst.CreateBurst (
                    collisionLocation,
                    category,
                    burstSkillID,
                    1
                    , 1.5f
                );
            }
        }
    }

    /// <summary>
    /// Runs for each collider the empowered burst reports and ignores a null collider.
    /// </summary>
    private void CreateChain (Collider2D givenCol) {
        if (givenCol != null) {
            // create chain to col
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit (
                collisionLocation,
                givenCol.transform.position,
                -1,
                false,
                -1f,
                true
            );

            // actually create a lightning burst over it
            LightningBurst.CreateBurst (
                givenCol.transform.position,
                "", "", 1, 1f
            );
        }
    }
}
