/*
 * Builds the FlameRogue's state machine and its three fire skills. Awake sets the element to Fire
 * before base.Awake runs. InitFSM registers the movement, rotational attack, hurt and death states
 * and a dash flagged onlyDashOverPits, narrows lineOfSightLayerMask, then adds the boomerang,
 * flame-dash and fire-mine skills and enters Idle. The boomerang follows the usual
 * windup-then-ExecuteSkill flow. The two DashState skills differ: the flame dash only adds a fire
 * trail on entry, while the mine state holds back the inherited Update and FixedUpdate until its
 * own windup ends, drops its mines once, and then lets the dash run.
 */
using UnityEngine;

/// <summary>
/// FlameRogues throw a fire boomerang, scatter fire mines that curve back at their target, and
/// dash away through a trail of flames.
/// </summary>
public class FlameRogue : Rogue
{
    public override void Awake()
    {
        element = ElementType.Fire;
        base.Awake();
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "FlameRogueAttack";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackStateRotational("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0, 16, 1) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
        // The mask is set on the rogue after the states above are added and before its skill
        // states are built; none of the other three classes changes it.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
        // The arguments are newReq 0, newPriority 5, newMin 2, newMax 8 and newCD 7; the boomerang
        // is the only rogue skill with a nonzero newMin.
        fsm.AddState(new FlameRogueFireBoomerangState("FlameRogueFireBoomerang", fsm, this, 0, 5, 2f, 8f, 7f));
        fsm.AddState(new FlameRogueFlameDashState("FlameRogueFlameDash", fsm, this, 1, 7, 0f, 4f, 7f));
        // With a newMax of 3, the mine skill's bound is the smallest of the three skills, against
        // 4 for the flame dash and 8 for the boomerang.
        fsm.AddState(new FlameRogueFireMineState("FlameRogueFireMine", fsm, this, 2, 6, 0f, 3f, 8f));
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Throws a fire boomerang that arcs toward the target and homes back to the rogue.
    /// </summary>
    public class FlameRogueFireBoomerangState : SkillState
    {
        public FlameRogueFireBoomerangState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Charging", -1, 0f);
            // The windup lasts 1.5 times StdWindupTime, and the stopwatch starts after
            // base.OnEnter so this ID is the one in use.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Charging", -1, 0f);
            // Re-aiming on every tick means the boomerang leaves along the latest direction to the
            // target.
            UpdateTargetVector(true);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            // The Attack animation jumps straight to 0.9, and it plays even when the null check
            // below finds no target.
            parent.anim.Play("Attack", -1, 0.9f);
            if (parent.closestTargetInfo == null)
            {
                return;
            }
            var boomerang = ChaosInst<FireBoomerang>(FireBoomerang.Prefab, (Vector2)parent.hurtBoxTransform.position, Globals.GetRotationQuaternion(targetVector), null);
            boomerang.parentObject = parent.gameObject;
            boomerang.parentEntity = parent;
            boomerang.parentTrans = parent.transform;
            // The boomerang aims at the target's position at release, while moveVector carries the
            // direction from targetVector.
            boomerang.targetLocation = parent.closestTargetInfo.position;
            boomerang.boomerang = true;
            boomerang.moveVector = targetVector;
            boomerang.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            // Show is called only after every field, including the attack info, has been set.
            boomerang.Show();
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Dashes toward the target, leaving a wall of fire along the way.
    /// </summary>
    public class FlameRogueFlameDashState : DashState
    {
        /// <summary>
        /// The number of fire waves, used as the pool size, the wave cap and the divisor for their
        /// spacing.
        /// </summary>
        private int trailCount = 8;

        public FlameRogueFlameDashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            castingAnimName = "Dash";
            usePowerUpEffect = true;
            // This is faster than the FlameKnight's 28, over the same dashRange of 8.
            dashSpeed = 36f;
            dashRange = 8f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The wall is created under the rogue's parent transform at its current position, and
            // spawnTransform is set to the rogue.
            FireWall trail = Globals.ChaosInst<FireWall>(FireWall.Prefab, parent.transform.parent, parent.transform.position);
            trail.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            trail.wavePoolSize = trailCount;
            trail.maxWaveCount = trailCount;
            // With 8 waves, a 0.2 s dash spaces them 0.025 s apart, exactly the floor, and a 0.3 s
            // dash gives 0.0375.
            trail.spawnRate = Mathf.Max(0.025f, dashDuration / trailCount);
            // The rogue's trail is removed after 0.5, sooner than the knight's 0.75.
            trail.destroyDelay = 0.5f;
            trail.spawnTransform = parent.transform;
            SoundManager.PlayAudioWithDistance("FireArcStart", parent.transform.position);
        }
    }

    /// <summary>
    /// Scatters fire mines behind itself that swing round toward the target, then dashes away.
    /// </summary>
    public class FlameRogueFireMineState : DashState
    {
        /// <summary>
        /// DropFireMines halves this with integer division: 3 gives halfCount 1, so its loop spawns
        /// at i = -1, 0 and 1.
        /// </summary>
        private int mineCount = 3;

        public FlameRogueFireMineState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            castingAnimName = "Crouch";
            // playDashEffects is off; instead Update calls PlayDashEffects itself, right after the
            // mines drop.
            playDashEffects = false;
            usePowerUpEffect = true;
            dashAway = true;
            trackTarget = false;
        }

        public override void WindupUpdate()
        {
            // This plays castingAnimName ("Crouch") with no layer or normalized time, unlike the
            // first-frame hold in the other skills.
            parent.anim.Play(castingAnimName);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            // Assigned after base.OnEnter, so this half-length windup is the stopwatch that Update
            // checks.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
        }

        /// <summary>
        /// Waits out the windup, drops the mines once, then runs the dash.
        /// </summary>
        public override void Update()
        {
            // While WindupCheck is false the inherited Update never runs, so the dash cannot
            // begin.
            if (WindupCheck == false)
            {
                if (ChaosStopwatch.Check(windupStopwatchID))
                {
                    // Once the stopwatch reports done, the mines, the dash effects and the Dash
                    // animation all start in this single frame.
                    windupComplete = true;
                    DropFireMines();
                    PlayDashEffects();
                    parent.anim.Play("Dash");
                }
                // Returning here also skips base.Update on the frame the windup finishes, so the
                // inherited dash logic first runs on a later call.
                return;
            }
            base.Update();
        }

        public override void FixedUpdate()
        {
            // The same check holds back the inherited FixedUpdate until the windup is over.
            if (WindupCheck == false)
            {
                return;
            }
            base.FixedUpdate();
        }

        private void DropFireMines()
        {
            Vector2 spawnPosition = parent.hurtBoxTransform.position;
            // The vector returned by UpdateTargetVector is taken as the direction to the target,
            // and the mines fan out around its reverse.
            Vector2 toTarget = UpdateTargetVector();
            // The mines fan out away from the target, one twelfth of a circle apart, and curve back.
            int halfCount = mineCount / 2;
            // i = 0 places a mine straight away from the target, and i = -1 and 1 place one on
            // each side of it.
            for (int i = -halfCount; i <= halfCount; i++)
            {
                Vector2 spawnVector = Globals.GetRotatedCircleVector(12, i, -toTarget);
                FireMine mine = ChaosInst<FireMine>(FireMine.Prefab, spawnPosition + spawnVector, Globals.GetRotationQuaternion(spawnVector), null);
                mine.parentObject = parent.gameObject;
                mine.parentEntity = parent;
                mine.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
                // UpdateCalculatedDamage runs right after SetAttackInfo, so it works from the
                // attack info that was just set.
                mine.UpdateCalculatedDamage();
                mine.moveVector = spawnVector;
                // moveVector sends each mine outward along its own spawn direction, while all of
                // them get the same toTarget as targetVector.
                mine.targetVector = toTarget;
            }
            // A single explosion and sound mark the drop point at the rogue's hurt box, not one
            // for each mine.
            FireExplosion.SpawnExplosion(spawnPosition);
            SoundManager.PlayAudioWithDistance("FireArcStart", spawnPosition);
        }
    }
}
