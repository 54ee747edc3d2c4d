/*
 * Implements a charge skill that throws an ice trap from the attack origin to a point 4 units
 * along the input. The trap arms after 0.5, triggers within radius 1, lasts the duration from
 * skill data and attacks enemies. The charge count comes from the skill data's spawnCount.
 */
using UnityEngine;

public partial class Player
{
    public class DropIceBombState : SkillState
    {
        public static new string staticID = "DropIceBomb";
        IceTrap currentIT;

        float armTimeMultiplier = 0.5f,
              triggerRadius = 1f,
              throwRange=4;

        public DropIceBombState(FSM parentFSM, Player parentEntity)
        : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.1f, 0.35f, 0.6f, 1f);
            InitChargeSkillSettings(skillData.GetValue<int>("spawnCount"), 0.5f, skillData, this);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentIT = ChaosInst<IceTrap>(IceTrap.Prefab, parent.transform.position);
            currentIT.armTime = armTimeMultiplier;
            currentIT.duration = skillData.GetValue<float>("duration");
            currentIT.triggerCollider.radius = triggerRadius;
            currentIT.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            currentIT.attackEnemies = true;

            // The landed height is read from the sprite's local height before the next line moves
            // the sprite to the attack origin, so this order matters.
            currentIT.throwScript.landedHeight = currentIT.throwScript.spriteTrans.localPosition.y;
            currentIT.throwScript.spriteTrans.position = parent.attackOriginTrans.position;
            currentIT.throwScript.spriteStartPosition = parent.attackOriginTrans.localPosition;
            // For example, a player at (2, 3) with input (1, 0) throws to (6, 3).
            currentIT.throwScript.targetPosition = (Vector2)parent.transform.position + inputVector * throwRange;
            currentIT.throwScript.throwHeight = 1.75f;
            currentIT.throwScript.baseFlightTime = 0.25f;
            // The trap starts its throw on its own once these fields are set.
            currentIT.throwScript.initiateOnStart = true;
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);
        }
    }
}
