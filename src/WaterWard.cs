/*
 * Runs a Water ward that arms with an ice burst and releases a frost nova on each pulse. Start
 * sets the radius to 4 when empowered and 3 otherwise. It then spawns an IceBurst with five times
 * the damage, triple the freeze chance and stun enabled. Each pulse adds ice particles and a
 * sound. DestroyWard stops the snow emitter before the base teardown.
 */
using UnityEngine;

public class WaterWard : Ward
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaterWard.prefab"));
        }
    }

    public ParticleSystem snowEmitter;

    private float attackRadius;

    public override void Awake()
    {
        base.Awake();
        element = ElementType.Water;
    }

    public override void Start()
    {
        base.Start();

        // Matches the base collider radius of 4 used for empowered wards.
        attackRadius = isEmpowered ? 4f : 3f;

        SoundManager.PlayAudioWithDistance("IceTrapArm", transform.position, overridePitch: SoundManager.StandardPitchRange);
        IceBurst ice = IceBurst.CreateBurst(transform.position, attack.atkInfo.skillCategory, attack.atkInfo.skillID, 1, attackRadius);
        ice.attack.atkInfo.damage *= 5;
        ice.attack.atkInfo.freezeChance *= 3f;
        ice.attack.atkInfo.canHitStun = true;
    }

    public override void OnPulseActivate()
    {
        base.OnPulseActivate();

        FrostNova frostNova = Globals.ChaosInst<FrostNova>(FrostNova.Prefab, null, transform.position);
        // The nova's attack is disabled before Activate, so it is only visual here.
        frostNova.disableAttack = true;
        frostNova.Activate(transform.position, attackRadius);

        PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(18, transform.position, ParticleEffectOverrides.Radius2p5);
        SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, overridePitch: Random.Range(1.15f, 1.25f));
    }

    public override void DestroyWard()
    {
        if (snowEmitter != null)
            snowEmitter.Stop();

        base.DestroyWard();

        SoundManager.PlayAudioWithDistance("IceBreak", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }
}
