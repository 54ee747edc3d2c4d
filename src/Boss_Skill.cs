/*
 * Base state for boss attacks. On enter it refreshes the difficulty, picks a random target, faces
 * it, computes a unit aim vector and optionally starts the power-up effect. On exit it drops the
 * effect only when leaving for idle, hurt or dead. ExitTransition chains attacks through
 * TransitionToNextState, and ChaosInst defaults spawns to the boss position under bossObjects.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public class BossSkillState : SkillState
    {
        public Boss parent;

        public BossSkillState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt, 0, 0, 0, 0, 0, false)
        {
            parent = newEnt;
            spellCastColor = Enemy.armorCastColor;
        }
        
        /// <summary>
        /// Both the windup and the exit shrink from 0.5 to 0.375 seconds as difficulty rises.
        /// </summary>
        public override float StdWindupTime { get { return Mathf.Lerp(.5f, .375f, currentDiffValue); } }
        public override float StdExitTime { get { return Mathf.Lerp(.5f, .375f, currentDiffValue); } }

        public override void OnEnter()
        {
            currentDiffValue = parent.DifficultyValue;
            isLegendary = parent.IsLegendary;

            parent.UpdateTargetInfo();
            
            if(parent.closestTargetInfo != null)
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);

            UpdateTargetVector();
       
            if(usePowerUpEffect && !disablePowerUpEffect)
            {
                // The shared flag on the boss tells a following attack that the effect is already
                // running, so consecutive attack states carry it on.
                ActivatePowerUpEffect(spellCastColor, Enemy.armorCastColor2, parent.powerUpEffectActive);
                parent.powerUpEffectActive = true;
            }

            windupComplete = false;
            exitQueued = false;
        }

        public override void OnExit()
        {
            if(usePowerUpEffect)
            {
                // The effect persists across chained attacks and is cleared only when the pattern
                // ends in idle, hurt or dead.
                if(parent.fsm.nextStateName.Contains("Idle") || parent.fsm.nextStateName.Contains("Hurt") || parent.fsm.nextStateName.Contains("Dead"))
                {
                    DeactivatePowerUpEffect(false);
                    parent.powerUpEffectActive = false;
                }
            
                if(powerUpEffect != null)   
                    powerUpEffect.Deactivate();
            }
        }

        public override void ExitTransition()
        {
            parent.TransitionToNextState();
        }

        #region Boss Functions
        public override T ChaosInst<T>
        (
            GameObject givenPrefab, Vector2? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTransform = null
        )
        {
            return base.ChaosInst<T>
            (
                givenPrefab, 
                givenPosition ?? parent.transform.position,
                givenQuaternion ?? Quaternion.identity,
                parentTransform ?? parent.bossObjects
            );
        }
        #endregion

        #region Util Functions
        /// <summary>
        /// Aims from the attack origin to the target's hurtbox when useTargetHurtBox is set, and
        /// from the boss body otherwise. useTransform reads the live transforms instead of the
        /// cached positions. The result is zero when there is no target or a needed transform is
        /// missing.
        /// </summary>
        public override Vector2 UpdateTargetVector(bool updateInfo = false, bool useTransform = false)
        {
            if(updateInfo)
                parent.UpdateTargetInfo();

            if(parent.closestTargetInfo == null || (useTransform && (parent.closestTargetInfo.transform == null || parent.closestTargetInfo.hurtBoxTransform == null)))
                targetVector = Vector2.zero;
            else
            {
                targetVector = (Vector2)(useTargetHurtBox ? useTransform ? parent.closestTargetInfo.hurtBoxTransform.position : parent.closestTargetInfo.hurtBoxPosition : useTransform ? parent.closestTargetInfo.transform.position : parent.closestTargetInfo.position);
                // Normalised, so an offset of (3, 4) becomes (0.6, 0.8).
                targetVector = (useTargetHurtBox ? targetVector - (Vector2)parent.attackOriginTrans.position : targetVector - (Vector2)parent.transform.position).normalized;
            }
        
            return targetVector;
        }
        #endregion
    }
}
