/*
 * Defines the Lancer enemy and its leap attack. The Lancer caches its ThrownItem component, which
 * the leap state uses both to launch it and to report the landing, and passes its lance sprites to
 * element setup. The leap runs in this order: a charged windup with a ground circle, a jump toward
 * where the target stood on entry, a lance strike spawned once the fall begins, and a landing
 * handler that restores the body before a short delay ends the state. OnExit forces the landing
 * handling if the state is left mid-air.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lancers are enemies that have a longer than normal basic attack.
/// They also leap at their target and strike down upon landing.
/// </summary>
public class Lancer : Enemy
{
    protected ThrownItem throwScript;

    protected Transform lanceOffcenterSpriteTrans;

    /// <summary>
    /// Static, so every Lancer shares this pair of offsets.
    /// </summary>
    private static Vector3 lanceWindUpOffset = new Vector3(-0.5625f, 1.75f, 0);
    private static Vector3 lanceAttackOffset = new Vector3(0.5625f, 1.125f, 0);
    protected Vector3 lanceAttackAngles;

    public override void Awake()
    {
        base.Awake();

        // Looked up after base.Awake; it is null if no child of that name exists.
        this.lanceOffcenterSpriteTrans = transform.Find("LanceOffcenterSprite");
    }

    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";

        this.attackSkillID = "NeutralLancerAttack";

        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this));
        this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));
        this.fsm.AddState(new Enemy.AttackStateRotational("Attack", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));

        this.fsm.AddState(new Enemy.DiagonalDashState("DiagonalDash", this.fsm, this, 2, 9, 0, 10, 6) { castingAnimName = "Dash"});
        // The leap's newMin is one unit inside attackRadius, so an attackRadius of 3 gives 2. The
        // maximum is 10 and the cooldown is 8.
        this.fsm.AddState(new LancerLeapAttackState("NeutralLancerLeapAttack", this.fsm, this, 1, 5, attackRadius - 1, 10, 8));
        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    public override void InitComponents()
    {
        base.InitComponents();
        // The leap state calls this component and subscribes to its landing event without a null
        // check.
        this.throwScript = GetComponent<ThrownItem>();
    }

    public override void InitAudio()
    {
        base.InitAudio();

        this.attackAnimAudioPlayTime = 0.55f;
        this.attackAudioID = "KnightAttack";

        this.minPitch = 0.85f;
        this.maxPitch = 0.95f;
    }

    /// <summary>
    /// After base.InitElement, passes the lance and attack sprites, both under EnemyAttackBox, to
    /// the InitElement overload.
    /// </summary>
    public override void InitElement()
    {
        base.InitElement();
        var lancerSprites = new List<SpriteRenderer>();
        lancerSprites.Add(transform.Find("EnemyAttackBox/LanceSprite").GetComponent<SpriteRenderer>());
        lancerSprites.Add(transform.Find("EnemyAttackBox/AttackSprite").GetComponent<SpriteRenderer>());
        InitElement(lancerSprites);
    }

    /// <summary>
    /// This SkillState executes the Lancer's Leap Attack towards the position of the target the Lancer is chasing.
    /// The Lancer jumps into the air and then strikes down with its lance upon landing.
    /// </summary>
    public class LancerLeapAttackState : SkillState
    {
        /// <summary>
        /// Taken from the target on entry, then overwritten with the Lancer's own position on
        /// landing, where it places the crater, dust and sound.
        /// </summary>
        protected Vector2 jumpLocation;

        protected bool hasJumped = false;
        protected bool hasLanded = false;

        /// <summary>
        /// Both stopwatches are built with 0.5. The charge stopwatch is re-delayed to 1.25 standard
        /// windups on each entry; the landing stopwatch is started in OnLanding, and its end
        /// triggers the exit.
        /// </summary>
        protected ChaosQuickStopwatch chargeStopwatch = new ChaosQuickStopwatch(0.5f);
        protected ChaosQuickStopwatch landingStopwatch = new ChaosQuickStopwatch(0.5f);

        /// <summary>
        /// Built once with the skill ID; ToggleObjects turns it on when the Lancer leaves the
        /// ground and off when it returns.
        /// </summary>
        protected BoolVarStatMod airborneStatMod;

        /// <summary>
        /// One radius shared by the telegraph circle and the lance strike, so the two match.
        /// </summary>
        protected float lanceAtkRadius = 2f;
        protected bool attackCreated = false;

        private CastingCircle castingCircle;
        public Lancer parent;
        private LanceStrike currentLS;

        public LancerLeapAttackState(string newName, FSM newFSM, Lancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
            this.airborneStatMod = new BoolVarStatMod(skillID, true, 3);
        }

        /// <summary>
        /// The state object is created once in InitFSM and reused, so the jump, landing and attack
        /// flags are reset on each entry. The landing handler is subscribed here and removed in
        /// OnExit, which keeps one subscription per cast.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();

            parent.anim.Play("JumpWindup", -1, 0);

            this.jumpLocation = parent.closestTargetInfo.position;

            parent.throwScript.onLandingEventHandlers += OnLanding;

            this.castingCircle = CastingCirclePool.Spawn("Spin", parent.transform.position, disableWithParentVal: true, parentObj: parent.gameObject, unitSizeX: lanceAtkRadius, unitSizeY: 0f, color: CastingCircle.enemyColor);

            this.chargeStopwatch.SetDelay(StdWindupTime * 1.25f, false, true);

            this.hasJumped = false;
            this.hasLanded = false;

            this.attackCreated = false;
        }

        /// <summary>
        /// Works in three phases across frames. It waits for the charge stopwatch, then jumps once.
        /// While airborne, it creates the lance strike on the first frame the throw reports
        /// falling. After landing, it exits once the landing stopwatch stops.
        /// </summary>
        public override void Update()
        {
            if (this.hasJumped == false)
            {
                if (this.chargeStopwatch.IsRunning == true)
                {
                    return;
                }

                this.hasJumped = true;

                DeactivatePowerUpEffect();

                this.parent.anim.Play("Jump", -1, 0);
                // Drawn on the UI sorting layer while airborne; OnLanding puts it back on Actor.
                this.parent.spriteRenderer.sortingLayerName = "UI";
                // Aims at jumpLocation minus a quarter of targetVector: a jumpLocation of (10, 0)
                // with a targetVector of (4, 0) gives (9, 0).
                parent.throwScript.ThrowToTargetVector(this.jumpLocation - targetVector * 0.25f);

                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, emitPosition: parent.transform.position);
                SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position, maxDistFromListener: 24);

                // Disables the hurt box, floor contact and fall-prevention collider and applies
                // the airborne stat for the duration of the jump.
                ToggleObjects(false);

                return;
            }

            if (this.attackCreated == false && parent.throwScript.isFalling == true)
            {
                this.attackCreated = true;
                CreateLanceStrike();
            }

            if (this.hasLanded == true && (this.landingStopwatch.IsRunning == false))
            {
                ExitTransition();
            }
        }

        /// <summary>
        /// If the state is left after jumping but before the landing event, OnLanding runs here,
        /// before the handler is unsubscribed, so the sorting layer, colliders and airborne stat
        /// are restored.
        /// </summary>
        public override void OnExit()
        {
            if (this.hasJumped == true && this.hasLanded == false)
            {
                OnLanding();
            }

            base.OnExit();

            ToggleObjects(true);

            parent.throwScript.onLandingEventHandlers -= OnLanding;

            if (this.castingCircle != null)
            {
                this.castingCircle.Reset();
            }
        }

        /// <summary>
        /// Virtual so subclasses can extend it. It starts the landing stopwatch that Update waits
        /// on before exiting.
        /// </summary>
        public virtual void OnLanding()
        {
            this.hasLanded = true;
            ToggleObjects(true);
            this.landingStopwatch.IsRunning = true;
            this.parent.spriteRenderer.sortingLayerName = "Actor";

            this.jumpLocation = this.parent.transform.position;

            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, jumpLocation);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.25f, emitPosition: jumpLocation);
            SoundManager.PlayAudioWithDistance("GroundSlam", this.jumpLocation, maxDistFromListener: 24);
        }

        /// <summary>
        /// A status of false means airborne: the stat mod is applied with !status, while the hurt
        /// box, floor contact and fall-prevention collider follow status directly.
        /// </summary>
        public virtual void ToggleObjects(bool status)
        {
            parent.airborneStat.Modify(airborneStatMod, !status);
            this.parent.hurtBoxTransform.gameObject.SetActive(status);
            this.parent.floorContact.SetActive(status);
            parent.TogglePreventFallCollider(status);
        }

        private void CreateLanceStrike()
        {
            // Spawned one targetVector from the Lancer's position at the moment the fall begins,
            // with the shared radius and the Lancer's palette index. The telegraph circle is
            // cleared as the strike appears.
            this.currentLS = ChaosInst<LanceStrike>(LanceStrike.Prefab, (Vector2)parent.transform.position + targetVector);
            this.currentLS.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            this.currentLS.attackRadius = this.lanceAtkRadius;
            this.currentLS.SetPaletteIndex(parent.paletteIndex);

            if (this.castingCircle != null)
            {
                this.castingCircle.Reset();
            }
        }
    }
}
