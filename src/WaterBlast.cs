/*
 * Runs a water effect that ends in one of two ways, each at most once. Blast raises the attack
 * level and plays Blast. If Blast has not been called when the 3-second life stopwatch stops
 * running, Update calls Dissipate, which plays Dissipate and sprays water drops. Both schedule
 * destruction one second later.
 */
using Chaos;
using UnityEngine;

public class WaterBlast : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaterBlast.prefab"));
        }
    }

    private Animator anim;
    private SpriteRenderer spriteRenderer;

    public Attack attack;

    public bool destroyQueued = false;

    public int blastSkillLevel = 2;

    /// <summary>
    /// Started in Start by setting IsRunning; Update reads IsRunning false as the end of the
    /// lifetime.
    /// </summary>
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(3f);

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        lifeStopwatch.IsRunning = true;

        SoundManager.PlayAudioWithDistance("AquaPrisonImpact", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    private void Update()
    {
        if (!destroyQueued && !lifeStopwatch.IsRunning)
            Dissipate();
    }

    public void Blast()
    {
        if (destroyQueued)
            return;

        // Setting this first stops Dissipate, or a second Blast, from also running.
        destroyQueued = true;

        Destroy(gameObject, 1f);
        anim.Play("Blast");
        attack.ChangeAttackInfoLevel(blastSkillLevel);
        SoundManager.PlayAudioWithDistance("DelugeBomb", transform.position, overridePitch: SoundManager.StandardPitchRange);

    }

    public void Dissipate()
    {
        if (destroyQueued)
            return;

        destroyQueued = true;

        Destroy(gameObject, 1f);
        anim.Play("Dissipate");

        WaterDropEmitter.EmitCircle(position: transform.position, particleCount: 2, circlePointCount: 18, radius: 1.25f);
    }
}
