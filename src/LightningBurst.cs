/*
 * Lightning variant of ElementalBurst that adds a particle spray and a sound when it starts. Start
 * scales the spray by scaleValue: startSpeed is scaleValue * 20 and the emitted count is
 * scaleValue * 10 truncated, so scale 1.25 gives speed 25 and 12 particles. The CreateBurst
 * overloads hand the cached prefab to ElementalBurst.CreateBurst and cast the result back.
 */
using UnityEngine;

public class LightningBurst : ElementalBurst
{
    public const string standardSkillID = "LightningBurst";
    public const string floorSkillID = "LightningBurstFloor";

    public bool skipParticleEmit;
    public bool playAudio = true;

    private ParticleSystem partSys;
    private ParticleSystem.MainModule mainMod;

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab != null)
            {
                return prefab;
            }

            return prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningBurst.prefab");
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Needs a child named LightningEmitter carrying a ParticleSystem.
        this.partSys = this.transform.Find("LightningEmitter").GetComponent<ParticleSystem>();
        // The main module is cached here so Start can set startSpeed before emitting.
        this.mainMod = this.partSys.main;
    }

    public override void Start()
    {
        base.Start();

        if (!this.skipParticleEmit)
        {
            this.mainMod.startSpeed = this.scaleValue * 20f;
            this.partSys.Emit((int)(this.scaleValue * 10f));
        }

        if (this.playAudio)
        {
            SoundManager.PlayAudioWithDistance("LightningBurst", this.transform.position, null, 24, -1, 1);
        }
    }

    public static LightningBurst CreateBurst(Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 1)
    {
        return (LightningBurst)ElementalBurst.CreateBurst(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale);
    }

    public static LightningBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = 1)
    {
        return (LightningBurst)ElementalBurst.CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
    }
}
