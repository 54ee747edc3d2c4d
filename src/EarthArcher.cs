/*
 * An archer variant whose basic attack fires purple poison arrows, with three skills added: a dash
 * away, a thrown poison bomb and a line of vines. The bomb and vine states follow the same
 * pattern. OnEnter stops movement and starts a windup stopwatch, and WindupUpdate holds the first
 * animation frame. ExecuteSkill plays the rest of the animation and spawns the effect. InitFSM
 * registers all states, with the poison arrow as the "Attack" state named by attackSkillID.
 */
using Chaos;
using UnityEngine;

public class EarthArcher : Archer
{
    public class EarthArcherPoisonArrowState : ArcherAttackSkillState
    {
        /// <summary>
        /// All skill parameters are zero and AI use is off; the state is registered as the "Attack"
        /// state in InitFSM.
        /// </summary>
        public EarthArcherPoisonArrowState(string newName, FSM newFSM, Archer newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false) { }

        public override void SetVars()
        {
            projectilePrefab = PoisonArrow.Prefab;
            shootAudioID = "ArcherArrow";
        }

        public override Projectile CreateProjectile()
        {
            // The cast relies on currentProjectile being built from projectilePrefab, which
            // SetVars sets to PoisonArrow.Prefab.
            base.CreateProjectile();
            //change color to purple!
            ((PoisonArrow)currentProjectile).poisonType = PoisonType.Purple;
            return currentProjectile;
        }
    }

    public class EarthArcherPoisonBombState : SkillState
    {
        public EarthArcherPoisonBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Throw", -1, 0);

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Throw", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            // Resumes Throw from its midpoint, after WindupUpdate held it at frame 0 through the
            // windup.
            parent.anim.Play("Throw", -1, 0.5f);
            var bomb = this.ChaosInst<PoisonBomb>(PoisonBomb.Prefab);
            bomb.spriteTrans.position = parent.hurtBoxTransform.position;
            bomb.spriteStartPosition = parent.hurtBoxTransform.localPosition;
            // The bomb flies to the target's recorded position; its explosion delay is twice the
            // windup, and it leaves a 2-second purple poison.
            bomb.targetPosition = parent.closestTargetInfo.position;
            bomb.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            bomb.poisonDuration = 2f;
            bomb.explosionDelay = StdWindupTime * 2f;
            bomb.poisonType = PoisonType.Purple;
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    public class EarthArcherVineWaveState : SkillState
    {
        Vector2 currentPosition;
        int vineCount = 7;
        float vineSpacing = 1.25f;
        float vineDuration = 1.5f;
        public EarthArcherVineWaveState(string newName, FSM newFSM, Enemy newParent, int newReq, int newPriority, float newMin, float newMax, float newCD, bool auto = true) : base(newName, newFSM, newParent, newReq, newPriority, newMin, newMax, newCD, auto)
        {
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("GroundSlam", -1, 0);
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // The cast position is fixed here, so the vines spawn where the circles were drawn
            // even if the archer moves during the windup.
            currentPosition = parent.transform.position;

            //spawn casting circles
            for (int i = 1; i <= vineCount; i++)
            {
                // Circles sit at i × 1.25 along targetVector for i = 1..7, i.e. 1.25 to 8.75 units
                // out, and last for the windup time.
                CastingCirclePool.Spawn("Spin", currentPosition + (targetVector * vineSpacing * i), true, parent.gameObject, false, true, windupTime, 0.75f, 0f, CastingCircle.enemyColor);
            }
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("GroundSlam", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("GroundSlam", -1, 1f);
            CameraController.ShakeCamera();
            var vineWave = this.ChaosInst<VineWave>(VineWave.Prefab, givenPosition: currentPosition);
            vineWave.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            // Count, spacing and direction mirror the casting circles; spawnAtOrigin is off, as no
            // circle was drawn at currentPosition itself.
            vineWave.maxWaveCount = vineCount;
            vineWave.wavePoolSize = vineCount;
            vineWave.moveVector = targetVector;
            vineWave.spawnAtOrigin = false;
            vineWave.spacing = vineSpacing;
            vineWave.destroyDelay = vineDuration;
            vineWave.destroyInSequence = true;
        }
    }


    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Dash from difficulty level 1 with priority 10, usable within 5 units on a 3-second
        // cooldown; it moves away from the target, over pits and with a random offset.
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5f, 3f, true) { dashAway = true, dashOverPits = true, randomOffSet = 1f, castingAnimName = "Dash"});
        attackSkillID = "EarthArcherPoisonArrow";
        fsm.AddState(new EarthArcherPoisonArrowState("Attack", fsm, this));
        // The bomb reaches 2 units past attackRadius with a 7-second cooldown from difficulty 1;
        // the vine wave needs difficulty 2 and has the higher priority of 7 and an 8-second
        // cooldown.
        fsm.AddState(new EarthArcherPoisonBombState("EarthArcherPoisonBomb", fsm, this, 1, 5, 0, attackRadius + 2f, 7f));
        fsm.AddState(new EarthArcherVineWaveState("EarthArcherVineWave", fsm, this, 2, 7, 0, attackRadius, 8f));
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
