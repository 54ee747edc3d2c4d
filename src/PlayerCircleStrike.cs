/*
 * Implements an instant area skill. Each entry spawns an AquaVortex with hit count and interval
 * taken from skill data, and turns off collisions with enemy floor colliders until exit. Self
 * transition, repeating and two charges are enabled on this state.
 */
using UnityEngine;

public partial class Player
{
    public class CircleStrikeState : SkillState
    {
        public static new string staticID = "CircleStrike";
        AquaVortex currentAV;

        public CircleStrikeState(FSM parentFSM, Player parentEntity)
        : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;

            allowSelfTransition = true;
            allowRepeating = true;

            SetAnimTimes(.15f, .2f, .3f, odPauseValue, 0.85f, 1f);
            InitChargeSkillSettings(2, 0, skillData, this);
        }

        public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }

        public override void OnEnter()
        {           
            base.OnEnter();
            CreateAquaVortex();
            parent.ToggleEnemyFloorCollisions(false);
            // Marked executed as soon as the state is entered, rather than at an animation time.
            SkillExecuted = true;
            CameraController.ShakeCamera(0.3f,false);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
        }

        void CreateAquaVortex()
        {
            currentAV = ChaosInst<AquaVortex>(AquaVortex.Prefab);
            currentAV.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentAV.hitCount = skillData.GetValue<int>("hitCount");
            currentAV.hitInterval = skillData.GetValue<float>("damageInterval");
            // The vortex receives the empowered flag as it is at spawn time.
            currentAV.isEmpowered = IsEmpowered;
        }
    }
}
