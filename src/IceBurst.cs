/*
 * An ElementalBurst of ice whose particle speed and count scale with scaleValue. The static
 * CreateBurst overloads call the base factory with this prefab and cast the result.
 */
using UnityEngine;
using Chaos;
using Chaos.ParticleSystemExtensions;

public class IceBurst : ElementalBurst
{
    private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceBurst.prefab");
			}
			return prefab;
		}
	}
    
    public ParticleEffect pEffect;
    
    ParticleSystem partSys;
    ParticleSystem.MainModule partSysMain;
    
    public const string standardSkillID = "IceBurst";
    public const string floorSkillID = "IceBurstFloor";
    
    public override void Awake()
    {
        base.Awake();
        
        partSys = transform.Find("IceEmitter").GetComponent<ParticleSystem>();
        partSysMain = partSys.main;
    }

    public override void Start()
    {
        base.Start();

        // The prefab's speed range is read before it is overwritten, so scaling starts from the
        // authored values: 2–4 with scaleValue 2 becomes 4–8.
        float originalMinSpeed = partSysMain.startSpeed.constantMin;
        float originalMaxSpeed = partSysMain.startSpeed.constantMax;

        partSysMain.startSpeed = scaleValue * 10;
        partSysMain.startSpeed = new ParticleSystem.MinMaxCurve(originalMinSpeed * scaleValue, 
            originalMaxSpeed * scaleValue);
        
        // The snapshot is taken after scaling, so pEffect keeps the scaled settings.
        pEffect.initialSettings = pEffect.effectEmitter.GetSnapshot();
        // The count is truncated to an int: a scale of 2 gives 56 particles, and 1.5 gives 42.
        pEffect.Emit((int)(scaleValue * 28));
    }
    
    /// <summary>
    /// Defaults to a scale of 2 when none is given.
    /// </summary>
    public static IceBurst CreateBurst(Vector3 givenPosition, string skillCategory = "", string skillID = "", 
        int skillLevel = 1, float givenScale = 2f)
    {
        return (IceBurst) ElementalBurst.CreateBurst(Prefab, 
            givenPosition, skillCategory, skillID, skillLevel, givenScale);
    }
    
    public static IceBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, 
        float givenScale = 2f)
    {
        return (IceBurst) ElementalBurst.CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
    }
}
