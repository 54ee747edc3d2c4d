using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Creates magsphere centered on player
    /// </summary>
    public class UseMagSphere : Player.SkillState
    {
        public static string staticID = "UseMagSphere";

        // Variables
        private MagSphere currentMS;

        /// <summary>
        /// Constructor
        /// </summary>
        public UseMagSphere(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            isBuffSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
        }

        /// <summary>
        /// Anim override for use on state enter
        /// </summary>
        public override string OnEnterAnimStr
        {
            // Point-blank AoE pose on enter.
            get { return parent.PBAoEAnimStr; }
        }

        /// <summary>
        /// Overridable function for adding skillstate on enter functionality
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Everything happens on enter, so the skill counts as executed immediately.
            CreateMagSphere();
            LightningBurst.CreateBurst(parent.attackOriginTrans.position);  

            SkillExecuted = true;
        }

        /// <summary>
        /// Creates the magsphere object and sets it's properties
        /// </summary>
        private void CreateMagSphere()
        {
            // Only one sphere per state: the previous one is destroyed before the new one is
            // created.
            if(currentMS != null && currentMS.gameObject != null)
            {
                Destroy(currentMS.gameObject);
            }
            currentMS = this.ChaosInst<MagSphere>(MagSphere.Prefab);
            currentMS.parentObject = parent.gameObject;
            currentMS.parentPlayer = parent;
            currentMS.followTrans = parent.transform;
            // Duration comes from the skill data, with -1 as the fallback.
            currentMS.duration = skillData.GetValue<float>("duration", -1);
            currentMS.skillCategory = parent.skillCategory;
            currentMS.isEmpowered = IsEmpowered;
        }
    }
}
