/*
 * Player skill state that throws a SharkBait object toward the aim direction when the skill
 * executes. It copies the player, skill category, skill ID and empowered flag onto the bait, sets
 * the throw target, then plays a throw sound, a camera shake and a burst of particles at the
 * attack origin.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonShark : SkillState
    {
        public static string staticID = "SummonShark";
        private SharkBait currentSB;

        /// <summary>
        /// Throw distance in world units, scaled by inputVector, so a unit-length input aims 6.5
        /// units from the player.
        /// </summary>
        private float throwRange = 6.5f;

        public SummonShark(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0f, 0.2f, 0.1f, 0.35f, 0.6f, 1f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The bait spawns at the player's position and then travels out; currentSB keeps only
            // the latest bait.
            currentSB = this.ChaosInst<SharkBait>(SharkBait.Prefab, parent.transform.position);
            currentSB.player = parent;
            currentSB.namePostfix = parent.gameObject.name;
            currentSB.skillCategory = parent.skillCategory;
            currentSB.skillID = skillID;
            currentSB.isEmpowered = IsEmpowered;

            // The target is then pulled back by half the input vector, so for a player at (0,0)
            // with input (1,0) the throw aims at (6.5,0) and targetPosition ends at (6,0).
            currentSB.ThrowToTargetVector((Vector2)parent.transform.position + inputVector * throwRange);
            currentSB.targetPosition -= inputVector * 0.5f;

            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);
            CameraController.ShakeCamera(0.3f);

            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, parent.attackOriginTrans.position + (Vector3)inputVector * 0.5f,
                ParticleEffectOverrides.StartSpeed1p5);
        }
    }
}
