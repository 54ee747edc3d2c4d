/*
 * A laser orb enemy that roams until its attack skill fires, then shoots four beams at once. Its
 * state machine has roam, attack, dead and frozen states. The attack state stops movement and the
 * aura, plays pooled charge effects, spawns beams parented to the orb on the second windup call,
 * switches them to their shooting animation on execute, and destroys them on exit. Both custom
 * states check queueDead when they leave, so a queued death is taken only at those transitions.
 * Each damage event also applies knockback through a handler added in InitComponents.
 */
using UnityEngine;

public class LaserOrb : Enemy
{
    public float attackTime = 0.75f;
    public float attackCD = 5f;

    public bool allowRoam = true;

    Transform attackOriginTrans;
    [HideInInspector]
    public bool queueDead;

    ParticleSystem auraEmitter;

    public override void Awake()
    {
        // Set before base.Awake runs, so the flag is already in place during base setup.
        disablePreventFallCollider = true;
        base.Awake();
    }

    public override void InitComponents()
    {
        base.InitComponents();
        attackOriginTrans = transform.Find("EnemySprite/AttackOrigin");
        // Adds knockback to every damage event on this orb; the handler ignores the entity
        // argument.
        health.takeDamageEventHandlers += IndependentApplyKnockback;
        // Needs a child named AuraEmitter with a ParticleSystem. If Find returns null,
        // GetComponent throws, and the attack state later uses this emitter.
        auraEmitter = transform.Find("AuraEmitter").GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Left empty, so neither this class nor the base version sets up any audio.
    /// </summary>
    public override void InitAudio()
    {
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new LaserOrbRoamState("Idle", fsm, this));
        // Requirement 0, priority 5, range 0 to 16. The cooldown is attackCD plus a random offset
        // in [-1, 1], drawn once here, so each orb keeps its own value; with the default 5 it
        // falls between 4 and 6.
        fsm.AddState(new LaserOrbAttackState("Attack", fsm, this, 0, 5, 0f, 16f, attackCD + Random.Range(-1f, 1f)));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        SoundManager.PlayAudioWithDistance("ChaosFormLong", transform.position);
    }

    /// <summary>
    /// Matches the damage handler signature and passes on only the attack info.
    /// </summary>
    void IndependentApplyKnockback(AttackInfo atkInfo, Entity ent = null)
    {
        ApplyKnockback(atkInfo);
    }

    public class LaserOrbRoamState : RoamState
    {
        public LaserOrb parent;
        public LaserOrbRoamState(string newName, FSM newFSM, LaserOrb newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            animName = "Idle";
            updateFacingDirection = false;
            losLayerMask = ChaosCollisions.layerAllWallAndObst;
        }

        public override void Update()
        {
            // When HandleExtraSkills reports true (for example when it starts the attack), the
            // roam update is skipped for this frame.
            if (parent.HandleExtraSkills())
            {
                return;
            }
            // With allowRoam false the orb stays in place but can still start skills.
            if (parent.allowRoam)
            {
                base.Update();
            }
        }

        public override void ExitTransition()
        {
            if (parent.queueDead)
            {
                fsm.ChangeState("Dead");
                return;
            }
            // Without a queued death, the state changes back to its own name.
            fsm.ChangeState(name, true);
        }
    }

    public class LaserOrbAttackState : SkillState
    {
        public LaserOrb parent;
        public string attackAnimName = "Attack";

        public GameObject laserPrefab;

        /// <summary>
        /// The beams use every second position of eight evenly spaced directions.
        /// </summary>
        int maxDirections = 8;
        int initDirection;
        int numberOfShots = 4;

        GameObject[] laserObjects;
        Animator[] laserAnims;
        SpriteRenderer[] laserRenderers;
        public LaserOrbAttackState(string newName, FSM newFSM, LaserOrb newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName,
            newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
            requireLineOfSight = false;
            castingAnimName = "Chargeup";
            laserPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EnemyLaserBeam.prefab");
            // Sized once by numberOfShots and reused by every attack; each attack overwrites the
            // entries.
            laserObjects = new GameObject[numberOfShots];
            laserRenderers = new SpriteRenderer[numberOfShots];
            laserAnims = new Animator[numberOfShots];
        }

