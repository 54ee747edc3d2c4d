/*
 * Specializes a ward for fire. Awake marks the ward's element and finds its particle system. Start
 * applies the empowered particle speed, raises the attack to level 2 and opens with a flame burst.
 * Each pulse and the final destruction add particles and sounds on top of the base ward behavior.
 */
using UnityEngine;

public class FireWard : Ward
{
    #region Static Properties
    private static GameObject prefab;
    #endregion

    #region Static Properties
    public static GameObject Prefab
    {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireWard.prefab") : prefab; }
    }
    #endregion

    private ParticleSystem partSys;
    ParticleSystem.MainModule partSysMain;

    public override void Awake()
    {
        base.Awake();
        element = ElementType.Fire;
        partSys = transform.Find("AttackPartSys").GetComponent<ParticleSystem>();
    }

    public override void Start()
    {
        // The particle speed is changed before base.Start runs.
        if (isEmpowered)
        {
            partSysMain = partSys.main;
            partSysMain.startSpeed = 16;
        }

        base.Start();
        attack.ChangeAttackInfoLevel(2);

        SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", soundOrigin: transform.position, maxDistFromListener: 24);

        // The burst sits one unit above the ward at level 3, with a scale of 4 when empowered and
        // 3 otherwise.
        FlameBurst.CreateBurst(transform.position + Vector3.up, attack.atkInfo.skillCategory, "FlameBurst", 3, isEmpowered ? 4 : 3);
    }

    public override void OnPulseActivate()
    {
        base.OnPulseActivate();
        
        partSys.Emit(100);
        SoundManager.PlayAudioWithDistance("HomingMissile", soundOrigin: transform.position, maxDistFromListener: 24, overridePitch: 1.15f);
    }

    public override void DestroyWard()
    {
        base.DestroyWard();

        SoundManager.PlayAudioWithDistance("Fizzle", soundOrigin: transform.position, maxDistFromListener: 24);
    }
}
