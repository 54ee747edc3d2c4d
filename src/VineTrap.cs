/*
 * Runs a vine trap that grabs the first entity its child attack reports. Start subscribes to that
 * attack's entity collision event. The handler either ends the vine, when the entity has no health
 * or ignores grabs, or plays Grab and stores the entity and the vine's position. Update then pulls
 * the entity back to that spot every frame. An optional lifetime stopwatch and DestroyVine both
 * end the vine through markedForDestroy, so its teardown runs once.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class VineTrap : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab from the bundle on first access and caches it in the static field,
            // so later reads reuse the same reference.
            return prefab ?? (
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VineTrap.prefab"));
        }
    }
    /// <summary>
    /// Only read in Start and only when useLifeTime is set, so both have to be assigned before
    /// Start runs.
    /// </summary>
    [HideInInspector] public float lifeTime = 2f;

    private Animator anim;
    [HideInInspector] public Attack attack;

    /// <summary>
    /// Stays Vector3.zero until a grab happens, and MoveRootedEntity does nothing while it is zero.
    /// </summary>
    private Vector3 movePos;
    private Entity rootedEntity;

    /// <summary>
    /// Set to -1 until the first idle timer starts.
    /// </summary>
    private int idleStopwatchID = -1;
    private bool spawnAnimPlayed = false;

    // life
    [HideInInspector] public bool useLifeTime = false;
    private int lifeStopwatchID;
    [HideInInspector] public bool markedForDestroy = false;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = GetComponentInChildren<Attack>();
        movePos = Vector3.zero;
    }

    private void Start()
    {
        attack.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(EntityEventHandler);

        // The lifetime stopwatch is started only here.
        if (useLifeTime)
            lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
    }

    private void Update()
    {
        if (useLifeTime && ChaosStopwatch.Check(lifeStopwatchID))
        {
            // Cleared so the expired stopwatch is acted on only once.
            useLifeTime = false;
            DestroyVine();
        }

        if (!markedForDestroy && anim.AnimPlayed())
        {
            // The first time the animation check passes, and again each time the previous random
            // 0.75 to 1.5 second timer expires, a new idle timer is started.
            if (!spawnAnimPlayed || ChaosStopwatch.Check(idleStopwatchID))
            {
                spawnAnimPlayed = true;
                idleStopwatchID = ChaosStopwatch.Begin(Random.Range(0.75f, 1.5f));
            }
        }

        if (rootedEntity != null)
            MoveRootedEntity();
    }

    private void EntityEventHandler(Entity otherEntity)
    {
        if (otherEntity != null)
        {
            // The attack is disabled as soon as a non-null entity is reported, whichever branch
            // follows.
            attack.enabled = false;

            if (otherEntity.health == null || otherEntity.health.ignoreGrab)
                DestroyVine();
            else
            {
                anim.Play("Grab");
                rootedEntity = otherEntity;
                movePos = transform.position;

                SoundManager.PlayAudioWithDistance("VineWhip", transform.position);
            }
        }
    }

    private void MoveRootedEntity()
    {
        // Moves the body only when it has drifted more than 0.15 units from the anchor, so small
        // offsets are left alone.
        if (rootedEntity != null && movePos != Vector3.zero && Vector3.Distance(rootedEntity.transform.position, movePos) > 0.15f)
            rootedEntity.rigidbody2D.MovePosition(movePos);
    }

    public void EmitSpawnEffect()
    {
        // Skipped once the vine is being destroyed; otherwise emits two small debris particles at
        // the vine.
        if (!markedForDestroy)
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Default, particleCount: 2, position: transform.position, overrides: RockDebrisEmitter.SmallCircleExplosionOverride, sortYOffset: -2f);
    }


    public void DestroyVine()
    {
        // Guarded so the Dead animation and end sound play once. rootedEntity is not cleared here,
        // so a grabbed entity keeps being pinned.
        if (markedForDestroy)
            return;

        markedForDestroy = true;
        if (anim != null)
            anim.Play("Dead");
        SoundManager.PlayAudioWithDistance("VineWaveEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }
}
