/*
 * Implements two Pyro skill states for the player. One spawns a fire breath in front of the attack
 * origin, doubled side by side when empowered, and shakes the camera. The other fires a projectile
 * one unit ahead along the aim, giving it a stronger follow-up attack when empowered.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    #region Pyro

    /// <summary>
    /// Spawns a breath attack ahead of the attack origin and rotates it to the aim. When empowered,
    /// it spawns two breaths instead, offset to each side.
    /// </summary>
    public class UseDragonBreath : SkillState
    {
        public UseDragonBreath(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0f, 0.2f, 0.1f, 0.6f, 0.8f, 1f);
        }

        public static string staticID = "UseDragonBreath";

        DragonBreath currentDB;
        Vector2 atkPosition, perpendVec;
        ChaosQuickStopwatch blastStopwatch = new ChaosQuickStopwatch(0.2f);

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.PBAoEAnimStr;
            }
        }

        public override void ExecuteSkill()
        {
            // The breath is centred 1.375 units along inputVector from the attack origin.
            atkPosition = (Vector2)parent.attackOriginTrans.position + (inputVector * 1.375f);
            
            if (IsEmpowered)
            {
                // When empowered, the two breaths sit 1.25 perpendicular vectors either side of
                // that point.
                perpendVec = Globals.GetPerpendicular(inputVector) * 1.25f;
                CreateDragonBreath(atkPosition + perpendVec);
                CreateDragonBreath(atkPosition - perpendVec);
            }
            else
            {
                CreateDragonBreath(atkPosition);
            }

            // Unlike most states here, the breaths are created before base.ExecuteSkill runs.
            base.ExecuteSkill();
            CameraController.ShakeCamera(0.2f);
        }

        void CreateDragonBreath(Vector2 givenPosition)
        {
            currentDB = this.ChaosInst<DragonBreath>(DragonBreath.Prefab, givenPosition, Globals.GetRotationQuaternion(inputVector));
            currentDB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentDB.attack.knockbackOverwriteVector = inputVector;
            currentDB.attackVector = inputVector;
            currentDB.facingDirection = parent.facingDirection;
        }
    }

    /// <summary>
    /// Fires one projectile from one unit ahead of the attack origin along inputVector.
    /// </summary>
    public class UseCurrentBurst : ProjectileAttackState
    {
        public UseCurrentBurst(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.55f, odPauseValue, 1f);
        }

        public static string staticID = "UseCurrentBurst";

        CurrentBurst currentCB;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentCB = (CurrentBurst)CreateProjectile(CurrentBurst.Prefab, (Vector2)parent.attackOriginTrans.position + inputVector, setAtkInfo: true);

            // When empowered, the projectile's followupAtkLevel is set to 3. Otherwise the
            // projectile keeps its own default, because this line is skipped.
            if (IsEmpowered)
                currentCB.followupAtkLevel = 3;

            FireProjectile(currentCB, inputVector);
            CameraController.ShakeCamera(0.25f);
        }
    }
    #endregion



}
