/*
 * Runs a wall column that bursts 50 rock particles when created. It is removed once a trigger
 * collider whose GameObject name equals destroyOnGameObjectName enters it. CallDestroy emits
 * again, plays a rumble and hides the sprite and collider at once. Update then destroys the object
 * when the destroyDelay (1 s) stopwatch expires.
 */
using UnityEngine;

public class WallWaveColumn : MonoBehaviour
{
    public string destroyOnGameObjectName = "WallDestroyer";

    private ParticleSystem rockEmitter;

    private SpriteRenderer sprite;
    private Collider2D wallCollider;

    private float destroyDelay = 1f;

    private bool destroyQueued = false;
    private int delayStopwatchID;

    private void Awake()
    {
        rockEmitter = transform.Find("RockEmitter").GetComponent<ParticleSystem>();
        rockEmitter.Emit(50);

        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        wallCollider = transform.Find("WallCollider").GetComponent<Collider2D>();

        destroyQueued = false;
    }

    private void Update()
    {
        if (destroyQueued && ChaosStopwatch.Check(delayStopwatchID))
            Destroy(gameObject);
    }

    private void CallDestroy()
    {
        rockEmitter.Emit(50);
        SoundManager.PlayAudioWithDistance("Rumble", transform.position);

        sprite.enabled = false;
        wallCollider.enabled = false;

        delayStopwatchID = ChaosStopwatch.Begin(destroyDelay);
        // Nothing stops a second matching trigger from calling this again, which starts a new
        // delay stopwatch.
        destroyQueued = true;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject != null && other.gameObject.name == destroyOnGameObjectName)
            CallDestroy();
    }
}
