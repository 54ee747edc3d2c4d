/*
 * A BasicMinion that idles, follows its parent and moves toward enemies through the shared states,
 * and attacks with its own state. After atkDelay the attack fires a fan of water projectiles at
 * where the target was on entry. The minion then dashes backward, plays effects, waits exitDelay
 * and returns to Idle. Dying plays the AquaPrisonLoop audio through the shared dead state.
 */
using UnityEngine;
using Chaos;
using Chaos.ParentObjectExtension;

public class WaterMinion : BasicMinion
{
    public class WaterMinionAttackState : State<WaterMinion>
    {
        Vector2 targetPosition;
        Vector2 targetVector;
        Vector2 attackPosition;
        int delayStopwatchID;
        bool attackCompleted;
        /// <summary>
        /// These starting values are always overwritten in OnEnter before any shot.
        /// </summary>
        int projCount = 5;
        int projSpread = 28;
        WaterMinionProjectile currentWP;
        float atkDelay = 0.35f;
        float exitDelay = 1.5f;
        public WaterMinionAttackState(string newName, FSM newFSM, WaterMinion newEnt)
            : base(newName, newFSM, newEnt)
        {

        }
        public override void OnEnter()
        {
            // The target position is fixed on entry, so the volley does not follow a target that
            // moves during the delay.
            targetPosition = parent.closestTargetInfo.hurtBoxTransform.position;
            delayStopwatchID = ChaosStopwatch.Begin(atkDelay);

            attackCompleted = false;

            // Empowered minions fire 7 projectiles with a spread of 28; otherwise 5 with a spread
            // of 25.
            if (parent.isEmpowered)
            {
                projCount = 7;
                projSpread = 28;
            }
            else
            {
                projCount = 5;
                projSpread = 25;
            }
        }
        public override void Update()
        {
            // One stopwatch serves two phases: first atkDelay before firing, then exitDelay before
            // leaving the state.
            if (!ChaosStopwatch.Check(delayStopwatchID))
                return;

            if (!attackCompleted)
            {
                attackCompleted = true;
                attackPosition = parent.hurtBoxTransform.position;
                Vector2 moveVector = (targetPosition - attackPosition).normalized;
                ShootProjectiles(attackPosition, moveVector);
                delayStopwatchID = ChaosStopwatch.Begin(exitDelay);
                parent.anim.Play("Attack");
                // The dash runs opposite to the shot direction, as recoil, at the dash speed stat.
                parent.movement.moveVector = -moveVector;
                parent.movement.MoveToMoveVector(parent.movement.dashSpeedStat.CurrentValue);
                parent.transform.PoolEmitCircle(2,8,0.25f);
                PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, (attackPosition + moveVector * 0.15f), null,
                    Globals.GetRotationVector(moveVector));
                PoolManager.GetPoolItem<WaterDropEmitter>().Emit(10, parent.transform.position, WaterDropEmitter.LargeWaterExplosionOverride);
                CameraController.ShakeCamera(0.3f);
                SoundManager.PlayAudioWithDistance("AquaBeamStart", parent.transform.position);
            }
            else
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
            return;
        }
        private void ShootProjectiles(Vector2 givenPosition, Vector2 givenVector)
        {
            // The loop runs from -halfProj to halfProj, so 5 gives indices -2..2 and 7 gives
            // -3..3. An even count such as 4 would still fire 5, so the volley is always odd with
            // index 0 as its middle shot.
            int halfProj = Mathf.FloorToInt(projCount * 0.5f);

            for (int i = -halfProj; i <= halfProj; i++)
            {
                targetVector = Globals.GetRotatedCircleVector(projSpread, i, givenVector);
                currentWP = Globals.ChaosInst<WaterMinionProjectile>(WaterMinionProjectile.Prefab, parent.transform.parent, 
                    givenPosition, Globals.GetRotationQuaternion(targetVector));  

                currentWP.parentObject = parent.gameObject;
                currentWP.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID);
                // Knockback follows each projectile's own direction in the fan.
                currentWP.attackBox.knockbackOverwriteVector = targetVector;
                currentWP.moveVector = targetVector;
                currentWP.Show();
            }
        }
    }
    static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/WaterMinion.prefab")); } }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
        fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run" });
        fsm.AddState(new WaterMinionAttackState("Attack", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this) { deadAudioID = "AquaPrisonLoop" });
        fsm.ChangeState(fsm.defaultStateName);
    }
    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        WaterDropEmitter.EmitCircle(givenPosition + Vector2.up, 2, 18, 1f);
        SoundManager.PlayAudioWithDistance("AquaVortex", givenPosition + Vector2.up, null, 24f, -1f, Random.Range(1.15f, 1.25f));

    }
    /// <summary>
    /// Particles and sound are placed at the sprite renderer's position rather than the root
    /// transform.
    /// </summary>
    public void PlayDeadEffects()
    {
        PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, spriteRenderer.transform.position);
        SoundManager.PlayAudioWithDistance("AquaPrisonImpact", spriteRenderer.transform.position);
    }
}
