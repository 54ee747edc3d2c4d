/*
 * A thrown water bomb that leaves a trail of water drops in flight. On landing it bursts into
 * spray, plays a sound, shakes the camera and spawns an AquaVortex at its own position. Awake
 * builds one particle override that all bombs share, Start attaches the trail emitter to the
 * sprite, and InitThrow starts the trail. OnLanding stops the trail and passes the category and ID
 * stored by SetSkillData to the vortex's attack.
 */
using UnityEngine;

public class AquaVortexBomb : ThrownItem
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        // The prefab loads on first access and is then cached in a static field that every
        // instance shares.
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/AquaVortexBomb.prefab")); }
    }

    public WaterDropEmitter waterDropEmitter;
    private static ParticleSystemOverride pSysOverride;

    private string skillCategory = string.Empty, skillID = string.Empty;
    private int skillLevel = 1;

    private AquaVortex currentAV;

    public override void Awake()
    {
        base.Awake();

        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        spriteTrans = spriteRenderer.transform;

        // The override is static, so only the first bomb to wake creates it and every later bomb
        // reuses the same spray settings.
        if (pSysOverride == null)
        {
            pSysOverride = new ParticleSystemOverride()
            {
                startSpeed = 20f,
                startLifetime = 0.65f,
                radius = 3.5f
            };
        }
    }

    public override void Start()
    {
        base.Start();
        // The drops follow the sprite transform rather than the object's root transform.
        waterDropEmitter.followTransform = spriteTrans;

        // Burst effect
        PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
    }

    public override void InitThrow()
    {
        base.InitThrow();
        waterDropEmitter.Play(25f, null, null, 4f);
    }

    public override void OnLanding()
    {
        base.OnLanding();

        waterDropEmitter.Stop();

        // Burst effect
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(60, transform.position + Vector3.up * 2f, pSysOverride);
        SoundManager.PlayAudioWithDistance("DelugeBomb", transform.position);
        CameraController.ShakeCamera(1f);

        // Aqua vortex
        currentAV = Globals.ChaosInst<AquaVortex>(AquaVortex.Prefab, transform.parent, transform.position);
        currentAV.attack.SetAttackInfo(skillCategory, skillID, 1, false);
        currentAV.hitCount = 3;
        currentAV.hitInterval = 0.1f;
    }

    public void SetSkillData(string givenCategory, string givenID, int givenLevel)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
    }
}
