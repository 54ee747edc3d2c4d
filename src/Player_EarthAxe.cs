/*
 * Throws an earth axe. ExecuteSkill spawns it just ahead of the player and sets its skill level (2
 * if empowered, else 1). Empowered throws also get a higher arc, a wider radius, one fewer
 * rotation and the alternate sprite. The axe is then thrown a fixed range along the input, with
 * camera shake, sound and directional debris.
 */
using UnityEngine;

public partial class Player
{
    public class UseEarthAxe : SkillState
    {
        // CLASS VARIABLES
        public static string staticID = "UseEarthAxe";

        private EarthAxe currentEA;
        private Vector2 spawnPosition;        
        private float throwRange = 5f;

        // CONSTRUCTOR
        public UseEarthAxe(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            allowSelfTransition = true;
            allowRepeating = true;
            SetAnimTimes(0f, 0.2f, 0.25f, 0.45f, odPauseValue, 1f);
            InitChargeSkillSettings(2, 0.25f, skillData, this);
        }

        // OVERRIDES
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            spawnPosition = parent.transform.position;
            // The spawn point is a quarter unit along inputVector, but the throw target below is
            // measured from the unshifted player position.
            currentEA = this.ChaosInst<EarthAxe>(EarthAxe.Prefab, spawnPosition + inputVector * 0.25f);

            // Attack stats
            currentEA.SetSkillInfo(parent.skillCategory, skillID, IsEmpowered ? 2 : 1);
            currentEA.positionOffset = -inputVector * odPauseValue;
            if (IsEmpowered)
            {
                currentEA.throwHeight = 6f;
                currentEA.attackRadius = 3f;
                currentEA.rotationCount--;
                currentEA.SetSprite(1);
            }

            // With throwRange 5, a player at (0,0) aiming (1,0) targets (5,0).
            currentEA.ThrowToTargetVector(spawnPosition + inputVector * throwRange);
            CameraController.ShakeCamera(0.2f, false);
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            RockBurstDirectionalEffect rbde = PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect");
            // .normalized applies only to the up or down vector, so the debris direction is
            // inputVector plus a unit vertical step, pointing down when the player faces down.
            rbde.EmitSingle(RockDebrisType.Default, 2, parent.attackOriginTrans.position, null,
                Globals.GetRotationVector((Vector3)inputVector + (parent.facingDirection == FacingDirection.Down ? Vector3.down : Vector3.up).normalized));
        }
    }
}
