/*
 * Specialises ElementalBurst for rock bursts: Awake caches the main and small rock particle
 * systems, and Start scales their speed and burst count by scaleValue. The static CreateBurst
 * overloads build it from its bundled prefab and cast the base result.
 */
using UnityEngine;

public class EarthBurst : ElementalBurst
{
    // VARIABLES

    // References
    private static GameObject prefab;

    public static GameObject Prefab 
    {
        get => prefab ?? 
        	(prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthBurst.prefab"));
    }
    
    // Particle systems
    private ParticleSystem partSys;
    private ParticleSystem.MainModule partSysMain;
    private ParticleSystem subPartSys;
    private ParticleSystem.MainModule subPartSysMain;

    // Burst behaviour 
    public const string standardSkillID = "EarthBurst";
    public const string floorSkillID = "EarthBurstFloor";
    private const float standardScaleValue = 2;

    
    // UNITY
    public override void Awake()
    {
        base.Awake();

        Transform emitterTrans = transform.Find("RockEmitter");

        partSys = emitterTrans.GetComponent<ParticleSystem>();
        // MainModule is a handle onto the system, so setting startSpeed through the cached copy
        // changes the live emitter.
        partSysMain = partSys.main;

        subPartSys = emitterTrans.Find("SmallRockEmitter").GetComponent<ParticleSystem>();
        subPartSysMain = subPartSys.main;
    }

    public override void Start()
    {
        base.Start();

        // Everything scales linearly with scaleValue: the default 2 gives speeds 16 and 12 and
        // bursts of 20 and 12 rocks; fractional counts are truncated.
        partSysMain.startSpeed = scaleValue * 8;
        subPartSysMain.startSpeed = scaleValue * 6; 

        partSys.Emit((int)(scaleValue * 10));
        subPartSys.Emit((int)(scaleValue * 6));
    }
    
    /// <summary>
    /// The default scale of 2 matches the one in the AttackInfo overload below.
    /// </summary>
    public static EarthBurst CreateBurst(
        Vector3 givenPosition, 
        string skillCategory = "", 
        string skillID = "",
        int skillLevel = 1,
        float givenScale = standardScaleValue
        )
    {
        return (EarthBurst)ElementalBurst.CreateBurst(
            Prefab, 
            givenPosition, 
            skillCategory, 
            skillID, 
            skillLevel,
            givenScale
        );
    }

    public static EarthBurst CreateBurst(
        Vector3 givenPosition,
        AttackInfo givenAtkInfo,
        float givenScale = 2
        )
    {
        return (EarthBurst)ElementalBurst.CreateBurst(
            Prefab,
            givenPosition,
            givenAtkInfo,
            givenScale
        );
    }

}
