/*
 * Runs one falling meteor. Awake caches the child attack box, collider and sprite, and Start can
 * draw a casting circle the size of the blast. DropMeteor starts a fall animation, and Explode
 * plays the impact effects and switches the hit collider on. FixedUpdate turns that collider off
 * again one physics step later, and Update spawns a meteor ring once the falling sprite gets low
 * enough. MeteorWave writes useCastCircle, castColor and forceAnimDirection on each strike.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class MeteorStrike : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MeteorStrike.prefab")); }
    }

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attackBox;
    [HideInInspector]
    public bool useCastCircle = true;
    [HideInInspector]
    public Color? castColor = null;

    AudioSource meteorAudioSource = null;
    CircleCollider2D attackCollider;
    SpriteRenderer meteorSprite;
    bool hitApplied, exploded;

    static GameObject meteorRingPrefab;
    [HideInInspector]
    public bool spawnedMeteorRing = false;

    string[] animationNames = { "Drop", "DropLeft", "DropRight" };
    float explosionScale = 1.5f;

    [HideInInspector]
    public string forceAnimDirection = string.Empty;

    CastingCircle castingCircle = null;

    void Awake() {
        anim = GetComponent<Animator>();
        // Awake restores these defaults, so a caller's useCastCircle only affects the circle if it
        // is written after Awake and before Start.
        useCastCircle = true;
        spawnedMeteorRing = false;

        attackCollider = transform.Find("MeteorAttackBox").gameObject.GetComponent<CircleCollider2D>();
        attackBox = transform.Find("MeteorAttackBox").GetComponent<Attack>();
        meteorSprite = transform.Find("MeteorSprite").GetComponent<SpriteRenderer>();

        if (meteorRingPrefab == null)
            meteorRingPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MeteorRing.prefab");
    }

    void Start() {
        if (useCastCircle) {
            // The circle size is the world radius of the blast: a localScale.x of 2 and a collider
            // radius of 1.5 give a unitSizeX of 3.
            castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false,
                unitSizeX: (transform.localScale.x * (attackBox.collider as CircleCollider2D).radius), color: castColor);
        }
    }

    public void DropMeteor() {
        anim.speed = 1f;
        // An empty forceAnimDirection picks one of the three drop animations at random.
        anim.Play(forceAnimDirection != string.Empty ? forceAnimDirection : animationNames.GetRandomValue());
    }

    public void Explode() {
        exploded = true;

        if ((meteorAudioSource != null) && (meteorAudioSource.isPlaying))
            meteorAudioSource.Stop();

        SoundManager.PlayAudioWithDistance("MeteorExplosion", transform.position, overridePitch: SoundManager.StandardPitchRange);

        // make meteor over the top
        meteorSprite.sortingLayerName = "Actor";

        // shake the camera
        CameraController.ShakeCamera(1f);

        // spawn an explosion effect
        PoolManager.GetPoolItem<FireExplosionEffect>().EmitSingle(100, transform.position);

        // The collider stays on only until FixedUpdate turns it off, giving a hit window of about
        // one physics step.
        attackCollider.enabled = true;

        if (castingCircle != null)
            castingCircle.Reset(false);
    }

    public void PlayMeteorAudio() {
        meteorAudioSource = SoundManager.PlayAudioWithDistance("MeteorLoop", originTrans: transform, loop: true);
    }

    public void Update() {
        if (!spawnedMeteorRing) {
            // This runs once per meteor, on the first frame the sprite's local height is 6 or
            // lower; the ring is parented beside the meteor, not under it.
            if (meteorSprite.transform.localPosition.y <= 6f) {
                spawnedMeteorRing = true;
                Instantiate(meteorRingPrefab, meteorSprite.transform.position, Quaternion.identity, transform.parent);
            }
        }
    }

    public void FixedUpdate() {
        if (attackCollider.enabled) {
            // The first physics step that sees the collider enabled only records it; the next one
            // disables it, so overlaps get one step to register.
            if (!hitApplied)
                hitApplied = true;
            else
                attackCollider.enabled = false;
        }
    }
}
