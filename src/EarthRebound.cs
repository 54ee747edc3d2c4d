/*
 * Spawns an earth projectile that rides along a followed transform, sticks to the first entity its
 * child attack hits, and then either detonates into an earth burst or crumbles away. Awake wires
 * OnTargetHit to the child attack, and LateUpdate repositions the object each frame and decides
 * when it expires. Detonate and Crumble both end in Crumble, which the destroyQueued flag lets run
 * only once.
 */
using UnityEngine;
using System;
using Chaos;

public class EarthRebound : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/EarthRebound.prefab"));
        }
    }

    SpriteRenderer spriteRenderer;
    ParticleSystem earthPartSys;

    [HideInInspector] public Attack attack;
    [HideInInspector] public bool targetHit;

    public Transform followTrans;
    public Vector3 followOffset;

    Vector3 followStart = Vector3.zero;

    public ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch (1f);
    ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch (2.5f);

    bool destroyQueued;

    private void Awake () {
        attack = transform.Find ("Attack").GetComponent<Attack> ();
        attack.entityCollisionEventHandlers += OnTargetHit;

        spriteRenderer = transform.Find ("Sprite").GetComponent<SpriteRenderer> ();
        earthPartSys = transform.Find ("EarthPartSys").GetComponent<ParticleSystem> ();
    }

    private void Start () {
        lifeStopwatch.IsRunning = true;

        SoundManager.PlayAudioWithDistance ("EarthDust", transform.position, overridePitch: UnityEngine.Random.Range (0.875f, 1.125f));
    }

    private void LateUpdate () {
        if (destroyQueued) {
            return;
        }

        if (followTrans == null) {
            Crumble ();
        } else {
            // The offset blends from followStart (zero) toward followOffset by the lerp
            // stopwatch's progress, which Vector3.Lerp clamps to 0..1; at 50% with an offset of
            // (1,0), the object sits half a unit right of the followed transform.
            transform.position = followTrans.position + Vector3.Lerp (followStart, followOffset, lerpStopwatch.TimePercentage);
        }

        // It expires once the life stopwatch (built with 2.5) stops, or once the lerp stopwatch
        // stops while nothing has been hit.
        if (!lifeStopwatch.IsRunning || (!targetHit && !lerpStopwatch.IsRunning)) {
            Crumble ();
        }
    }

    private void OnTargetHit (Entity givenEntity) {
        if (targetHit || givenEntity == null) {
            return;
        }

        targetHit = true;
        // targetHit is set before the lerp stopwatch stops, so LateUpdate's early-expiry check,
        // which needs targetHit false, does not fire; after this only the life stopwatch or a lost
        // follow target ends the object.
        lerpStopwatch.IsRunning = false;

        followTrans = givenEntity.hurtBoxTransform;
        followOffset = UnityEngine.Random.insideUnitCircle * 0.35f;

        attack.gameObject.SetActive (false);
    }

    public void Detonate () {
        if (destroyQueued) {
            return;
        }

        EarthBurst.CreateBurst (
            followTrans.position - (Vector3)attack.knockbackOverwriteVector * 0.125f,
            attack.ChangeAttackInfoLevel (2), 2.5f
        );

        SoundManager.PlayAudioWithDistance ("EarthExplosionShort", transform.position, null, 24f, -1f, UnityEngine.Random.Range (0.85f, 0.95f));

        Crumble ();
    }

    public void Crumble () {
        if (destroyQueued) {
            return;
        }

        destroyQueued = true;
        attack.gameObject.SetActive (false);
        spriteRenderer.enabled = false;

        earthPartSys.Emit (10);
        earthPartSys.Stop ();

        SoundManager.PlayAudioWithDistance ("EarthPebble", transform.position);

        // The half-second delay lets the ten emitted particles remain visible after the sprite is
        // hidden.
        Destroy (gameObject, 0.5f);
    }
}
