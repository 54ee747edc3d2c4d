/*
 * Runs a summoned shark that circles and then bites once. After the Circle animation starts, the
 * bite waits for either a timed duration (useDuration) or, otherwise, for the animation to report
 * it has played. The bite plays Chomp, shakes the camera, spawns effects and destroys the linked
 * ice decoy. If that decoy reaches a state whose name contains "Fall" first, the shark removes
 * itself instead. ChompBiteEffect raises the attack to biteAtkLevel and plays the bite effects.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class Shark : Entity
{
    private static GameObject _prefab;
    public IceDecoy iceDecoy;
    [HideInInspector]
    public SpriteRenderer poolSprite;
    private bool attackStarted;
    private bool attacking;
    public bool useDuration;
    /// <summary>
    /// Created only in Start and only when useDuration is set, so it is null otherwise.
    /// </summary>
    private ChaosQuickStopwatch durationStopwatch;
    public float duration = 1;
    public int biteAtkLevel = 2;

    public static GameObject Prefab
    {
        get
        {
            if(null == _prefab)
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Shark.prefab");
            return _prefab;
        }
    }

    public override void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
        attack = GetComponentInChildren<Attack>();
        poolSprite = transform.Find("PoolSprite").GetComponent<SpriteRenderer>();
    }

    public override void Start()
    {
        base.Start();
        anim.Play("Circle", -1, 0f);

        if(useDuration)
        {
            durationStopwatch = new ChaosQuickStopwatch(duration);
            durationStopwatch.IsRunning = true;
        }
    }

    public override void Update()
    {
        base.Update();

        // Checked before the bite logic, so a falling decoy cancels the shark even in the middle
        // of its wait.
        if(null != iceDecoy && iceDecoy.currentStateName.Contains("Fall"))
        {
            Destroy(gameObject);
            return;
        }

        if(useDuration)
        {
            if(durationStopwatch.IsRunning)
                return;
        }
        else if(!anim.AnimPlayed())
            return;

        // Guards the chomp so it fires once even though Update keeps reaching this point
        // afterwards.
        if(!attackStarted)
        {
            attackStarted = true;
            anim.Play("Chomp", -1, 0f);
            CameraController.ShakeCamera(1f);
            PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(transform.position + Vector3.up);
            SoundManager.PlayAudioWithDistance("AquaBeamStart", transform.position);

            if(null != iceDecoy)
                Destroy(iceDecoy.gameObject);
        }
    }

    /// <summary>
    /// Spreads emitters evenly around a ring; the defaults give 18 points at radius 2 with 4
    /// particles each, 72 in total.
    /// </summary>
    public void EmitWaterDropCircle(int pointsOnCircle = 18, float radius = 2, int particleCount = 4)
    {
        for(var i=0;i<pointsOnCircle;i++)
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(particleCount, transform.position + (Vector3)(Globals.GetCirclePositionVector(pointsOnCircle, i) * radius));
    }

    public void ChompBiteEffect()
    {
        // Changes the level of this shark's own attack, which SharkBait sets to 3 when empowered
        // and 2 otherwise.
        attack.ChangeAttackInfoLevel(biteAtkLevel);
        SoundManager.PlayAudioWithDistance("SummonSharkExplosion", transform.position);
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, transform.position + (Vector3.up));
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, transform.position + (Vector3.up*1.5f));
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, transform.position + (Vector3.up*-1.5f));
        CameraController.ShakeCamera(1f, true);
        PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(transform.position + Vector3.up);
    }

    public void ChompEndEffect()
    {

    }
}
