/*
 * Spawns IceChakram objects that orbit the player. A normal cast throws them from ExecuteSkill,
 * while the ultimate variant does all of its work in OnEnter. Every chakram is built by
 * CreateIceChakram, which sets its orbit, radius, speed and growth and then applies the empowered
 * and ultimate changes on top. currentIC only holds the chakram made by the most recent call.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    /// <summary>
    /// Throws 3 IceChakrams in opposite directions that travel in a circle around the player
    /// </summary>
    public class UseIceChakram : Player.SkillState
    {
        public static string staticID = "UseIceChakram";

        // Variables
        private IceChakram currentIC;
        private Vector3 ultVector;
        /// <summary>
        /// Number of chakrams in a normal cast, spaced with
        /// Globals.GetCirclePositionVector(spawnCount, i).
        /// </summary>
        private int spawnCount = 3;
        /// <summary>
        /// Passed to each chakram as its expandRate; empowered casts multiply it by 1.5, so 1.25
        /// becomes 1.875.
        /// </summary>
        private float expandRate = 1.25f;
        private float maxRadius = 6;
        /// <summary>
        /// Number of loop passes in CreateUlt; each pass makes two chakrams, so the ultimate makes
        /// 6.
        /// </summary>
        private int ultCount = 3;

        /// <summary>
        /// Constructor
        /// </summary>
        public UseIceChakram(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            hasEmpowered = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        /// <summary>
        /// Checks for animations on entering
        /// </summary>
        public override string OnEnterAnimStr
        {
            // Facing Right or Down uses the forehand animation; Up, Left and any other facing use
            // the backhand animation.
            get { return parent.facingDirection == FacingDirection.Right || parent.facingDirection == FacingDirection.Down? parent.ForehandAnimStr : parent.BackhandAnimStr;  }
        }

        /// <summary>
        /// Overridable enter function for adding skillstate on enter functionalty
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // The ultimate plays its animation, spawns its chakrams, starts the cooldown and marks
            // the skill as executed, all on entry.
            if(isUltimate)
            {
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, animExecTime);
                CreateUlt();
                StartCooldownTimer();
                SkillExecuted = true;
            }          
        }

        /// <summary>
        /// Overrider for setting up the skillstate
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // effects
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").
                Emit(100, parent.transform.position);
            for (int i = 0; i < spawnCount; i++)
            {
                // Every normal chakram orbits at maxRadius 6 with speed 8, faster than the
                // ultimate's speed of 5.
                CreateIceChakram(Globals.GetCirclePositionVector(spawnCount, i), maxRadius, 8f);
            }

            CameraController.ShakeCamera(0.2f);
        }

        /// <summary>
        /// Creates an icechakram and sets up it's variables
        /// </summary>
        private IceChakram CreateIceChakram(Vector3 givenVector, float givenRadius = 7, float givenSpeed = 6)
        {
            SoundManager.PlayAudioWithDistance("IceFormQuick", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
            // The spawn point is offset from the attack origin by the same vector that sets the
            // starting orbit angle, so each chakram begins on its own path around the player.
            currentIC = this.ChaosInst<IceChakram>(IceChakram.Prefab, parent.attackOriginTrans.position + givenVector);
            currentIC.name += parent.gameObject.name;
            // The orbit follows the player's hurtbox transform rather than the spawn point.
            currentIC.parentTrans = parent.hurtBoxTransform;
            currentIC.movement.InitOrbitAngle(givenVector, false);

            currentIC.maxRadius = givenRadius;
            currentIC.orbitSpeed = givenSpeed;
            currentIC.expandRate = expandRate;

            // Empowered chakrams grow 1.5 times as fast and are set to return to the center with a
            // minimum return radius of 3.
            if(IsEmpowered)
            {
                currentIC.expandRate *= 1.5f;
                currentIC.returnToCenter = true;
                currentIC.minReturnRadius = 3f;
            }

            if(isUltimate)
            {
                currentIC.resetDelay = 2f;
            }

            currentIC.attack.SetAttackInfo(parent.skillCategory, skillID, newIsUltimate: isUltimate);
            return currentIC;
        }

        /// <summary>
        /// Creates the ultimate's icechakrams in pairs of opposite directions
        /// </summary>
        private void CreateUlt()
        {
            for (int i = 0; i < ultCount; i++)
            {
                // The ultimate uses the 6-position circle but only indices 0 to 2; the negated
                // vector on the next line fills the opposite side of each one.
                ultVector = Globals.GetCirclePositionVector(6, i);
                CreateIceChakram(ultVector, maxRadius, 5);
                CreateIceChakram(-ultVector, maxRadius, 5);
            }
        }
    }
}
