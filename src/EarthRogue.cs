/*
 * Defines an earth enemy rogue whose state machine mixes the shared chase, surround and attack
 * states with a pit dash and three skills. Caltrops are thrown from the rogue's hurt box to points
 * between it and its target. The poison bomb state reuses DashState: it holds back the update and
 * physics steps during a short windup, drops the bomb at the rogue's feet, then lets the base dash
 * run. The lunge uses the shared LungeState with its own attack skill ID.
 */
using UnityEngine;

/// <summary>
/// EarthRogues scatter caltrops in front of their target, leave a poison bomb behind as they dash
/// away, and lunge in with poisoned daggers.
/// </summary>
public class EarthRogue : Rogue
{
    public override void Awake()
    {
        element = ElementType.Earth;
        base.Awake();
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "EarthRogueAttack";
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
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
        fsm.AddState(new EarthRogueCaltropState("EarthRogueCaltrops", fsm, this, 0, 5, 2f, 8f, 7f));
        fsm.AddState(new EarthRoguePoisonBombState("EarthRoguePoisonBomb", fsm, this, 1, 7, 0f, 4f, 7f));
        // The lunge range runs from attackRadius to three times it. Its attackSkillID is separate
        // from the rogue's EarthRogueAttack.
        fsm.AddState(new LungeState("EarthRoguePoisonLunge", fsm, this, 2, 6, attackRadius, attackRadius * 3f, 6f) { attackSkillID = "EarthRoguePoisonLunge", attackAnimName = "Attack", rotationalAttackAnim = true, attackAnimActiveTime = 0.25f });
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Throws a fan of caltrops that land between the rogue and its target.
    /// </summary>
    public class EarthRogueCaltropState : SkillState
    {
        /// <summary>
        /// With 3, halfCount is 1 and the loop runs for i = -1, 0 and 1. The loop makes 2 *
        /// (caltropCount / 2) + 1 caltrops, so an odd count keeps one on the centre line.
        /// </summary>
        private int caltropCount = 3;
        private float spreadDistance = 1.25f;

        public EarthRogueCaltropState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Charging", -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Charging", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Attack", -1, 0.9f);
            // The base call and the animation have already run, so a cast with no target still
            // goes through them and simply throws nothing.
            if (parent.closestTargetInfo == null)
            {
                return;
            }
            Vector2 startPosition = parent.transform.position;
            // Lands two thirds of the way to the target, spread across the line of the throw.
            Vector2 landingCenter = Vector2.Lerp(startPosition, parent.closestTargetInfo.position, 0.66f);
            // The offsets run sideways to targetVector, 1.25 per step, so the caltrops land in a
            // row across the path of the throw.
            Vector2 spreadVector = Globals.GetPerpendicular(targetVector) * spreadDistance;
            int halfCount = caltropCount / 2;
            for (int i = -halfCount; i <= halfCount; i++)
            {
                // Each caltrop starts at the hurt box and flies to its own landing point.
                var caltrop = ChaosInst<ThrownCaltrop>(ThrownCaltrop.Prefab, (Vector2)parent.hurtBoxTransform.position);
                caltrop.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
                caltrop.targetPosition = landingCenter + spreadVector * i;
                // Mathf.Lerp clamps its factor, so the lifetime is 2 seconds at difficulty 0 and 3
                // at difficulty 1.
                caltrop.lifeTime = Mathf.Lerp(2f, 3f, currentDiffValue);
            }
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Drops a poison bomb at its feet and dashes away from the target before it bursts.
    /// </summary>
    public class EarthRoguePoisonBombState : DashState
    {
        public EarthRoguePoisonBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            castingAnimName = "Crouch";
            // Dash effects are turned off here and played by hand when the bomb drops, so they
            // coincide with the drop.
            playDashEffects = false;
            usePowerUpEffect = true;
            dashAway = true;
            trackTarget = false;
        }

        public override void WindupUpdate()
        {
            parent.anim.Play(castingAnimName);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            // This is half the standard windup, started after base.OnEnter.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
        }

        /// <summary>
        /// Waits out the windup, drops the bomb once, then runs the dash.
        /// </summary>
        public override void Update()
        {
            // base.Update is never reached until the windup check passes, so the dash cannot begin
            // early. The frame that finishes the windup also returns before reaching it.
            if (WindupCheck == false)
            {
                if (ChaosStopwatch.Check(windupStopwatchID))
                {
                    windupComplete = true;
                    DropPoisonBomb();
                    PlayDashEffects();
                    parent.anim.Play("Dash");
                }
                return;
            }
            base.Update();
        }

        public override void FixedUpdate()
        {
            // Physics steps skip the base too, so no dash movement happens during the windup.
            if (WindupCheck == false)
            {
                return;
            }
            base.FixedUpdate();
        }

        private void DropPoisonBomb()
        {
            var bomb = ChaosInst<PoisonBomb>(PoisonBomb.Prefab);
            // The sprite starts at body height while targetPosition is the rogue's feet, so the
            // bomb is shown dropping from the body to the ground where the rogue stood.
            bomb.spriteTrans.position = parent.hurtBoxTransform.position;
            bomb.spriteStartPosition = parent.hurtBoxTransform.localPosition;
            bomb.targetPosition = parent.transform.position;
            bomb.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            bomb.explosionDelay = 1f;
            bomb.poisonDuration = 2f;
            bomb.poisonType = PoisonType.Purple;
        }
    }
}
