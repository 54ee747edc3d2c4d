/*
 * Ice dagger attack that runs in two phases: when its first animation finishes it ends the attack,
 * plays a Break animation and sprays floor-break particles two and three attackVector lengths
 * ahead, then destroys itself after the next animation completes.
 */
using Chaos;
using UnityEngine;
using Chaos.AnimatorExtensions;


public class IceDagger : MeleeAttackObject
{
    private static GameObject prefab;
    [HideInInspector]
    public bool attackEnded;
    [HideInInspector]
    public bool playBreakAnim = true;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/IceDaggerBasic.prefab");
            return prefab;
        }
    }

    public override void Awake()
    {
        base.Awake();
        attackEnded = false;
    }

    public override void Start()
    {
        base.Start();
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position + attackVector * 0.25f);
    }

    public override void Update()
    {
        base.Update();
        // Before the end, a finished animation triggers EndAttack; afterwards, destruction waits
        // for AnimPlayed to report true again.
        if (!attackEnded)
        {
            if (anim.AnimPlayed()) EndAttack();
        }
        else if (anim.AnimPlayed()) Destroy(gameObject);
    }

    public override void EndAttack()
    {
        attackEnded = true;
        // Turning off lifetime keeps base Update from calling EndAttack again after the stopwatch
        // expires.
        useLifeTime = false;
        if (playBreakAnim) anim.Play("Break");
        PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(7, transform.position + attackVector * 2, ParticleEffectOverrides.StartSpeed0p75, Globals.Vector3AngleDown);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(4, transform.position + attackVector * 3, ParticleEffectOverrides.StartSpeed0p75, Globals.Vector3AngleDown);
    }
}
