/*
 * Advances a wave of fire explosions that ends early when the next spot is blocked by a wall or
 * obstacle. Each ActivateWave probes the next position before calling the base step. It then plays
 * either a small burst or, on the final step, a larger level 2 strike, and adds a FirePillar when
 * empowered. Smoke, a fire burst and a conditional burn mark follow every activation.
 */
using UnityEngine;

public class CombustionWave : Wave
{
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/CombustionWave.prefab") : prefab; } }

    public bool isEmpowered;
    [HideInInspector]
    public bool playAudio = true;

    private Vector2 nextWavePosition;
    //For Capping Wave
    private float finalScale = 1.25f;
    private bool finalStrike;

    public override void Awake()
    {
        base.Awake();
        stopLayerMask = ChaosCollisions.layerAllWallAndObst;
    }
    public override void ActivateWave()
    {
        if (stopSpawning)
        {
            return;
        }
        nextWavePosition = lastWavePosition + moveVector * calculatedSpacing;
        // A failed probe zeroes the movement and sets wavesElapsed to maxWaveCount, so the step
        // being activated is treated as the final strike.
        if (!Globals.CheckCircle(nextWavePosition, 0.25f, stopLayerMask))
        {
            moveVector = Vector2.zero;
            wavesElapsed = maxWaveCount;
        }
        base.ActivateWave();

        //Spawn Stuff
        finalStrike = wavesElapsed >= maxWaveCount;
        if (playAudio)
        {
            SoundManager.PlayAudioWithDistance(finalStrike ? "CombustionWaveEnd" : "CombustionWave", activationPosition, null, 24, -1, SoundManager.StandardPitchRange, true);
        }
        // Toggling the pooled attack's collider restarts its contacts, so the reused piece can hit
        // again.
        if (wavePoolAttacks[waveCount] != null && wavePoolAttacks[waveCount].collider != null)
        {
            wavePoolAttacks[waveCount].collider.enabled = false;
            wavePoolAttacks[waveCount].collider.enabled = true;
        }
        // The final strike stops further spawning and upgrades this piece to level 2, enlarging it
        // by finalScale.
        if (finalStrike)
        {
            StopWave(true);
            CameraController.ShakeCamera(1);
            wavePoolAttacks[waveCount].SetAttackInfo(waveSkillCategory, waveSkillID, 2);
            wavePoolAttacks[waveCount].transform.localScale *= finalScale;
            FireExplosion.SpawnExplosion(activationPosition, finalScale, 1, 40, 50);
            if (isEmpowered)
            {
                // The pillar is parented to this wave's parent rather than to the wave itself.
                FirePillar fp = Globals.ChaosInst<FirePillar>(FirePillar.Prefab, transform.parent, activationPosition);
                fp.attack.SetAttackInfo(waveSkillCategory, waveSkillID, 3);
                fp.delay = 0.125f;
                fp.duration = 2;
                fp.castingCircleColor = CastingCircle.defaultColor;
                fp.attackRadius = 2;
            }
        }
        else
        {
            FireExplosion.SpawnExplosion(activationPosition, 0.5f, 0.5f, 0, 0);
        }
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, activationPosition + Vector2.up, SmokeEmitter.SmokeSmallOverride, null, 0.15f);
        PoolManager.GetPoolItem<FireBurst>().EmitSingle(10, activationPosition, null, Vector3.up);
        // Burn marks are only placed where the circle is clear of the pit layer.
        if (Globals.CheckCircle(activationPosition, 0.35f, ChaosCollisions.layerPit))
        {
            PoolManager.GetPoolItem<BurnMark>().Activate(activationPosition, BurnMark.BurnMarkType.Med, 1);
        }
    }
}
