/*
 * Forms a shield in front of the player, dashes with it, then explodes it, granting extra shield
 * value while the skill runs. OnEnter adds the dash speed and duration mods, saves the current
 * shield value, raises it by shieldIncrease and starts formStopwatch. ExecuteSkill waits out the
 * form phase, then enables the shield collider and holds the slide pose until FixedUpdate reports
 * the dash finished. It then stops the shield and, after explodeStopwatch, explodes it and
 * restores the saved shield value. OnExit removes the mods and restores the shield value unless it
 * was already restored or the next state is a hurt or dead state.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
    public class UseShieldCharge : SkillState {
        #region Custom Variables
        public static string staticID = "UseShieldCharge";
        #endregion
        #region Private Variables
        private ShieldCharge currentSC;
        private NumVarStatMod dashSpeedMod;
        private NumVarStatMod dashDurationMod;
        private bool dashStarted;
        private bool finishedDashing;

        private int shieldOriginalValue;
        private bool shieldValueSet;

        private bool explodeTimerStarted = false;
        private bool explodeCompleted = false;

        private float dashSpeed = 32.0f;
        private float dashDuration = 0.125f;

        private int shieldIncrease = 75;

        private ChaosQuickStopwatch formStopwatch = new ChaosQuickStopwatch(0.25f);
        private ChaosQuickStopwatch explodeStopwatch = new ChaosQuickStopwatch(0.15f);
        #endregion
        public UseShieldCharge(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt) {
            isMeleeSkill = true;
            isMovementSkill = true;
            hasEmpowered = true;

            SetAnimTimes(0.0f, 0.2f, 0.25f, 0.6f, 0.8f, 1.0f);

            SetSkillVars();
        }

        public override string OnEnterAnimStr {
            get { return parent.BackhandAnimStr; }
        }

        /// <summary>
        /// The empowered status changes the shield and dash values, so the mods are rebuilt here.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);
            SetSkillVars();
        }

        private void SetSkillVars() {
            // Empowered gives +100 shield and dash speed 48; otherwise +75 and 32.
            if (IsEmpowered) {
                shieldIncrease = 100;
                dashSpeed = 48.0f;
            } else {
                shieldIncrease = 75;
                dashSpeed = 32.0f;
            }

            // Both mods are keyed by skillID and override the dash stats with these values.
            dashDurationMod = new NumVarStatMod(skillID,dashDuration,10,VarStatModType.OverrideWithMods);
            dashSpeedMod = new NumVarStatMod(skillID,dashSpeed,10,VarStatModType.OverrideWithMods);
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;
            parent.movement.dashVector = inputVector;
            parent.movement.moveVector = inputVector;
            dashStarted = false;
            finishedDashing = false;

            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);

            // Saved before the increase so either exit path can put back the pre-skill amount: 40
            // becomes 115 unempowered and later returns to 40.
            shieldOriginalValue = parent.health.CurrentShieldValue;
            parent.health.CurrentShieldValue += shieldIncrease;
            shieldValueSet = false;
            CreateShield();
            explodeTimerStarted = false;
            explodeCompleted = false;
            formStopwatch.IsRunning = true;
        }

        public override void ExecuteSkill() {
            // Nothing runs until the 0.25 second form stopwatch has stopped.
            if (formStopwatch.IsRunning) {
                return;
            }
            // With no shield instance, execution falls straight through to the base call.
            if (currentSC != null) {
                if (!dashStarted) {
                    dashStarted = true;
                    currentSC.SetCollider = true;
                    SoundManager.PlayAudioWithDistance("EarthCrumble", parent.transform.position, overridePitch: 1.1f);
                }
                // During the dash the slide pose is held at animExecTime; finishedDashing is set
                // only in FixedUpdate.
                if (!finishedDashing) {
                    parent.anim.PlayDirectional(parent.SlideAnimStr, givenStartTime:animExecTime);
                    return;
                }
                else if (!explodeCompleted) {
                    if (!explodeTimerStarted) {
                        explodeTimerStarted = true;
                        explodeStopwatch.IsRunning = true;
                        currentSC.StopMovement();
                    }

                    // After 0.15 seconds the shield explodes and the shield value is restored;
                    // shieldValueSet stops OnExit from restoring it a second time.
                    if (!explodeStopwatch.IsRunning) {
                        explodeCompleted = true;
                        ExplodeShield();
                        shieldValueSet = true;
                        parent.health.CurrentShieldValue = shieldOriginalValue;
                    } 
                    return;
                }
            }

            // Reached only once the explosion has completed or when no shield exists.
            base.ExecuteSkill();
        }

        public override void FixedUpdate() {
            if (dashStarted && !finishedDashing) {
                // DashToTarget reports when the dash is done, and movement then continues along
                // the move vector.
                finishedDashing = parent.movement.DashToTarget();

                if (finishedDashing) {
                    parent.movement.MoveToMoveVector(affectsAxis:false);
                }
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            if (currentSC != null) {
                currentSC.Reset();
            }
            // The restore is skipped when the next state's name contains Hurt or Dead, which
            // leaves the raised shield in place.
            if (!shieldValueSet &&
                !fsm.nextStateName.Contains("Hurt") && 
                !fsm.nextStateName.Contains("Dead")){
                parent.health.CurrentShieldValue = shieldOriginalValue;
            }
        }

        private void CreateShield() {
            currentSC = this.ChaosInst<ShieldCharge>(ShieldCharge.Prefab,(Vector2)(parent.attackOriginTrans.position + (Vector3)inputVector));
            currentSC.followTrans = parent.attackOriginTrans;
            currentSC.followOffset = (Vector3)inputVector;
            currentSC.attack.SetAttackInfo(parent.skillCategory, skillID, (IsEmpowered ? 2 : 1));
            currentSC.attack.knockbackOverwriteVector = inputVector;
            
            currentSC.UpdateShieldSprite(inputVector);
        }

        private void ExplodeShield() {
            CameraController.ShakeCamera(0.5f);
            if (currentSC != null) {
                currentSC.ExplodeShield();
            }

            PlayExplodeAnim(0.3f);
        }

        private void PlayExplodeAnim(float givenTime) {
            // Vertical facing uses the backhand animation; horizontal facing uses PBAoEAnimStr.
            if (parent.facingDirection == FacingDirection.Up || parent.facingDirection == FacingDirection.Down) {
                parent.anim.PlayDirectional(parent.BackhandAnimStr, givenStartTime:givenTime);
            }
            else {
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, givenStartTime:givenTime);
            }
        }
    }
}
