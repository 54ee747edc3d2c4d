using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Creates a MindControlCloud at the player's position.
    /// </summary>
    public partial class UseMindControlCloud : Player.SkillState
    {
        // Variables
        private MindControlCloud currentMC;

        /// <summary>
        /// Constructor
        /// </summary>
        public UseMindControlCloud(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.05f, 0.2f, 0.4f, 0.6f, 0.8f, 1f);
        }

        /// <summary>
        /// Overrides the Entry anim to use the GSlamAnim
        /// </summary>
        public override string OnEnterAnimStr
        {
            get { return parent.GSlamAnimStr; }
        }

        /// <summary>
        /// Creates the MindControlCloud and sets up its variables
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Spawns at the player's feet.
            currentMC = this.ChaosInst<MindControlCloud>(MindControlCloud.Prefab, parent.transform.position);
            currentMC.attack.SetAttackInfo(parent.skillCategory, skillID);
            // Empowered casts last 1.75 s longer; for example, a data duration of 5 gives 6.75.
            currentMC.duration = skillData.GetValue<float>("duration", -1) + (IsEmpowered ? 1.75f : 0);
        }
    }
}
