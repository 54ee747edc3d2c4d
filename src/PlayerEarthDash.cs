/*
 * Implements a one-charge dash. When the cooldown is ready, it spawns a non-homing earth wave of
 * 10 spikes along the input. On exit the wave is stopped unless empowered, so an empowered wave
 * keeps running by itself. The reference is cleared in both cases.
 */
using UnityEngine;

public partial class Player
{
    public class EarthDashState : BaseDashState
    {
        public static new string staticID = "EarthDash";
        EarthWave currentEW;

        int waveCount;
        public EarthDashState(FSM fsm, Player parentPlayer)
        : base(staticID, fsm, parentPlayer)
        {
            hasEmpowered = true;
            InitChargeSkillSettings(1, 0, skillData, this);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (cooldownReady)
            {
                CreateSpikeWave();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (cooldownReady)
            {
                // Only a normal dash cuts the wave short when the dash ends.
                if (currentEW != null && !IsEmpowered)//stop the currentWave unless empowered
                {
                    currentEW.StopWave();
                }
                // Cleared even when the wave keeps running, so the next dash cannot stop an
                // earlier wave.
                currentEW = null;                              
            }
        }
        void CreateSpikeWave()
        {
            currentEW = ChaosInst<EarthWave>(EarthWave.Prefab, parent.transform.position);
            currentEW.SetSkillData(parent.skillCategory, skillID, -1);
            currentEW.moveVector = inputVector;
            // One value sets both the maximum wave count and the pool size, so the pool exactly
            // fits the spikes.
            waveCount = 10;
            currentEW.maxWaveCount = waveCount;
            currentEW.wavePoolSize = waveCount;
            currentEW.waveStartDelay = 0;
            currentEW.spawnRate = 0.025f;
            currentEW.destroyDelay = .0625f;
            currentEW.homing = false;
            currentEW.singleHitOnly = false;
            currentEW.loseDamageOnCollisions = false;
            currentEW.stopWaveOnHit = false;
            currentEW.disableCastingCircle = true;
            currentEW.playSoundOnce = true;
            SoundManager.PlayAudioWithDistance("RockExplode", parent.transform.position, null, 24f, -1, 1.1f);
        }
    }
}
