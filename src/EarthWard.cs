/*
 * Earth-element ward built on Ward. Start fires a one-off circular burst attack and a rock burst
 * effect around the ward. OnPulseActivate flips useStunAttack on every call, so pulses alternate.
 * The first pulse is the stun pulse: dust, camera shake, crater and slam sound at attack level 2.
 * The next pulse drops back to level 1. Empowered wards get a wider burst radius, a larger crater
 * and a wider dust spread.
 */
using UnityEngine;

public class EarthWard : Ward
{
    private static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthWard.prefab")); } }
    
    ParticleSystem dustPartSys;

    private bool useStunAttack;

    public override void Awake()
    {
        base.Awake();

        element = ElementType.Earth;

        dustPartSys = transform.Find("DustPartSys").GetComponent<ParticleSystem>();
    }
    public override void Start()
    {
        base.Start();

        // setup wave burst attack
        attack.ChangeAttackInfoLevel(2);
        // The burst is a separate circle attack one unit above the ward, with radius 4 when
        // empowered and 3 otherwise. It is destroyed after 0.25 s, so it only hits within that
        // window.
        GameObject circleAtkGo = Instantiate(Attack.CirclePrefab, transform.position + Vector3.up, Quaternion.identity);
        Attack atk = circleAtkGo.GetComponent<Attack>();
        CircleCollider2D atkCollider = atk.GetComponent<CircleCollider2D>();
        atkCollider.radius = isEmpowered ? 4 : 3;
        atk.SetAttackInfo(attack.atkInfo.skillCategory, "EarthBurst", 3, false);
        Destroy(circleAtkGo, 0.25f);

        // emit wave burst effect
        RockBurstDirectionalEffect rockBurst = PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect");
        rockBurst.EmitSingle(particleCount: 8, position: transform.position, localEulerAngles: Vector3.zero);

        if (isEmpowered)
        {
            // shape is a module view of the particle system, so setting radius through the local
            // copy still changes the system.
            var partSysShape = dustPartSys.shape;
            partSysShape.radius = 1.25f;
        }
    }

    public override void OnPulseActivate()
    {
        // Because of the toggle, the stun pulse fires on the 1st, 3rd, 5th and later odd calls.
        useStunAttack = !useStunAttack;

        if(useStunAttack)
        {
            dustPartSys.Emit(150);
            CameraController.ShakeCamera();
            attack.ChangeAttackInfoLevel(2);

            if (isEmpowered)
                PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(position: transform.position);
            else
                PoolManager.GetPoolItem<ParticleEffect>("FloorCraterMed").Emit(position: transform.position);

            SoundManager.PlayAudioWithDistance("GroundSlam", transform.position, overridePitch: UnityEngine.Random.Range(1, 1.1f));
        }
        else
        {
            attack.ChangeAttackInfoLevel(1);
        }
    }

    public override void DestroyWard()
    {
        // The pebble sound plays at the ward's position before the base class tears the ward down.
        SoundManager.PlayAudioWithDistance("EarthPebble", transform.position, overridePitch: SoundManager.StandardPitchRange);
        base.DestroyWard();
    }
}
