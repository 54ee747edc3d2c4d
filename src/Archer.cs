using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// Archers keep their distance: they aim a shot at the target behind a warning line and dash away
/// when it gets close. Basic enemy type; the elemental archers swap in their own arrow.
/// </summary>
public class Archer : Enemy
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "NeutralArcherAttack";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Backs off from a target that comes within 5 units, at most every 3 seconds.
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5f, 3f, true) { dashAway = true, dashOverPits = true, randomOffSet = 1f, castingAnimName = "Dash" });
        fsm.AddState(new ArcherAttackSkillState("Attack", fsm, this, 0, 0, 0f, 0f, 0f, false));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void InitAudio()
    {
        base.InitAudio();
        minPitch = 1f;
        maxPitch = 1.1f;
    }

    /// <summary>
    /// The archer's basic shot. It registers under its state name but is kept out of the AI's skill
    /// pick; exit transitions enter it as "Attack" when the target is in range and in sight. The
    /// arrow carries the archer's attackSkillID.
    /// </summary>
    public class ArcherAttackSkillState : SkillState
    {
        public GameObject projectilePrefab;
        public Projectile currentProjectile;
        public string shootAudioID = "ArcherArrow";
        public string attackAnimName = "Attack";
        /// <summary>
        /// Normalized time of the attack clip at which the arrow leaves the bow.
        /// </summary>
        public float releaseAnimTime = 0.5f;
        public float windupMultiplier = 2f;

        public Archer parent;
        private EnemyTargetLine targetLine;

        public ArcherAttackSkillState(string newName, FSM newFSM, Archer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
            usePowerUpEffect = false;
            SetVars();
        }

        /// <summary>
        /// Picks the arrow and its sound; element archers override it.
        /// </summary>
        public virtual void SetVars()
        {
            projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ArrowHazard.prefab");
            shootAudioID = "ArcherArrow";
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.PlayDirectional(attackAnimName, -1, 0f);
            windupTime = StdWindupTime * windupMultiplier;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            ShowTargetLine(true);
            SoundManager.PlayAudioWithDistance("ArcherAttackWindup", parent.transform.position, null, 24f, -1f, Random.Range(parent.minPitch, parent.maxPitch), false);
        }

        public override void WindupUpdate()
        {
            // The aim follows the target until the shot.
            UpdateTargetVector(true);
            if (parent.closestTargetInfo != null)
            {
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
            }
            parent.anim.PlayDirectional(attackAnimName, -1, 0f);
            if (targetLine != null)
            {
                targetLine.aimVector = targetVector;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            ShowTargetLine(false);
            parent.anim.PlayDirectional(attackAnimName, -1, releaseAnimTime);
            if (targetVector == Vector2.zero)
            {
                return;
            }
            CreateProjectile();
            SoundManager.PlayAudioWithDistance("ArcherAttackRelease", parent.transform.position, null, 24f, -1f, Random.Range(parent.minPitch, parent.maxPitch), false);
            SoundManager.PlayAudioWithDistance(shootAudioID, parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }

        public override void OnExit()
        {
            base.OnExit();
            ShowTargetLine(false);
        }

        /// <summary>
        /// Spawns the arrow at the hurt box, aimed along targetVector, and keeps it in
        /// currentProjectile for overrides to adjust.
        /// </summary>
        public virtual Projectile CreateProjectile()
        {
            currentProjectile = ChaosInst<Projectile>(projectilePrefab, (Vector2)parent.hurtBoxTransform.position + targetVector * 0.5f, Globals.GetRotationQuaternion(targetVector), null);
            currentProjectile.parentObject = parent.gameObject;
            currentProjectile.parentEntity = parent;
            currentProjectile.attackBox.SetAttackInfo(parent.skillCategory, parent.attackSkillID, 1);
            currentProjectile.attackBox.knockbackOverwriteVector = targetVector;
            currentProjectile.moveVector = targetVector;
            currentProjectile.Show();
            return currentProjectile;
        }

        private void ShowTargetLine(bool status)
        {
            if (status && targetLine == null)
            {
                // A child of the archer itself, so the line mirrors with the archer's facing.
                targetLine = Globals.ChaosInst<EnemyTargetLine>(EnemyTargetLine.Prefab, parent.transform, parent.transform.position);
            }
            if (targetLine == null)
            {
                return;
            }
            if (status)
            {
                // The line fades in with the windup and flashes just before the release.
                targetLine.skillTimerID = windupStopwatchID;
                targetLine.aimVector = targetVector;
            }
            else
            {
                targetLine.skillTimerID = -1;
            }
            targetLine.IsVisible(status);
        }
    }
}
