/*
 * Runs a charged lightning nova: Start builds a ring of points around the spawn spot, shows an
 * optional casting circle and a looping lightning field, and plays crackle sounds at random gaps
 * while waiting. Callers raise currentCharge through AddCharge and then call Detonate, which
 * starts a repeating hit stopwatch whose count grows with the charge. Each FixedUpdate tick after
 * release then turns the attack collider on while the stopwatch runs, off with a burst of ring and
 * spoke trails when it is ready, and destroys the object when it is done. A full charge also
 * raises the attack level and adds a centre strike on each burst.
 */
using Chaos;
using UnityEngine;
using System.Collections.Generic;

public class ShockNova : MonoBehaviour
{
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockNova.prefab")); } }
    private static GameObject prefab;

    /// <summary>
    /// Ring radius in world units, scaled by empoweredScale in Start when empowered; for example 4
    /// becomes 5.
    /// </summary>
    [HideInInspector] public float shockRadius = 4;
    private float empoweredScale = 1.25f;

    [HideInInspector] public Attack attack;
    private Collider2D attackCollider;

    [HideInInspector] public bool isEmpowered = false;
    [HideInInspector] public int maxCharge = 10;
    [HideInInspector] public float castTime = 1;
    [HideInInspector] public int currentCharge = 0;
    private float LerpValue
    {
        get
        {
            return (float)currentCharge / (float)maxCharge;
        }
    }

    private static Color32 particleColor = new Color32(255, 255, 255, 204);
    private static Color32 particleColorInner = new Color32(255, 255, 255, 153);
    [HideInInspector] public Color castColor;
    private CastingCircle castingCircle;
    private ParticleEffect lightningField;

    /// <summary>
    /// Set by Detonate and read only after isReleased is true, so FixedUpdate never checks it
    /// before it is started.
    /// </summary>
    private int hitStopwatchID;

    [HideInInspector] public bool isReleased = false;
    private bool fullyCharged = false;
    public bool useCastingCircle = true;
    private float hitDelay = 0.1f;

    /// <summary>
    /// Number of points on the ring; Start raises it to 12 for an empowered nova, so a default nova
    /// has 8.
    /// </summary>
    private int totalPositions = 8;
    private Vector2 spawnPosition;
    private List<Vector2> circlePositionList = new List<Vector2>();
    private int nextIndex;
    [HideInInspector] public Vector2 trailSeedVec = Vector2.up;
    [HideInInspector] public bool useSparseTrail = false;
    [HideInInspector] public Vector3 centerStrikePosition;

    public bool playAudio = true;
    /// <summary>
    /// Starts at -1 so the first pre-release check in FixedUpdate can pass before any wait has been
    /// begun.
    /// </summary>
    private int effectStopwatchID = -1;

    void Awake()
    {
        // The nova's hit area lives on a child named AttackBox, so the prefab must contain it or
        // this lookup fails.
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCollider = attack.GetComponent<Collider2D>();
        castColor = CastingCircle.defaultColor;
        centerStrikePosition = transform.position;
    }

    // Use this for initialization
    void Start()
    {
        // Radius and visual scale grow together so the drawn ring and the hit area stay the same
        // size.
        if (isEmpowered)
        {
            shockRadius *= empoweredScale;
            transform.localScale *= empoweredScale;
        }

        spawnPosition = transform.position;
        if (isEmpowered)
            totalPositions = 12;

        // Each point sits shockRadius from the spawn spot; a default nova gets 8 points 4 units
        // out, an empowered one 12 points 5 units out, rotated by trailSeedVec.
        for (int i = 0; i < totalPositions; i++)
            circlePositionList.Add(spawnPosition + shockRadius * Globals.GetRotatedCircleVector(totalPositions, i, trailSeedVec));

        if (useCastingCircle)
        {
            // A positive castTime gives the drawing animation timed to castTime; zero or less
            // gives a plain spinning circle.
            castingCircle = CastingCirclePool.Spawn(
                (castTime > 0) ? "Draw" : "Spin",
                transform.position, false, null, true, false, 0, 0, 0, castColor, castTime);
            castingCircle.SetUnitSize(-shockRadius, shockRadius);
        }

        lightningField = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
        lightningField.Play(shockRadius * 4, transform.position, new ParticleSystemOverride() { radius = shockRadius });
    }

