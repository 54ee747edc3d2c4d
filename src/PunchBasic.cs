/*
 * A five-hit punch combo that lunges along the aim on each hit. The last hit stops movement when
 * it starts, then resumes that movement and fires an air-burst effect when it lands. Movement is
 * ended on every exit.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class PunchBasic : MeleeAttackState
    {
        public static string staticID = "PunchBasic";
        public PunchBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            attackPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/" + "PunchBasic" + ".prefab");
            // Step 1 and every odd step are forehand.
            alwaysStartForehand = true;
            maxComboCount = 5;
            setParent = true;
            animStartTime = 0.25f;
            animExecTime = 0.30f;
            baseCancelThreshold = 0.45f;
            finalCancelThreshold = 0.55f;
            // The exit threshold uses odPauseValue instead of a plain number.
            baseExitThreshold = odPauseValue;
            // Every punch moves along the aim, even without input.
            forceMovement = true;
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 2, 10, VarStatModType.OverrideWithMods, false, false);
            // The last hit uses a much larger move value than the others.
            finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 50, 10, VarStatModType.OverrideWithMods, false, false);
            animNames = new string[]
            {
                "Punch",
                "Punch",
                "Punch",
                "Punch",
                "PunchFinal"
            };
        }
        public override void GetAttackAndMoveVectors(int attackCount)
        {
            base.GetAttackAndMoveVectors(attackCount);
            // Stops movement at the start of the last hit, so the player stands still until the
            // attack executes.
            if (attackCount == maxComboCount)
            {
                parent.movement.EndMovement();
            }
        }
        public override void ExecuteAttack()
        {
            base.ExecuteAttack();
            // Last attack in chain
            if (comboCounter == maxComboCount)
            {
                // Resumes movement along the stored movementVector, with an air burst in that
                // direction.
                parent.movement.MoveToMoveVector();
                DashAirBurstPool.Burst(parent.attackOriginTrans.position, movementVector);
            }
        }
        /// <summary>
        /// Stops any lunge carried over from the last hit when the state ends.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
        }
    }
}
