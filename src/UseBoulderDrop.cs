/*
 * Spawns a boulder-drop attack in front of the player when the skill executes.
 */
using UnityEngine;

public partial class Player
{
    // UseBoulderDrop
    public class UseBoulderDrop : SkillState
    {
        public static string staticID = "UseBoulderDrop";

        private BoulderDrop currentBD;

        // Parameters loaded from JSON
        // none

        // Constant parameters
        private float spawnRange = 4f;

        public UseBoulderDrop(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.ForehandAnimStr;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The spawn point comes from GetLinecastVector, traced from the player toward a point
            // 4 units along the aim against all wall and obstacle layers, then shifted back one
            // inputVector toward the player.
            currentBD = this.ChaosInst<BoulderDrop>(
                BoulderDrop.Prefab,
                ((Vector2)parent.transform.position).GetLinecastVector(
                    (Vector2)parent.transform.position + (inputVector * spawnRange), ChaosCollisions.layerAllWallAndObst)
                - (Vector2)inputVector);

            currentBD.attack.SetAttackInfo(parent.skillCategory, skillID);
        }
    }
}