    void FixedUpdate()
    {
        // Before release the nova only plays loop sounds; after it, the hit stopwatch drives the
        // pulse cycle.
        if (isReleased)
        {
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true))
            {
                case StopwatchState.Running:
                    // The collider stays on between pulses so targets in range can be hit.
                    attackCollider.enabled = true;
                    break;
                case StopwatchState.Ready:
                    // On each ready tick the collider is switched off and a visual burst is drawn,
                    // so every pulse ends with trails and sound.
                    attackCollider.enabled = false;
                    CreateShockEffect();
                    break;
                case StopwatchState.Done:
                    Destroy(gameObject);
                    break;
            }
        }
        else if (ChaosStopwatch.Check(effectStopwatchID))
        {
            // The next crackle comes after a random wait of 0.125 to 0.5 seconds, so the loop
            // sound does not repeat at a fixed rhythm.
            effectStopwatchID = ChaosStopwatch.Begin(Random.Range(0.125f, 0.5f));
            CreateShockEffect();
        }
    }

    void OnDestroy()
    {
        // The casting circle is handed back here only if Detonate has not already done it, so it
        // is never reset twice.
        if (castingCircle != null)
        {
            castingCircle.Reset(false);
            castingCircle = null;
        }

        if (lightningField != null)
            lightningField.Stop();
    }

    public void AddCharge(int givenCount = 1)
    {
        // Only the upper bound is clamped: with maxCharge 10, a charge of 9 plus 3 ends at 10.
        currentCharge = Mathf.Min(currentCharge + givenCount, maxCharge);
    }

    public void Detonate()
    {
        CameraController.ShakeCamera(0.8f);
        SoundManager.PlayAudioWithDistance("ThunderClap", transform.position);

        isReleased = true;

        if (lightningField != null)
            lightningField.Stop();

        // With no charge the count argument is 1; each point of charge adds one, so a fuller
        // charge gives more pulses spaced hitDelay apart.
        hitStopwatchID = ChaosStopwatch.Begin(0, true, hitDelay, currentCharge + 1);

        // Only an exactly full charge sets fullyCharged, which makes every later burst add a
        // centre lightning strike.
        if (currentCharge == maxCharge)
        {
            fullyCharged = true;
            attack.ChangeAttackInfoLevel(2);
        }

        if (castingCircle != null)
        {
            castingCircle.Reset(false);
            castingCircle = null;
        }
    }

    private void CreateShockEffect()
    {
        if (isReleased)
        {
            for (int i = 0; i < totalPositions; i++)
            {
                // The modulo wraps the last point back to index 0, so the trail segments close the
                // ring.
                nextIndex = (i + 1) % totalPositions;
                CreateTrail(circlePositionList[i], circlePositionList[nextIndex], false);

                // Spokes to the centre are drawn from every point, or with useSparseTrail from
                // every second one; 8 points give 8 spokes, or 4 from indices 1, 3, 5 and 7.
                if (!useSparseTrail || (i + 1) % 2 == 0)
                    CreateTrail(circlePositionList[i], spawnPosition, true);
            }

            if (fullyCharged)
                Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, transform, centerStrikePosition).playAudio = playAudio;

            if (playAudio)
                SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, null, 24, -1, SoundManager.StandardPitchRange);
        }
        else
        {
            if (playAudio)
                SoundManager.PlayAudioWithDistance("BallLightningLoop", transform.position, null, 24, -1, 1.2f);
        }
    }

    private void CreateTrail(Vector2 givenStart, Vector2 givenEnd, bool useInnerColor = false)
    {
        SectionedTrailEmitter trailEffect = PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine");
        // Spokes use the fainter inner colour and the ring edge the brighter outer colour; both
        // are white and differ only in alpha.
        trailEffect.Emit(givenStart, givenEnd, -1, false, -1, true, -1, 0, useInnerColor ? particleColorInner : particleColor, false, null, "Shadow");
    }
}
