/*
 * Raises an earth pillar after a short delay and crumbles it later. Start begins a spawn stopwatch
 * and can draw a casting circle. Update waits on that stopwatch and drops a floor crack once 20%
 * of the delay has passed. After that it plays Spawn and starts a destroy stopwatch. When that
 * stopwatch finishes, it plays Crumble, emits debris and plays a sound. With
 * spawnExplosionOnDestroy it also attaches an EarthExplosion during the final second. The boolean
 * flags each guard a one-shot step, since Update runs every frame.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class EarthPillar : MonoBehaviour
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        // Loads the prefab from the bundle on first access and caches it in _prefab, so later
        // reads skip the bundle lookup.
        get { return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthPillar.prefab")); }
    }

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attackBox;

    public float destroyDelay = 2f;
    [HideInInspector]
    public float spawnDelay = 0.5f;
    [HideInInspector]
    public bool useCastCircle = true;
    [HideInInspector]
    public bool playAudio = true;

    private bool pillarSpawned;
    private bool pillarDestroyed;
    private int spawnStopwatchID;
    private int destroyStopwatchID;
    private bool crumbleSoundPlayed;

    public bool spawnExplosionOnDestroy;
    private bool explosionSpawned;
    private bool rockDebrisEmitted;
    private bool crackEffectSpawned;

    private ParticleSystemOverride pSysOverride;
    private CastingCircle castCircle;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();

        // Shared particle override with a start speed of 9, used by three of the four debris
        // bursts when the pillar crumbles.
        pSysOverride = new ParticleSystemOverride();
        pSysOverride.startSpeed = 9f;
    }
    private void Start()
    {
        pillarSpawned = pillarDestroyed = false;
        crumbleSoundPlayed = false;
        rockDebrisEmitted = false;
        crackEffectSpawned = false;

        // spawnDelay is read here, so it only takes effect if set before Start runs, e.g. right
        // after Instantiate.
        spawnStopwatchID = ChaosStopwatch.Begin(spawnDelay);

        if (useCastCircle)
        {
            // The circle draws over 75% of the spawn delay (0.375 s for the default 0.5 s), so it
            // completes before the pillar rises, and it is reset when Spawn plays.
            castCircle = CastingCirclePool.Spawn("Draw", transform.position,
                trackParentVal: true, parentObj: gameObject, color: CastingCircle.enemyColor, drawTime: spawnDelay * 0.75f);
        }

        // Randomly mirrors the pillar by setting x scale to -1 or 1, replacing whatever x scale it
        // had.
        transform.localScale = new Vector3(UnityEngine.Random.value > 0.5 ? -1 : 1, transform.localScale.y, transform.localScale.z);
    }
    private void Update()
    {
        // While the spawn stopwatch is still running, the return below keeps every later step from
        // running.
        if (ChaosStopwatch.Check(spawnStopwatchID) == false)
        {
            if(crackEffectSpawned == false && ChaosStopwatch.GetTimePercentage(spawnStopwatchID) >= 0.2f)
            {
                // The crack animates for destroyDelay minus 0.25 s, e.g. 1.75 s for the default 2
                // s.
                PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position, animDuration: destroyDelay - 0.25f, 
                    autoFadeTime: 0.5f, effectType: FloorCrackEffectType.Default);
                crackEffectSpawned = true;
            }

            return;
        }

        if (pillarSpawned == true && rockDebrisEmitted == false && anim.GetAnimTime() > 0.8f)
        {
            rockDebrisEmitted = true;
        }

        // play spawn animation once
        if (pillarSpawned == false)
        {
            // This runs on the first frame after the spawn delay. The destroy stopwatch therefore
            // counts from when the pillar appears, not from Start.
            pillarSpawned = true;
            anim.Play("Spawn");

            // initialize self destruct 
            destroyStopwatchID = ChaosStopwatch.Begin(destroyDelay);

            if (castCircle != null)
                castCircle.Reset();
        }

        // destroy when delay is complete
        if (pillarDestroyed == false)
        {
            // This fires once less than a second remains. With the default 2 s delay, that is 1 s
            // after Spawn. The explosion reuses the pillar's skill category and is parented to the
            // pillar's transform.
            if (ChaosStopwatch.GetRemainingTime(destroyStopwatchID) < 1f && spawnExplosionOnDestroy == true && explosionSpawned == false)
            {
                explosionSpawned = true;
                EarthExplosion expl = Instantiate(EarthExplosion.Prefab, transform.position, Quaternion.identity).GetComponent<EarthExplosion>();
                expl.attackBox.SetAttackInfo(attackBox.atkInfo.skillCategory, "EarthExplosion", 1, false);
                expl.warmUpTime = 1;
                expl.transform.SetParent(transform);
            }

            // Setting pillarDestroyed stops this block from repeating, so Crumble, debris and
            // sound happen once. The GameObject itself is not destroyed here.
            if (ChaosStopwatch.Check(destroyStopwatchID) == true)
            {
                pillarDestroyed = true;
                anim.Play("Crumble");

                // Four debris bursts are stacked up the pillar at heights 0.5 to 2.75, and the
                // highest one omits the speed override.
                PoolManager.GetPoolItem<RockMedDebrisEmitter>()
                    .EmitSingle(1, transform.position + new Vector3(0, 1f, 0), pSysOverride); // extra debris
                PoolManager.GetPoolItem<RockMedDebrisEmitter>()
                    .EmitSingle(1, transform.position + new Vector3(0, 0.5f, 0), pSysOverride); // extra debris
                PoolManager.GetPoolItem<RockMedDebrisEmitter>()
                    .EmitSingle(1, transform.position + new Vector3(0, 2f, 0), pSysOverride); // extra debris
                PoolManager.GetPoolItem<RockMedDebrisEmitter>()
                    .EmitSingle(1, transform.position + new Vector3(0, 2.75f, 0)); // extra debris

                // The flag is set even when playAudio is false, so the sound can never play later.
                if (crumbleSoundPlayed == false)
                {
                    crumbleSoundPlayed = true;
                    if(playAudio)
                        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position, overridePitch: 1f);
                }
            }
        }
    }

    /// <summary>
    /// Invoked by an animation event rather than from code, and emits a circle of dust at the
    /// pillar's position.
    /// </summary>
    public void EmitDust() // anim event
    {
        // emit circle dust
        PoolManager.GetPoolItem<DustEmitter>()
            .EmitCircle(40, 0.35f, emitPosition: transform.position);
    }
}
