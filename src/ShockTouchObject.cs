/*
 * Shock touch attack that hits with the attack box's circle collider for one stopwatch period,
 * then disables its colliders. When empowered the period is halved, and after it a burst phase
 * switches the attack info to the LightningBurstBasic skill at level 2, enables the box collider,
 * plays burst effects and camera shake, and runs the stopwatch once more before the colliders turn
 * off.
 */
using Chaos;
using UnityEngine;

public class ShockTouchObject : MeleeAttackObject
{
    private static GameObject prefab;

    private const string burstSkillID = "LightningBurstBasic";
    private const float atkDelay = 0.125f;

    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(atkDelay);

    public bool isEmpowered;
    public Vector2 attackVec;

    private Vector2 attackPos;
    private bool attackFinished;
    private CircleCollider2D circCol;
    private BoxCollider2D boxCol;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ShockTouchObject.prefab");
            return prefab;
        }
    }

    public override void Awake()
    {
        base.Awake();
        circCol = attackScript.transform.GetComponent<CircleCollider2D>();
        boxCol = attackScript.transform.GetComponent<BoxCollider2D>();
    }

    public override void Start()
    {
        base.Start();
        // With atkDelay 0.125 an empowered touch waits 0.0625 per phase.
        if (isEmpowered) attackStopwatch.SetDelay(atkDelay / 2f);
        attackStopwatch.IsRunning = true;
        // Effects use this stored spawn point even if the transform moves later.
        attackPos = transform.position;

        circCol.enabled = true;

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, attackPos);
        PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(2, attackPos, LightningAuraEffect.SmallLongAuraOverride);
        SoundManager.PlayAudioWithDistance("BallLightningLoop", transform.position, null, 24f, -1, 1.1f);
    }

    private void FixedUpdate()
    {
        if (!attackFinished && !attackStopwatch.IsRunning)
        {
            if (isEmpowered)
            {
                // Clearing the flag before restarting makes the next stop take the else branch and
                // finish.
                isEmpowered = false;
                attackStopwatch.IsRunning = true;
                attackScript.SetAttackInfo(attackScript.atkInfo.skillCategory, burstSkillID, 2);
                boxCol.enabled = true;

                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, attackPos);
                PoolManager.GetPoolItem<LightningBlastEffect>().Play(attackPos + attackVec, Globals.GetRotationVector(attackVec));

                SoundManager.PlayAudioWithDistance("BallLightningEnd", attackPos, null, 24f, -1, 1.25f);

                CameraController.ShakeCamera(0.35f);
            }
            else
            {
                circCol.enabled = false;
                boxCol.enabled = false;
                // attackFinished stops further work here; removing the object is left to the base
                // lifetime or animation timing.
                attackFinished = true;
            }
        }
    }
}
