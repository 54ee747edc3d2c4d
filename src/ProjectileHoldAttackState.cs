/*
 * Keeps a projectile behind the attack origin while the button is held, and fires it when the
 * skill executes. The projectile is created on entry and, on every hold frame, has its flight time
 * refreshed and is moved back to HoldPosition. Executing starts the cooldown and fires along
 * inputVector. Leaving without firing also starts the cooldown and resets the projectile.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ProjectileHoldAttackState : ProjectileAttackState
    {
        public GameObject projectilePrefab;
        public Projectile currentProjectile;
        public bool updateRotation;
        public float holdRange = 1f;
        public string fireAudioID = string.Empty;
        public bool recenterOnRelease = true;

        public ProjectileHoldAttackState(string newName, FSM newFSM, Player newPlayer)
            : base(newName, newFSM, newPlayer)
        {
            disableStartCooldown = true;
            isHoldSkill = true;
        }

        public override bool SkillExecuted
        {
            set
            {
                base.SkillExecuted = value;
            }
            get
            {
                // A missing projectile counts as executed, so OnExit does not try to reset it.
                return base.SkillExecuted || currentProjectile == null;
            }
        }
        public override string OnEnterAnimStr { get { return parent.ChargeAnimStr; } }
        public override string OnHoldAnimStr { get { return parent.ChargeAnimStr; } }
        public virtual Vector2 HoldPosition
        {
            get
            {
                // Placed holdRange behind the origin: facing right with a range of 1, it sits one
                // unit to the origin's left.
                return (Vector2)parent.attackOriginTrans.position - Entity.GetFacingDirectionVector(parent.facingDirection) * holdRange;
            }
        }
        public override void OnEnter()
        {
            base.OnEnter();
            CreateHoldProjectile();
        }
        public override void HandleHoldButton()
        {
            base.HandleHoldButton();
            // Refreshed each frame so the held projectile's flight time does not run out before it
            // is fired.
            currentProjectile.RefreshFlightTime(false);
            currentProjectile.transform.position = HoldPosition;
            if (updateRotation)
            {
                currentProjectile.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // The cooldown starts here on release, not on entry.
            StartCooldownTimer(-1, true);
            // A rotation that was set while holding is kept in flight rather than following the
            // move vector.
            if (updateRotation)
            {
                currentProjectile.isPointedAtMoveVector = false;
            }

            // recenter
            if (recenterOnRelease)
            {
                currentProjectile.transform.position = parent.attackOriginTrans.position;
            }

            // fire the attack
            FireProjectile(currentProjectile, inputVector, true, 0f, 0f, fireAudioID);

            // play shoot animation
            parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
        }
        public override void OnExit()
        {
            base.OnExit();
            // An aborted hold still starts the cooldown and resets the projectile.
            if (!SkillExecuted)
            {
                StartCooldownTimer(-1, true);
                if (currentProjectile != null)
                {
                    currentProjectile.ResetProjectile();
                }
            }
        }
        public virtual Projectile CreateHoldProjectile()
        {
            // Stores the projectile as well as returning it, because the hold, fire and exit steps
            // all read currentProjectile.
            return currentProjectile = CreateProjectile(projectilePrefab, HoldPosition, updateRotation ? Globals.GetRotationQuaternion(inputVector) : Quaternion.identity);
        }
    }
}
