using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Controller for summoning IonSpikes from under the ground
    /// </summary>
    public class UseIonSpike : Player.SkillState
    {
        public static string staticID = "UseIonSpike";

        // Variables
        private IonSpike currentIS;
        private float attackRange = 10;
        private ChaosQuickStopwatch spikeStopwatch = new ChaosQuickStopwatch(1.5f);

        /// <summary>
        /// Constructor. Charges are set from the skilldata's spawn count
        /// </summary>
        public UseIonSpike(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, 0.6f, 1f);
            // The charge count comes from the skill data's "spawnCount", with -1 as the fallback.
            InitChargeSkillSettings(skillData.GetValue<int>("spawnCount", -1), 0f, skillData, this);
        }

        /// <summary>
        /// Overridable ExecuteSkill class where we create the actual skill
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The 1.5 s stopwatch is started only if idle, and every spike gets this same
            // instance, so spikes cast inside one window share its timing.
            if(!spikeStopwatch.IsRunning)
            {
                spikeStopwatch.IsRunning = true;
            }

            // create IonSpike and calculate the input vector
            currentIS = this.ChaosInst<IonSpike>(IonSpike.Prefab, (Vector2)parent.attackOriginTrans.position + inputVector);
            currentIS.attack.SetAttackInfo(parent.skillCategory, skillID);

            currentIS.attackVector = inputVector;
            currentIS.maxRange = attackRange;
            currentIS.delayStopwatch = spikeStopwatch;
            currentIS.isEmpowered = IsEmpowered;
        }
    }
}
