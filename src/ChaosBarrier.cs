/*
 * Shows a shield bubble over a Health component and breaks it once that Health's shield value
 * reaches zero or the Health is gone. Initialize has to supply the transform to follow, the Health
 * and an optional FinalBoss before Start runs; otherwise Start breaks the shield at once. While it
 * is up, the bubble copies the followed position every LateUpdate and flashes its child sprites on
 * each damage event. Breaking it unsubscribes from damage, emits glass shards, plays "Break" and,
 * when a boss is set, turns off the boss's shield hurt box and moves the boss into its hurt state.
 */
using UnityEngine;
using System.Collections;
using Chaos;

public class ChaosBarrier : MonoBehaviour
{
    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get
        {
            // Loaded from the bundle on first access and cached in a static field, so every
            // barrier shares one prefab reference.
            if (prefab == null) { prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/ChaosBarrier.prefab"); }
            return prefab;
        }
    }

    private SpriteRenderer[] spriteRenderers;
    /// <summary>
    /// Static, so all barriers share one override, which the first Awake builds.
    /// </summary>
    private static ParticleSystemOverride pSysOverride;
    public Animator anim;
    private Health health;
    private Transform followTrans;
    private FinalBoss finalBoss;
    private bool destroyQueued;
    /// <summary>
    /// A single wait object that every Flash call reuses, so no new one is allocated per hit.
    /// </summary>
    private WaitForSeconds waitForFlashDelay = new WaitForSeconds(0.1f);

    private void Awake()
    {
        anim = GetComponent<Animator>();

        if (pSysOverride == null)
        {
            pSysOverride = new ParticleSystemOverride()
            {
                startColor = new Color(0.72941f, 0.56863f, 0.76471f, 0.75f),
                startLifetime = 0.66f,
                radius = 2f
            };
        }

        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    }

    private void Start()
    {
        // Only Initialize sets health, so without that call the barrier breaks immediately and
        // never subscribes to damage events.
        if (health == null) { BreakShield(); return; }
        health.takeDamageEventHandlers += DamageEventHandler;
        SoundManager.PlayAudioWithDistance("ChaosBarrier", transform.position);
    }

    private void Update()
    {
        // Once the barrier is broken, Update stops polling the shield value.
        if (destroyQueued) { return; }
        if (health == null || health.CurrentShieldValue <= 0f) { BreakShield(); }
    }

    private void LateUpdate()
    {
        if (followTrans != null)
        { transform.position = followTrans.position; }
    }

    private void BreakShield()
    {
        // The guard makes a second call do nothing, so shards, the animation and the boss state
        // change happen only once.
        if (destroyQueued) { return; }
        if (health != null)
        { health.takeDamageEventHandlers -= DamageEventHandler; }

        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(40, transform.position + new Vector3(0f, 1.25f, 0f), pSysOverride);
        anim.Play("Break", -1, 0f);
        destroyQueued = true;

        if (finalBoss != null)
        {
            finalBoss.ToggleShieldHurtBox(false);
            // The boss goes to its hurt state only if its current state name does not already
            // contain "Hurt", so a hurt state is not queued twice.
            if (!finalBoss.fsm.currentStateName.Contains("Hurt"))
            { finalBoss.fsm.QueueChangeState(finalBoss.bossHurtState.name); }
        }
    }

    private void OnDestroy()
    {
        // A barrier destroyed before it breaks still unsubscribes here; removing a delegate that
        // is not subscribed has no effect.
        if (health != null) { health.takeDamageEventHandlers -= DamageEventHandler; }
    }

    private void DamageEventHandler(AttackInfo attackInfo, Entity attackEntity)
    {
        if (destroyQueued) { return; }
        StartCoroutine(Flash());
    }

    public void Initialize(Transform givenTrans, Health givenHealth, FinalBoss finalBoss)
    {
        this.followTrans = givenTrans;
        this.health = givenHealth;
        this.finalBoss = finalBoss;
    }

    public IEnumerator Flash()
    {
        if (spriteRenderers.Length == 0) { yield break; }
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] == null) { continue; }
            // Renderer.material gives each renderer its own material instance, so the flash
            // affects only this barrier's sprites.
            spriteRenderers[i].material.SetFloat("_FlashAmount", 0.35f);
        }
        yield return waitForFlashDelay;
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] == null) { continue; }
            spriteRenderers[i].material.SetFloat("_FlashAmount", 0f);
        }
    }
}
