/*
 * Runs one hit of a melee combo for the player's state machine. OnEnter picks the combo step,
 * applies a move-speed mod and cancel threshold, reads the aim to set attack and movement vectors,
 * faces that way and plays a forehand or backhand animation. Update waits until the animation
 * reaches animExecTime and then calls ExecuteAttack once. ExecuteAttack spawns the attack object
 * and sizes, plays and orients it by how many hits remain. After that, ExitToSkillOrRunOrIdle
 * compares animation time with the cancel, run and exit thresholds, and OnExit advances
 * comboCounter and destroys or detaches the attack object.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;
public partial class Player : Entity
{
    public partial class MeleeAttackState : SkillState
    {
        public delegate void ExecuteAttackEvent(MeleeAttackState atkState);
        /// <summary>
        /// One-based step in the combo. OnEnter resets it to 1 when arriving from another state,
        /// and OnExit increments it and wraps it after maxComboCount, so with 3 hits it runs 1, 2,
        /// 3, 1.
        /// </summary>
        public int comboCounter = 1;
        /// <summary>
        /// With mouse aim, a cursor closer than this makes GetAttackAndMoveVectors return without
        /// moving, unless forceMovement is set.
        /// </summary>
        public float minDistForMove = 2.25f;
        public Vector3 spawnOffset = Vector3.zero;
        /// <summary>
        /// On the last hit, HandleSelfTransition allows a self-transition only when the animator
        /// speed is at least this value.
        /// </summary>
        public float minAnimSpeedForSelfTransition = 1.35f;
        public MeleeAttackState(string stateName, FSM parentFSM, Player parentEntity)
           : base(stateName, parentFSM, parentEntity)
        {
            allowSelfTransition = true;
            setParent = true;
            destroyAttackObjectOnExit = true;
            updateSkillLevel = true;
            maxComboCount = 3;
            repeatFinalHit = false;
            animStartTime = 0f;
            animExecTime = 0f;
            cancelThreshold = 1f;
            runThreshold = 1f;
            exitThreshold = 1f;
            // Each threshold keeps a base and a final copy because the working values are
            // reassigned on every hit. Subclasses can overwrite these copies after this
            // constructor runs, and the new values still take effect.
            baseCancelThreshold = cancelThreshold;
            finalCancelThreshold = cancelThreshold;
            baseRunThreshold = runThreshold;
            finalRunThreshold = runThreshold;
            baseExitThreshold = exitThreshold;
            finalExitThreshold = exitThreshold;
            baseAttackScale = 1f;
            penultimateAttackScale = 1f;
            finalAttackScale = 1f;
            scaleValue = 1f;
            scaleVector = Vector3.one;
            calcScaleVector = scaleVector;
            flipObjectForBackhand = true;
            alwaysStartForehand = false;
            alwaysStartBackhand = false;
            attackMoveModString = "MeleeAttackMoveSpeed";
            // The normal and final hits use separate mods under the same key, so OnExit can remove
            // whichever one was added by that string.
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 4, 10, VarStatModType.OverrideWithMods, false, false);
            finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 8, 10, VarStatModType.OverrideWithMods, false, false);
            allowDirectionChange = true;
            continueMovement = true;
            forceMovement = false;
            autoHoldCombo = false;
            autoSingleCombo = false;
        }
        public virtual void PlayAnimation(int attackCount)
        {
            // Starts from the unflipped scale so that a backhand flip from an earlier hit does not
            // carry over.
            calcScaleVector = scaleVector;
            // alwaysStartForehand makes odd steps forehand (1, 3, 5). alwaysStartBackhand makes
            // even steps forehand, so step 1 is a backhand. With neither flag set, the parent's
            // current choice is kept.
            parent.playForehandAnim = alwaysStartForehand ? attackCount % 2 == 1
                                : alwaysStartBackhand ? attackCount % 2 == 0
                                : parent.playForehandAnim;
            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animStartTime);
            // Uses parent.forehandAnimPlayed after the animation starts. When that hand was not
            // forehand, the object's x scale is mirrored.
            if (!parent.forehandAnimPlayed && flipObjectForBackhand)
                calcScaleVector.x *= -1f;
        }
        public virtual void HandleComboCount(int attackCount)
        {
            // Reset here on every hit; HandleSelfTransition, which runs next, may turn it off
            // again for the final hit.
            allowSelfTransition = true;
            scaleValue = baseAttackScale;
            // Hits left after this one. With maxComboCount 3, step 3 gives 0 (final scale) and
            // step 2 gives 1 (penultimate scale). repeatFinalHit lowers this by one, floored at 0,
            // so step 2 would also use the final scale.
            calcComboCounter = maxComboCount - attackCount;
            if (repeatFinalHit)
                calcComboCounter = Mathf.Max(0, calcComboCounter - 1);
            switch (calcComboCounter)
            {
                case 0:
                    scaleValue = finalAttackScale;
                    break;
                case 1:
                    scaleValue = penultimateAttackScale;
                    break;
                default:
                    break;
            }

            // play sfx
            if (sfxNames != null && sfxNames.Length > calcComboCounter)
            {
                // sfxNames and animNames are indexed by hits remaining, not by step. An array
                // shorter than that count skips the effect for the hit.
                SoundManager.PlayAudioWithDistance(sfxNames[calcComboCounter], parent.transform.position);
            }

            // play anims
            if (animNames != null && animNames.Length > calcComboCounter)
            {
                // Needs currentAttackObject already set, which is why this method runs inside
                // ExecuteAttack after the object is instantiated.
                currentAttackObject.anim.Play(animNames[calcComboCounter], -1, 0f);
            }
        }
        public virtual void HandleSelfTransition(int attackCount)
        {
            // Before the last hit, the base run and exit thresholds apply. On the last hit or
            // beyond, the final thresholds apply and self-transition depends on animator speed,
            // for example 1.35 by default.
            if (maxComboCount > attackCount)
            {
                allowSelfTransition = true;
                runThreshold = baseRunThreshold;
                exitThreshold = baseExitThreshold;
            }
            else
            {
                allowSelfTransition = parent.anim.speed >= minAnimSpeedForSelfTransition;
                runThreshold = finalRunThreshold;
                exitThreshold = finalExitThreshold;
            }
        }
        public virtual void SetMoveSpeedAndCancelThreshold(int attackCount)
        {
            // Only an exact count of zero remaining uses the final threshold and mod; every other
            // value uses the base ones.
            switch (maxComboCount - attackCount)
            {
                case 0:
                    cancelThreshold = finalCancelThreshold;
                    parent.movement.moveSpeedStat.AddMod(finalAttackMoveSpeedMod);
                    break;
                default:
                    cancelThreshold = baseCancelThreshold;
                    parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);
                    break;
            }
        }
        public virtual void GetAttackAndMoveVectors(int attackCount)
        {
            // When direction changes are off, hits after the first keep the vectors stored on the
            // first hit and only continue moving if that hit moved.
            if (!allowDirectionChange && attackCount > 1)
            {
                // continue movement on the first direction given in the chain
                if (continueMovement && movementApplied)
                    parent.movement.MoveToMoveVector();
                return;
            }

            inputVector = parent.inputDevice.GetAimVector();
            movementVector = inputVector;
            // With no aim input the attack points in the facing direction, but movementVector
            // stays zero so the player does not step.
            movementApplied = movementVector != Vector2.zero;
            if (!movementApplied)
            {
                inputVector = Entity.GetFacingDirectionVector(parent.facingDirection);
            }

            // forceMovement always moves along the attack direction and skips the mouse-distance
            // check.
            if (forceMovement)
            {
                movementApplied = true;
                movementVector = inputVector;
            }
            // don't move if the input distance is less than the minimum required distance
            else if (parent.inputDevice.IsMouseAim
                    && parent.inputDevice.GetMouseDist < minDistForMove)
            {
                // Returning here leaves moveVector unchanged, but inputVector is still set, so
                // OnEnter still faces the cursor.
                return;
            }
            parent.movement.moveVector = movementVector;
            parent.movement.MoveToMoveVector();
        }
        public virtual void ExecuteAttack()
        {
            // With setParent the object is attached to the attack origin. Otherwise it is placed
            // under the player's parent and does not follow the player.
            currentAttackObject = attackPrefab.ChaosInst<MeleeAttackObject>(setParent ? parent.attackOriginTrans : parent.transform.parent,
                parent.attackOriginTrans.position + spawnOffset);
            // Runs before the transform is set so that scaleValue and calcComboCounter are current
            // for this hit.
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);
            // new attack object starts here
            currentAttackObject.attackVector = inputVector;
            currentAttackObject.attackScript.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentAttackObject.attackScript.knockbackOverwriteVector = inputVector;

            rotationVector = inputVector;
            // When attached and not facing right, the rotation is built from a vector with its x
            // component negated. A detached object uses inputVector unchanged.
            if (!parent.isFacingRight && setParent)
            {
                rotationVector.x *= -1f;
            }
            currentAttackObject.transform.localEulerAngles = Globals.GetRotationVector(rotationVector);

            // For example, a backhand with scaleVector (1,1,1) and a final scale of 1.5 gives
            // (-1.5, 1.5, 1.5).
            currentAttackObject.transform.localScale = calcScaleVector * scaleValue;

            if (executeAttackEventHandler != null)
            {
                executeAttackEventHandler(this);
            }
        }
        /// <summary>
        /// Passes the lock state on to SetRepeatLock. OnEnter calls this with the lock on unless
        /// autoHoldCombo is set.
        /// </summary>
        public virtual void HandleRepeatLock(bool status, int attackCount)
        {
            SetRepeatLock(status);
        }
        /// <summary>
        /// The order matters. The counter is settled before the skill level and mods use it, and
        /// GetAttackAndMoveVectors sets inputVector before FaceTarget and PlayAnimation read it.
        /// </summary>
        public override void OnEnter()
        {
            BaseOnEnter();

            // Clears movement left over from the previous state before this hit's vectors are
            // applied.
            parent.movement.EndMovement();

            // A self-transition keeps the counter that OnExit advanced, which is what carries the
            // combo forward.
            if (fsm.previousStateName != fsm.currentStateName)
            {
                comboCounter = 1;
            }
            if (updateSkillLevel)
            {
                SetSkillLevel(comboCounter);
            }
            HandleRepeatLock(!autoHoldCombo, comboCounter);
            SetMoveSpeedAndCancelThreshold(comboCounter);
            GetAttackAndMoveVectors(comboCounter);
            parent.FaceTarget((Vector2)parent.transform.position + inputVector);
            PlayAnimation(comboCounter);
            // Makes Update wait for animExecTime before spawning the attack.
            attackExecuted = false;
        }
        public override void Update()
        {
            UpdateRepeatLock();
            // No exit check runs until the attack has spawned, so the hit cannot be cancelled
            // before it exists.
            if (!attackExecuted)
            {
                if (parent.anim.AnimPlayed(animExecTime))
                {
                    // execute attack
                    attackExecuted = true;
                    ExecuteAttack();
                }
                return;
            }
            ExitToSkillOrRunOrIdle();
        }
        public override void OnExit()
        {
            base.OnExit();
            UpdateRepeatLock();
            // Removes by key, so it works whichever of the two move-speed mods was added.
            parent.movement.moveSpeedStat.RemoveMod(attackMoveModString);
            comboCounter++;
            if (comboCounter > maxComboCount)
                comboCounter = 1;
            if (currentAttackObject != null)
            {
                // Once detached, the object stays under the player's parent after the state ends.
                if (destroyAttackObjectOnExit)
                    UnityEngine.Object.Destroy(currentAttackObject.gameObject);
                else
                {
                    currentAttackObject.transform.SetParent(parent.transform.parent);
                    // An object that was attached is re-rotated from the unmirrored inputVector,
                    // and when the player faces left calcScaleVector.x is negated. PlayAnimation
                    // resets calcScaleVector on the next hit.
                    if (setParent)
                    {
                        currentAttackObject.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
                        if (!parent.isFacingRight)
                            calcScaleVector.x *= -1f;
                        currentAttackObject.transform.localScale = scaleValue * calcScaleVector;
                    }
                }
            }
        }
        /// <summary>
        /// Checks in priority order: at cancelThreshold a skill or the auto combo, then at
        /// runThreshold a run if there is input, then at exitThreshold the default state. With
        /// every threshold at 1, nothing fires until the animation time reaches 1.
        /// </summary>
        public override bool ExitToSkillOrRunOrIdle()
        {
            currentAnimTime = parent.anim.GetAnimTime();
            // Handle attacking interrupts
            if (currentAnimTime >= cancelThreshold)
            {
                if (parent.HandleSkills(true))
                {
                    return true;
                }
                // Auto combo re-enters this state only before the last step, so the final hit
                // always ends by running or exiting.
                if (autoSingleCombo && comboCounter < maxComboCount)
                {
                    fsm.ChangeState(name, true);
                    return true;
                }
            }
            // Handle Run
            if (currentAnimTime >= runThreshold && GetInputVector() != Vector2.zero)
            {
                fsm.ChangeState("Run");
                return true;
            }
            // Handle Exit
            if (currentAnimTime >= exitThreshold)
            {
                fsm.ChangeState(fsm.defaultStateName);
                return true;
            }
            return false;
        }
    }
}
