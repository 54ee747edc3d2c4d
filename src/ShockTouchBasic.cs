/*
 * A four-hit shock melee combo whose attack objects are neither attached nor destroyed on exit.
 * Each hit stops movement, places its object one input vector ahead of the attack origin and draws
 * a lightning trail back from the origin. Only an empowered final hit marks the object as
 * empowered.
 */
using UnityEngine;

public partial class Player : Entity
{
    public class ShockTouchBasic : MeleeAttackState
    {
        public static string staticID = "ShockTouchBasic";

        private ShockTouchObject shockTouchObj;
        private Vector2 attackPos;

        public ShockTouchBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isMeleeSkill = true;
            hasEmpowered = true;
            attackPrefab = ShockTouchObject.Prefab;
            // The spawned objects stay in the world after the state ends.
            destroyAttackObjectOnExit = false;
            // With no parent, the rotation uses inputVector unmirrored.
            setParent = false;
            maxComboCount = 4;
            animStartTime = 0.25f;
            animExecTime = 0.30f;
            baseCancelThreshold = 0.4f;
            finalCancelThreshold = 0.6f;
            baseRunThreshold = 0.8f;
            finalRunThreshold = 0.9f;
            baseExitThreshold = 1;
            finalExitThreshold = 1.15f;
            flipObjectForBackhand = false;
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 12, 10, VarStatModType.OverrideWithMods, false, false);
            // Shares one mod, so the final hit moves at the same speed as the others.
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
            // Makes OnEnter call HandleRepeatLock with the lock off.
            autoHoldCombo = true;
        }
        public override void ExecuteAttack()
        {
            base.ExecuteAttack();
            // Stops the lunge as soon as the hit lands.
            parent.movement.EndMovement();
            attackPos = parent.attackOriginTrans.position;
            // For example, an origin at (2,0) with input (1,0) puts the object at (3,0).
            currentAttackObject.transform.position = (Vector3)(attackPos + inputVector);
            // The trail runs from the origin back half an input vector, so (2,0) to (1.5,0) for
            // that input.
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningCompactTrail").Emit(attackPos,
                attackPos - inputVector * 0.5f, -1, false, -1f, true, -1f, 0f, null, true);
            shockTouchObj = (ShockTouchObject)currentAttackObject;
            // calcComboCounter is 0 only on the last hit.
            shockTouchObj.isEmpowered = IsEmpowered && calcComboCounter == 0;
            shockTouchObj.attackVec = inputVector;
        }
    }
}
