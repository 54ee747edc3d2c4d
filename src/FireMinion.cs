/*
 * Runs a minion whose Attack state fires one projectile at the target's hurt box and then waits
 * out a cooldown before switching to MoveToEnemy. Start chooses the cooldown, attack level and
 * projectile speed from isEmpowered, and the nested attack state reads those fields from its
 * parent when it fires. Spawning plays a flame burst and sounds. Destruction emits smoke, stops
 * the idle emitters, spawns an explosion and only then defers to the base class.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class FireMinion : BasicMinion
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loaded on first access and cached in a static field, so every instance shares one
            // prefab reference.
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Allies/FireMinion.prefab");
            return prefab;
        }
    }

    /// <summary>
    /// Set in Start: 0.25 s, level 2 and speed 20 when empowered, otherwise 0.4 s, level 1 and
    /// speed 16.
    /// </summary>
    float attackCooldown;
    int attackLevel;
    float attackSpeed;

    public ParticleSystem idleEmitter0;
    public ParticleSystem idleEmitter1;
    public ParticleSystem fgIdleEmitter;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        //Add States to FSM
        fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
        // FollowParent and MoveToEnemy share the Run animation. Attack, Frozen, Hurt and Dead set
        // no animName here.
        fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run" });
        fsm.AddState(new FireMinionAttackState("Attack", fsm, this));
        fsm.AddState(new FrozenState("Frozen", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this));
        // Entered only after every state is registered.
        fsm.ChangeState(fsm.defaultStateName);
    }

    public class FireMinionAttackState : State<FireMinion>
    {
        Vector2 targetPosition;
        Vector2 attackPosition;
        Projectile currentProj;

        int atkStopwatchID;
        bool attackCompleted = false;

        public FireMinionAttackState(string newName, FSM newFSM, FireMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            // The target is snapshotted once on entry, so the shot aims at where the hurt box was,
            // even if the target has moved since.
            targetPosition = parent.closestTargetInfo.hurtBoxTransform.position;
            attackCompleted = false;
        }

        public override void Update()
        {
            // OnEnter resets attackCompleted, so each entry into Attack fires exactly once. Later
            // Updates only poll the cooldown.
            if (!attackCompleted)
            {
                attackCompleted = true;
                attackPosition = parent.hurtBoxTransform.position;
                // The normalized direction is reused for the projectile's rotation, knockback,
                // movement and the muzzle burst offset.
                FireProjectile(attackPosition, (targetPosition - attackPosition).normalized);
                atkStopwatchID = ChaosStopwatch.Begin(parent.attackCooldown);
            }
            else
            {
                if (ChaosStopwatch.Check(atkStopwatchID))
                {
                    // After the cooldown the minion goes to MoveToEnemy rather than the default
                    // Idle.
                    fsm.ChangeState("MoveToEnemy");
                }
            }
        }

        void FireProjectile(Vector2 givenPosition, Vector2 givenVector)
        {
            // The projectile is created under the minion's parent transform, so it does not move
            // with the minion.
            currentProj = Globals.ChaosInst<Projectile>(FireMinionProjectile.Prefab, parent.transform.parent, givenPosition, Globals.GetRotationQuaternion(givenVector));
            currentProj.parentObject = parent.gameObject;
            currentProj.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID, parent.attackLevel);
            currentProj.attackBox.knockbackOverwriteVector = givenVector;
            currentProj.moveVector = givenVector;
            currentProj.moveSpeed = parent.attackSpeed;
            currentProj.Show();
            FireBurst fireBurst = PoolManager.GetPoolItem<FireBurst>();
            int? hitCount = 2;
            // The burst sits 0.4 units behind the firing point. For example, firing along (1,0)
            // from (5,2) places it at (4.6,2).
            Vector3? position0 = givenPosition - givenVector * 0.4f;
            Vector3? eulerAngles = Globals.GetRotationVector(givenVector);
            fireBurst.EmitSingle(hitCount, position0, localEulerAngles: eulerAngles);
            // Layer -1 with normalized time 0 restarts Attack from its first frame on every shot.
            parent.anim.Play("Attack", -1, 0);
        }
    }

    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        FlameBurst.CreateBurst(givenPosition + Vector2.up, "", "", 1);
        SoundManager.PlayAudioWithDistance("FireArcEnd", givenPosition);

        // moveAudioID is stored as well as played.
        moveAudioID = "FlameLight";
        SoundManager.PlayAudioWithDistance(moveAudioID, givenPosition);
    }

    public override void Start()
    {
        // isEmpowered is read only after base.Start has run.
        base.Start();

        if (isEmpowered)
        {
            attackCooldown = 0.25f;
            attackLevel = 2;
            attackSpeed = 20;
        }
        else
        {
            attackCooldown = 0.4f;
            attackLevel = 1;
            attackSpeed = 16;
        }
    }

    public override void DestroyMinion()
    {
        // Two smoke bursts: 4 particles 2 units up and 6 particles 1 unit up.
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, transform.position + Vector3.up * 2, SmokeEmitter.SmokeSmallOverride);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6, transform.position + Vector3.up, SmokeEmitter.SmokeSmallOverride);

        // Passing false stops only these systems and leaves their children alone.
        idleEmitter0.Stop(false);
        idleEmitter1.Stop(false);
        fgIdleEmitter.Stop(false);

        FireExplosion.SpawnExplosion(transform.position + Vector3.up, 0.15f);

        SoundManager.PlayAudioWithDistance("CombustionWave", transform.position);

        // Called last, so every effect above uses the minion's position before the base teardown.
        base.DestroyMinion();
    }
}
