/*
 * Player wave skill that spawns a ThunderWave at the player and moves it along the input
 * direction. Empowered casts change its spawn rate and have it play its sound once.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonThunderWaveState : SkillState
    {
        public static string staticID = "SummonThunderWave";
        private ThunderWave currentTW;

        public SummonThunderWaveState(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;
            hasEmpowered = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            currentTW = this.ChaosInst<ThunderWave>(ThunderWave.Prefab, parent.transform.position);
            currentTW.moveVector = inputVector;
            currentTW.SetSkillData(parent.skillCategory, skillID);

            // When empowered, the spawn rate is set to 0.025 and the sound is played only once.
            if (IsEmpowered)
            {
                currentTW.spawnRate = 0.025f;
                currentTW.playSoundOnce = true;
            }
        }
    }
}
