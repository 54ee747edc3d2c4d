/*
 * Player wave skill that spawns a PoisonWave at the player and sends it along the input direction
 * when the skill executes.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonPoisonWave : SkillState
    {
        public static string staticID = "SummonPoisonWave";
        private GameObject wavePrefab;
        private Wave currentPW;

        public SummonPoisonWave(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
            // The prefab is loaded once, when the state is constructed, and reused for every cast.
            wavePrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PoisonWave.prefab");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Each cast creates a new wave; currentPW refers only to the latest one.
            currentPW = this.ChaosInst<Wave>(wavePrefab, parent.transform.position);
            currentPW.moveVector = inputVector;
            currentPW.SetSkillData(parent.skillCategory, skillID);
        }
    }
}
