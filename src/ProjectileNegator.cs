/*
 * Makes a negate area that can shadow an attack's collider. Enable switches on the
 * NegateProjectiles script and, when given an attack, caches that attack's circle or box collider
 * and starts tracking. From then on, Update copies the tracked collider's size, position, offset
 * and enabled state onto the matching negate collider every frame. Disable turns the colliders and
 * script off and, when destroyOnDisable is set, destroys the object.
 */
using UnityEngine;

public class ProjectileNegator : MonoBehaviour {
    static GameObject _prefab;
    public static GameObject Prefab {
        get {
            if (_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ProjectileNegator.prefab");
            }
            return _prefab;
        }
    }

    bool enabled = false;
    bool destroyOnDisable = true;

    public CircleCollider2D negateCircleCollider2D;
    public BoxCollider2D negateBoxCollider2D;
    public NegateProjectiles negateScript;

    public bool trackingAttack = false;
    public Attack mimicAttack;
    CircleCollider2D atkCircleCollider;
    BoxCollider2D atkBoxCollider;

    public void Disable() {
        negateCircleCollider2D.enabled = false;
        negateBoxCollider2D.enabled = false;
        negateScript.enabled = false;

        enabled = false;
        trackingAttack = false;

        if (destroyOnDisable) {
            Destroy(gameObject);
        }
    }

    public void Update() {
        if (trackingAttack) {
            MimicAttack();
        }
    }

    public void MimicAttack() {
        // A destroyed Unity object compares equal to null, so losing the attack ends tracking
        // through Disable.
        if (mimicAttack == null) {
            if (trackingAttack)
                Disable();

            return;
        }
        if (atkCircleCollider != null) {
            negateCircleCollider2D.radius = atkCircleCollider.radius;
            negateCircleCollider2D.transform.position = atkCircleCollider.transform.position;
            negateCircleCollider2D.offset = atkCircleCollider.offset;
            negateCircleCollider2D.enabled = atkCircleCollider.enabled;
        }
        if (atkBoxCollider != null) {
            negateBoxCollider2D.size = atkBoxCollider.size;
            negateBoxCollider2D.transform.position = atkBoxCollider.transform.position;
            negateBoxCollider2D.offset = atkBoxCollider.offset;
            negateBoxCollider2D.enabled = atkBoxCollider.enabled;
        }
    }

    public void Enable(Attack attack = null) {
        negateScript.enabled = true;

        // Without an attack only the script is enabled; the negate colliders keep their current
        // size and state.
        if (attack == null) {
            return;
        }

        mimicAttack = attack;
        trackingAttack = true;

        if (mimicAttack.collider is CircleCollider2D)
            atkCircleCollider = (CircleCollider2D)mimicAttack.collider;

        if (mimicAttack.collider is BoxCollider2D)
            atkBoxCollider = (BoxCollider2D)mimicAttack.collider;
    }
}
