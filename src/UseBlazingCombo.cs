/*
 * Runs a dash-and-throw combo. ExecuteSkill is written to be entered repeatedly. The first call
 * launches the player at 60 units per second along the aim and spawns a primary projectile that
 * grabs targets. FixedUpdate keeps the held projectile behind the player's attack origin. After
 * each delay the held projectile is thrown. If the primary hit something, follow-up projectiles
 * are created and thrown on each later delay up to comboCountMax. Then movement ends and the base
 * execute runs. OnTargetHit is the only thing that sets targetHit.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    // UseBlazingCombo
    public class UseBlazingCombo : ProjectileAttackState
    {
        public static string staticID = "UseBlazingCombo";

        private BlazingComboProjectile currentBC;

        private bool delayStarted;
        private bool delayCompleted;
        private bool targetHit;

        private int comboCount;
        /// <summary>
        /// Total throws per combo including the primary: 4, or 6 when empowered (see SetEmpowered).
        /// </summary>
        private int comboCountMax = 4;

        /// <summary>
        /// Restarted after each throw; its delay is 0.1875 s, or 0.15 s when empowered.
        /// </summary>
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.1875f);

        private float dashVelocity = 60f;

        public UseBlazingCombo(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMovementSkill = true;

            hasEmpowered = true;

            SetAnimTimes(0.1f, 0.2f, 0.25f, 0.7f, 0.9f, 1f);
        }

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.ForehandAnimStr;
            }
        }

        /// <summary>
        /// Half an input vector behind the attack origin, where the held projectile rides until
        /// thrown.
        /// </summary>
        private Vector2 HoldPosition
        {
            get
            {
                return (Vector2)parent.attackOriginTrans.position - inputVector * 0.5f;
            }
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);

            if (IsEmpowered)
            {
                comboCountMax = 6;
                delayStopwatch.SetDelay(0.15f);
            }
            else
            {
                comboCountMax = 4;
                delayStopwatch.SetDelay(0.1875f);
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            delayStarted = false;
            delayCompleted = false;
            targetHit = false;

            comboCount = 0;
        }

        /// <summary>
        /// Trace with comboCountMax 4 and a hit: first delay ends, the primary is thrown as
        /// non-final and comboCount becomes 1. Later calls find currentBC null, so ThrowCombo
        /// returns early, and counts 2, 3 and 4 each create and throw a new projectile, the 4th as
        /// final. Without a hit, the primary is thrown as final and the method falls through to the
        /// end.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!delayStarted) // start delay
            {
                delayStarted = true;
                delayStopwatch.IsRunning = true;
                parent.ToggleEnemyFloorCollisions(false);
                parent.TogglePreventFallCollider(false);

                parent.rigidbody2D.velocity = inputVector * dashVelocity;

                CreateCombo(true);
            }

            if (!delayCompleted)
            {
                if (delayStopwatch.IsRunning)
                {
                    if (comboCount == 0)
                    {
                        parent.anim.PlayDirectional(OnEnterAnimStr, -1, animExecTime);
                    }
                    else
                    {
                        // During later delays the player can cancel into a dash; only the first
                        // delay plays the wind-up animation.
                        CancelToDash(false);
                    }
                    return;
                }
                else // delay done; fire combo
                {
                    ThrowCombo(!targetHit);
                }
            }

            if (targetHit && comboCount < comboCountMax)
            {
                comboCount += 1;
                if (comboCount == 1)
                {
                    parent.anim.PlayDirectional(parent.LastHandAnimStr, -1, 0.3f);
                }
                else
                {
                    parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, 0.3f);
                    CreateCombo(false);
                    ThrowCombo(comboCount == comboCountMax);
                }

                // Any count below the maximum restarts the delay and returns, so the method runs
                // again on a later call.
                if (comboCount != comboCountMax)
                {
                    delayStopwatch.IsRunning = true;
                    return;
                }
            }

            delayCompleted = true;
            parent.anim.PlayDirectional(parent.LastHandAnimStr, -1, 0.3f);

            parent.movement.EndMovement();

            base.ExecuteSkill();
        }

        public override void FixedUpdate()
        {
            if (!delayCompleted && currentBC != null) // combo not over
            {
                currentBC.transform.position = HoldPosition;
                // The held projectile's speed tracks the player's current velocity magnitude.
                currentBC.moveSpeed = parent.rigidbody2D.velocity.magnitude;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.movement.EndMovement();

            parent.ToggleEnemyFloorCollisions(true);
            parent.TogglePreventFallCollider(true);

            if (currentBC != null) // just in case
            {
                currentBC.ResetProjectile();
            }
        }

        /// <summary>
        /// The primary grabs targets at attack level 2 and reports hits to OnTargetHit. Follow-ups
        /// are level 1 with the fire particle system stopped.
        /// </summary>
        private void CreateCombo(bool isPrimary = false)
        {
            currentBC = (BlazingComboProjectile)CreateProjectile(BlazingComboProjectile.Prefab, HoldPosition, inputVector.GetRotationQuaternion());
            currentBC.targetVector = inputVector;
            currentBC.attackBox.knockbackOverwriteVector = inputVector;

            if (isPrimary)
            {
                currentBC.grabTargets = true;
                currentBC.attackBox.SetAttackInfo(parent.skillCategory, skillID, 2);
                currentBC.attackBox.entityCollisionEventHandlers -= OnTargetHit;
                currentBC.attackBox.entityCollisionEventHandlers += OnTargetHit;
            }
            else
            {
                currentBC.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
                currentBC.firePartSys.Stop();
            }
        }

        /// <summary>
        /// Any throw lowers the attack level to 1 and unhooks OnTargetHit. The burst is level 3 for
        /// the final throw and 2 otherwise. Example: the 4th throw is fired with 0.1 + 4 * 0.05 =
        /// 0.3 as the last argument. Clearing currentBC stops FixedUpdate from holding the thrown
        /// projectile.
        /// </summary>
        private void ThrowCombo(bool isFinal)
        {
            if (currentBC == null)
            {
                return;
            }

            currentBC.attackBox.ChangeAttackInfoLevel(1);
            currentBC.SetBurstInfo(parent.skillCategory, skillID, isFinal ? 3 : 2);
            currentBC.transform.position = parent.attackOriginTrans.position;
            currentBC.goThroughWalls = false;
            currentBC.disableOnHit = true;
            currentBC.attackBox.entityCollisionEventHandlers -= OnTargetHit;
            currentBC.isFinal = isFinal;
            FireProjectile(currentBC, inputVector, true, 40f, 0.1f + comboCount * 0.05f);
            currentBC = null;

            if (isFinal)
            {
                CameraController.ShakeCamera(0.4f, false);
            }
        }

        private void OnTargetHit(Entity givenEntity)
        {
            // Destructibles never count as a combo target.
            if (givenEntity == null || givenEntity is Destructible)
            {
                return;
            }

            targetHit = true;

            if (givenEntity.health.ignoreGrab)
            {
                // A target that can't be grabbed cuts the player's velocity to an eighth, for
                // example from 60 to 7.5.
                parent.rigidbody2D.velocity *= 0.125f;
            }
        }
    }
}