        Vector2 currentPosition;
        ParticleEffect chargeEffect;
        ParticleEffect blobChargeEffect;

        bool firstFrame;
        bool lasersCreated;
        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play(castingAnimName);
            windupStopwatchID = ChaosStopwatch.Begin(parent.attackTime);
            exitTime = StdExitTime;

            chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
            chargeEffect.Play(3, parent.attackOriginTrans.position, null, StdWindupTime * 0.75f);

            blobChargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect");
            blobChargeEffect.Play(30, parent.attackOriginTrans.position, null, StdWindupTime * 0.5f);

            parent.auraEmitter.Stop();
            lasersCreated = false;
            // Beam creation waits until the second WindupUpdate call after entry.
            firstFrame = true;
        }

        public override void WindupUpdate()
        {
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }
            if (!lasersCreated)
            {
                lasersCreated = true;
                CreateLasers(parent.attackOriginTrans.position);
                for (int i = 0; i < numberOfShots; i++)
                {
                    // The ground sorting layer is used while charging; ExecuteSkill moves the
                    // beams to the Effect layer when they fire.
                    laserRenderers[i].sortingLayerName = "TargetLineGround";
                    laserObjects[i].transform.position = currentPosition;
                }
                SoundManager.PlayAudioWithDistance("LaserOrbWindup", parent.transform.position);
            }
            // The beams are snapped to the attack origin on every windup call, so they follow it
            // until firing.
            currentPosition = parent.attackOriginTrans.position;
            for (int i = 0; i < numberOfShots; i++)
            {
                laserObjects[i].transform.position = currentPosition;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.anim.Play(attackAnimName);
            for (int i = 0; i < numberOfShots; i++)
            {
                laserRenderers[i].sortingLayerName = "Effect";
                // Restores normal speed after the 0.25 charging speed and restarts Shoot from its
                // first frame.
                laserAnims[i].speed = 1f;
                laserAnims[i].Play("Shoot", -1, 0f);
            }
            SoundManager.PlayAudioWithDistance("LaserOrbShoot", parent.transform.position);
        }

        public override void OnExit()
        {
            base.OnExit();
            for (int i = 0; i < numberOfShots; i++)
            {
                // Entries can be null when exit comes before the beams are created. After an
                // earlier attack they can also hold destroyed objects, which Unity compares as
                // null.
                if (laserObjects[i] != null)
                {
                    Object.Destroy(laserObjects[i]);
                }
            }
            parent.auraEmitter.Play();
            chargeEffect.Stop();
            // The effects come from a pool, so they are stopped and their remaining particles
            // cleared before reuse.
            chargeEffect.effectEmitter.Clear();
            blobChargeEffect.Stop();
            blobChargeEffect.effectEmitter.Clear();
        }

        #region HelperFunctions
        public override void ExitTransition()
        {
            if (parent.queueDead)
            {
                fsm.ChangeState("Dead");
                return;
            }
            fsm.ChangeState(fsm.defaultStateName);
        }

        void CreateLasers(Vector2 givenPosition)
        {
            // Integer Random.Range excludes the upper bound, so the start index is 0 to 7.
            initDirection = Random.Range(0, maxDirections);
            for (int i = 0; i < numberOfShots; i++)
            {
                // The index steps by two, modulo eight. Example: a start of 7 gives 7, 1, 3 and 5.
                targetVector = Globals.GetCirclePositionVector(maxDirections, (initDirection + (i * 2)) % maxDirections);
                // Parented to the orb, so the beams also go away if the orb is destroyed first.
                GameObject newLaser = Object.Instantiate(laserPrefab, givenPosition, Globals.GetRotationQuaternion(targetVector), parent.transform);
                newLaser.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, "NeutralLaserOrbAttack", 1, false);
                laserObjects[i] = newLaser;
                laserAnims[i] = newLaser.GetComponent<Animator>();
                laserAnims[i].Play("Charging");
                // Charging plays at quarter speed until ExecuteSkill sets the speed back to 1.
                laserAnims[i].speed = 0.25f;
                laserRenderers[i] = newLaser.transform.Find("ProjectileSprite").GetComponent<SpriteRenderer>();
            }
        }
        #endregion
    }
}
