/*
 * Blizzard skill. A normal cast spawns one Blizzard three units along the input direction, with
 * duration and hit count read from skill data; empowerment makes it 1.25 times larger and adds two
 * hits and 0.5 duration. The ultimate returns early and instead spawns four level-2 blizzards
 * around the player, with no empowerment bonus or casting circle colour.
 */
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public class SummonBlizzardState : SkillState
    {
        public static string staticID = "SummonBlizzard";

        Blizzard currentSB;

        float spawnDist = 3f;

        public SummonBlizzardState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;

            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override string OnEnterAnimStr { get => parent.PBAoEAnimStr; }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            if(isUltimate)
            {
                ExecuteUltimate();
                return;
            }

            currentSB = this.ChaosInst<Blizzard>(Blizzard.Prefab, parent.transform.position + (Vector3)(inputVector * spawnDist));
            currentSB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentSB.duration = skillData.GetValue<float>("duration");
            currentSB.maxHitCount = skillData.GetValue<int>("hitCount");
            currentSB.castingCircleColor = CastingCircle.defaultColor;

            //CorePowerMods
            if(IsEmpowered)
            {
                // Applied after the skill-data values, so the bonus stacks on them: a 3 duration
                // becomes 3.5.
                currentSB.transform.localScale *= 1.25f;
                currentSB.maxHitCount += 2;
                currentSB.duration += 0.5f;
            }

            CameraController.ShakeCamera(0.4f);
        }

        private void ExecuteUltimate()
        {
            // This local hides the 3 field; the ring uses 4.25.
            float spawnDist = 4.25f;

            for (int i = 0; i < 4; i++)
            {
                // Each blizzard is placed at GetCirclePositionVector(4, i) scaled by 4.25,
                // relative to the player.
                currentSB = this.ChaosInst<Blizzard>(Blizzard.Prefab, Globals.GetCirclePositionVector(4, i) * spawnDist + (Vector2)parent.transform.position);
                currentSB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 2);
                currentSB.duration = skillData.GetValue<float>("duration");
                currentSB.maxHitCount = skillData.GetValue<int>("hitCount");
            }
        }
    }
}
