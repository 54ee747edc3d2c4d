/*
 * Defines the basic lightning melee combo. Each swing spawns a BoltRail attack object that stays
 * in the scene after the state exits. The MeleeAttackState base uses the five-hit limit,
 * thresholds and movement modifiers set in the constructor. HandleComboCount sets up the rail on
 * the first hit so that it adds lightning bursts under this skill's burst ID, shakes the camera on
 * the last hit, and emits a spark on every hit at the attack origin offset by the input direction.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class BoltRailBasic : MeleeAttackState
    {
        /// <summary>
        /// Skill ID given to the rail for the lightning bursts it adds.
        /// </summary>
        private const string burstSkillID = "LightningBurstBasic";
        public static new string staticID = "BoltRailBasic";

        BoltRail currentRail;
        public BoltRailBasic(FSM parentFSM, Player parentEntity)
        : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            hasEmpowered = true;
            attackPrefab = BoltRail.Prefab;
            // Rails are left in the scene when the state exits instead of being destroyed with it.
            destroyAttackObjectOnExit = false;

            updateSkillLevel = false;

            maxComboCount = 5;

            animStartTime = 0.3f;
            animExecTime = 0.35f;

            baseCancelThreshold = 0.45f;
            finalCancelThreshold = 0.65f;

            baseRunThreshold = 0.85f;
            finalRunThreshold = 0.9f;

            baseExitThreshold = 1f;
            finalExitThreshold = 1.1f;

            flipObjectForBackhand = false;

            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 0.125f, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 0.125f, 10, VarStatModType.OverrideWithMods);

            autoHoldCombo = true;

            // One sound name per combo hit, with all five set to the same clip.
            sfxNames = new string[maxComboCount];
            for (int a = 0; a < maxComboCount; a++)
            {
                sfxNames[a] = "BoltRailBasic";
            }
        }

        public override void PlayAnimation(int attackCount)
        {
            // The final hit (attackCount equal to maxComboCount, here 5) plays the backhand
            // animation, and hits 1 to 4 play the forehand. Each starts at animStartTime.
            parent.anim.PlayDirectional(attackCount == maxComboCount
           ? parent.BackhandAnimStr
           : parent.ForehandAnimStr,
           -1, animStartTime);
        }

        public override void HandleComboCount(int attackCount)
        {
            base.HandleComboCount(attackCount);
            // calcComboCounter is updated by the base call. Only when it is 0 and an attack object
            // exists is that object taken as a BoltRail and given burst settings and the current
            // empowered flag.
            if (calcComboCounter == 0  && currentAttackObject != null)
            {
                currentRail = currentAttackObject as BoltRail;
                currentRail.addLightningBurst = true;
                currentRail.category = parent.skillCategory;
                currentRail.burstSkillID = burstSkillID;
                currentRail.isEmpowered = IsEmpowered;
            }
            else if (calcComboCounter == maxComboCount - 1)
            {
                CameraController.ShakeCamera(0.2f);
            }
            //particles
            PoolManager.GetPoolItem<ParticleEffect>("LightningStart")
                 .Emit(1, (Vector2)parent.attackOriginTrans.position + inputVector, null, Globals.GetRotationVector(inputVector));
        }

    }
}
