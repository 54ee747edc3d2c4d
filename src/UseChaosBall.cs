/*
 * Fires one charged chaos ball projectile along the aim on each execute, with 5 sub-projectiles,
 * and plays its sound.
 */
using UnityEngine;

public partial class Player
{
    // UseChaosBall
    public class UseChaosBall : ProjectileAttackState
    {
        public static string staticID = "UseChaosBall";

        private ChaosBall currentCB;

        public UseChaosBall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, odPauseValue, 1f);
            // Charge settings 2 and 0.25 go to InitChargeSkillSettings with this skill's data;
            // self-transition and repeating are both enabled for this state.
            InitChargeSkillSettings(2, 0.25f, statData: skillData, skillState: this);

            allowSelfTransition = true;
            allowRepeating = true;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CreateChaosBall();

            SoundManager.PlayAudioWithDistance("ChaosBall", parent.transform.position, null, 24f);
        }


        private void CreateChaosBall()
        {
            currentCB = (ChaosBall)CreateProjectile(ChaosBall.Prefab, parent.attackOriginTrans.position);

            currentCB.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            currentCB.subProjCount = 5;

            FireProjectile(currentCB, inputVector);
        }
    }
}
