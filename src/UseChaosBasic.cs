/*
 * Runs a three-hit basic melee combo. On each ExecuteAttack it stops movement, updates the combo
 * count and self-transition, then spawns a ChaosBasic object. The object moves along the aim and
 * knocks back along it.
 */
using UnityEngine;

public partial class Player
{
    // UseChaosBasic
    public class UseChaosBasic : MeleeAttackState
    {
        public static string staticID = "UseChaosBasic";

        private ChaosBasic currentCB;

        public UseChaosBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isMeleeSkill = true;
            isProjectileSkill = true;
            hasEmpowered = true;

            // Empowered is set true here, and the empty SetEmpowered override means calls to that
            // method leave it unchanged.
            empoweredStat.CurrentValue = true;

            setParent = false;
            destroyAttackObjectOnExit = false;

            maxComboCount = 3;

            animStartTime = 0.15f;
            animExecTime = 0.3f;

            baseCancelThreshold = 0.45f;
            finalCancelThreshold = 0.6f;

            baseRunThreshold = odPauseValue;
            finalRunThreshold = 0.85f;

            baseExitThreshold = 1f;
            finalExitThreshold = 1f;

            flipObjectForBackhand = false;

            // Move speed is overridden to 10 for normal hits and 16 for the final hit of the
            // combo.
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 10f, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 16f, 10, VarStatModType.OverrideWithMods);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
        }

        public override void ExecuteAttack()
        {
            parent.movement.EndMovement();

            HandleComboCount(comboCounter);
            // Both handlers take the current comboCounter before the object spawns.
            HandleSelfTransition(comboCounter);

            CreateChaosBasic();
        }

        private void CreateChaosBasic()
        {
            // Spawns 0.25 units along the aim from the attack origin, plus a random offset inside
            // a 0.4 radius, so repeated hits scatter slightly.
            currentCB = this.ChaosInst<ChaosBasic>(
                ChaosBasic.Prefab,
                (Vector2)parent.attackOriginTrans.position
                    + ((Vector2)inputVector * 0.25f) + (Random.insideUnitCircle * 0.4f));

            // Owner references are set by hand because the object is not parented to the player
            // (setParent is false).
            currentCB.parentObject = parent.gameObject;
            currentCB.parentEntity = parent;

            currentCB.moveVector = inputVector;

            currentCB.attackBox.SetAttackInfo(parent.skillCategory, skillID);

            currentCB.attackBox.knockbackOverwriteVector = inputVector;
        }
    }
}
