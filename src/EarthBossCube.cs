using UnityEngine;

/// <summary>
/// Cube that fires out of the ground when the earth boss gets damaged and explodes.
/// </summary>
public class EarthBossCube : MonoBehaviour
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/EarthBossCube.prefab");
            }
            return _prefab;
        }
    }

    /// <summary>
    /// Transform of the cube's sprite.
    /// </summary>
    Transform spriteTrans;

    Vector2 spritePosition = Vector2.zero;

    /// <summary>
    /// Animator on the cube.
    /// </summary>
    public Animator anim;

    /// <summary>
    /// Height the cube is at before it rises.
    /// </summary>
    private float startHeight;

    /// <summary>
    /// Height the cube rises to.
    /// </summary>
    private float endHeight;

    /// <summary>
    /// Time it takes for the cube to rise.
    /// </summary>
    private float riseTime;

    /// <summary>
    /// If the cube is spinning.
    /// </summary>
    private bool spinning;

    /// <summary>
    /// Stopwatch for the rising animation.
    /// </summary>
    private ChaosQuickStopwatch riseTimer;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteTrans = transform.Find("Sprite");
        // Caches the sprite's world position; Update only rewrites Y, so X stays where the sprite
        // was at Awake even if the root moves.
        spritePosition = spriteTrans.position;
        startHeight = transform.position.y;
        // Each cube rises between 1.5 and 2.25 units above its start.
        endHeight = startHeight + Random.Range(1.5f, 2.25f);
        riseTime = Random.Range(0.15f, 0.42f);
        riseTimer = new ChaosQuickStopwatch(riseTime);
        spinning = false;
    }

    private void Start()
    {
        RiseUp();
        // Debris comes from the sprite's ground-level position before any rise.
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(particleCount: 2, position: spritePosition);
        FloorCrackEffect crackFX = PoolManager.GetPoolItem<FloorCrackEffect>();
        crackFX.Crack(position: spriteTrans.transform.position, animDuration: 0f, autoFadeTime: 0.75f, fadeDuration: 0.5f,
            effectType: FloorCrackEffectType.Medium);
    }

    private void Update()
    {
        // Nothing moves until RiseUp starts the timer, so the cube sits still between Awake and
        // Start.
        if (!riseTimer.IsRunning)
        {
            return;
        }

        // Start the cube spinning a third of the way through the rise
        if (!spinning && riseTimer.TimePercentage >= 0.33f)
        {
            anim.Play("Spin", -1, 0f);
            // Random playback speed makes each cube spin at its own rate; it also changes every
            // other clip on this Animator.
            anim.speed = Random.Range(0.5f, 1.5f);
            spinning = true;
        }

        // Update Y position of the cube's sprite
        if (spriteTrans != null)
        {
            // Lerps from the root's starting height, not the sprite's, so a sprite offset from the
            // root jumps to the root's Y on the first frame. Example: heights 0 to 2 at 50% give Y
            // = 1.
            spritePosition.y = Mathf.Lerp(startHeight, endHeight, riseTimer.TimePercentage);
            spriteTrans.position = spritePosition;
        }
    }

    /// <summary>
    /// Rises the cube out of the ground by an amount of time.
    /// </summary>
    private void RiseUp()
    {
        riseTimer.IsRunning = true;
    }

    /// <summary>
    /// Bursts the cube.
    /// </summary>
    public void Burst()
    {
        // Uses the cached sprite position, so debris and sound come from the last risen height.
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(particleCount: 5, position: spritePosition,
            overrides: RockDebrisEmitter.SmallCircleFastExplosionOverride);
        SoundManager.PlayAudioWithDistance(audioID: "RockExplode", soundOrigin: spritePosition, maxDistFromListener: 24f);
        if (gameObject != null)
        {
            Destroy(obj: gameObject);
        }
    }
}
