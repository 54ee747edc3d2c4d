/*
 * Burns a circular area with a fixed number of interval hits that grow in flame speed and radius,
 * ending in a stronger final hit and an explosion. FixedUpdate reads an interval stopwatch each
 * physics step, enabling the collider on Ready states and disabling it while the stopwatch runs.
 * Reset finishes the effect with smoke and a delayed destroy.
 */
using UnityEngine;

public class CircleBurner : MonoBehaviour
{
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/CircleBurner.prefab") : prefab; } }

    public Attack attack;
    public CircleCollider2D atkCollider;
    private int atkStopwatchID = -1;
    public bool atkCompleted = false;
    private int hitCounter = 0;
    public int atkHitCount = 6;
    private float atkInterval = 0.125f;
    public int finalAttackLevel = 3;
    public ParticleSystem flamePartSys;
    private ParticleSystem.MainModule partSysMain;
    private ParticleEffect smokeEmitter;
    public ParticleSystem flameEndPartSys;
    public bool isEmpowered;

    private void Start()
    {
        hitCounter = 0;
        partSysMain = flamePartSys.main;
        if (isEmpowered)
        {
            // isEmpowered must be set before Start. It adds two intervals, raising the default
            // from 6 to 8.
            atkHitCount += 2;
        }
        atkStopwatchID = ChaosStopwatch.Begin(0, true, atkInterval, atkHitCount);

        SoundManager.PlayAudioWithDistance("FireBlastODStart", transform.position, null, 24, -1, 1.1f);
        SoundManager.PlayAudioWithDistance("VacuumExplosion", transform.position);

        PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect").Activate(transform.position, BurnMark.BurnMarkType.Large, 3);
    }
    public void FixedUpdate()
    {
        if (atkCompleted)
        {
            return;
        }
        switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
        {
            case StopwatchState.Running:
                atkCollider.enabled = false;
                break;
            case StopwatchState.Ready:
                hitCounter++;
                // The last counted interval is the finisher: the attack level rises to
                // finalAttackLevel and the radius jumps to 3.75.
                if (hitCounter == atkHitCount)
                {
                    attack.ChangeAttackInfoLevel(finalAttackLevel);
                    partSysMain.startSpeed = 16;
                    flameEndPartSys.Emit(100);
                    atkCollider.radius = 3.75f;
                    CameraController.ShakeCamera(0.5f);
                    FireExplosion.SpawnExplosion(transform.position, 1.5f, 1.25f, 10, 30);
                }
                else
                {
                    // Earlier hits ramp up step by step. At hitCounter 3, for example, the start
                    // speed is 13.5 and the radius is 2.875.
                    partSysMain.startSpeed = 12 + (hitCounter * 0.5f);
                    atkCollider.radius = 2.5f + (hitCounter * 0.125f);
                }
                atkCollider.enabled = true;
                break;
            case StopwatchState.Done:
                Reset();
                break;
        }
    }

    public void Reset()
    {
        // Reset is public and guarded by atkCompleted, so an outside call and the Done state
        // cannot both run the smoke and the destroy.
        if (atkCompleted)
        {
            return;
        }
        atkCompleted = true;
        atkCollider.enabled = false;
        flamePartSys.Stop();
        smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
        smokeEmitter.Emit(60, transform.position + Vector3.left, SmokeEmitter.SmokeOverride);
        smokeEmitter.Emit(60, transform.position + Vector3.right, SmokeEmitter.SmokeOverride);
        SoundManager.PlayAudioWithDistance("FireballCast", transform.position);
        if (gameObject != null)
        {
            Destroy(gameObject, 0.5f);
        }
    }
}
