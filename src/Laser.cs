using UnityEngine;

public class Laser : MonoBehaviour
{
    public FSM fsm;
    internal static GameObject _prefab;

    public float turnSpeed;
    public float chargeTime;
    private Vector3 initialChargeVector;

    /// <summary>
    /// Set by HandleAttackCollision and read through CollisionOccurred.
    /// </summary>
    public bool attackCollisionOccurred;

    public float shootTime;
    public bool lockOn;
    public bool passThroughTargets;

    public string sortingLayerName;
    public float attackOriginOffset;
    public float lineOriginOffset;

    public ParticleEffect impactEffect;
    public ParticleEffect shootEffect;
    public ParticleEffect chargeEffect;

    // Attack
    [Header("Attack Info")]
    public string skillCategory;
    public string skillID;
    public bool skillIsUltimate;

    // Target Line 0
    [Header("Innermost Line")]
    public float chargeThickness0;
    public float shootThickness0;

    public Color chargeColor0;
    public Color shootColor0;

    public TargetLine targetLine0;
    /// <summary>
    /// Added to shootThickness0 on each Shoot frame; x is the low end and y the high end passed to
    /// Random.Range.
    /// </summary>
    public Vector2 randomSizeRange0;

    // Target Line 1
    [Header("Middle Line")]
    public float chargeThickness1;
    public float shootThickness1;

    public Color chargeColor1;
    public Color shootColor1;

    public TargetLine targetLine1;
    public Vector2 randomSizeRange1;

    // Target Line 2
    [Header("Outer Line")]
    public float chargeThickness2;
    public float shootThickness2;

    public Color chargeColor2;
    public Color shootColor2;

    public TargetLine targetLine2;
    public Vector2 randomSizeRange2;

    public BoxCollider2D attackCollider;
    /// <summary>
    /// Lower bound on the attack box length, so a very short range still yields a box at least this
    /// long.
    /// </summary>
    public float minAttackLen;

    // Range
    public int rangeStopwatchID = -1;
    /// <summary>
    /// Duration of the range stopwatch over which line range grows from 0 to maxRange; 0 leaves the
    /// lines at maxRange from InitTargetLines and starts no stopwatch.
    /// </summary>
    public float timeTilMaxRange = 1;
    public float maxRange = 30;

    public int maxHitCount = 8;
    public float hitCooldownTime = .2f;

    public int skillLevel = 1;

    private Transform attackTrans;
    public Attack attack;

    private Transform targetTransform;
    /// <summary>
    /// World point the lines aim at; each Shoot frame refreshes it from targetTransform when one is
    /// set.
    /// </summary>
    public Vector3 targetVector;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Laser.prefab");
            }

            return _prefab;
        }
    }

    /// <summary>
    /// True when the box or any of the three lines has reported a hit.
    /// </summary>
    public bool CollisionOccurred => this.attackCollisionOccurred
                                     || this.targetLine0.collisionOccurred
                                     || this.targetLine1.collisionOccurred
                                     || this.targetLine2.collisionOccurred;


    // ################################
    // ### Main
    // ################################
    public virtual void Awake()
    {
        // Needs a child named AttackBox carrying Attack and BoxCollider2D; without it the
        // following lines throw.
        this.attackTrans = this.transform.Find("AttackBox");
        this.attack = attackTrans.GetComponent<Attack>();
        this.attackCollider = this.attackTrans.GetComponent<BoxCollider2D>();

        this.attack.attackCollisionEventHandlers += this.HandleAttackCollision;
        this.InitTargetLines();
        // The machine is built after the lines exist because entering Inactive calls
        // SetTargetLineVars, which touches all three lines and the attack collider.
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Inactive";
        this.fsm.AddState(new InactiveState("Inactive", this.fsm, this));
        this.fsm.AddState(new ChargeState("Charge", this.fsm, this));
        this.fsm.AddState(new ShootState("Shoot", this.fsm, this));
        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    private void Start()
    {
        this.SetPassThroughTargets(this.passThroughTargets);
    }

    /// <summary>
    /// Rebuilds each line's mask from upper walls. With enable false it adds the opposing side
    /// (Enemy when skillCategory contains Player, otherwise Player) plus Destructible, so lines
    /// stop on those; with enable true lines stop only at upper walls. skillCategory must be
    /// non-null here.
    /// </summary>
    public void SetPassThroughTargets(bool enable = false)
    {
        // Reset
        this.targetLine0.collisionLayerMask = ChaosCollisions.layerUpperWall;
        this.targetLine1.collisionLayerMask = ChaosCollisions.layerUpperWall;
        this.targetLine2.collisionLayerMask = ChaosCollisions.layerUpperWall;

        if (!enable)
        {
            if (this.skillCategory.Contains("Player"))
            {
                this.targetLine0.collisionLayerMask |= (1 << LayerMask.NameToLayer("Enemy"));
                this.targetLine1.collisionLayerMask |= (1 << LayerMask.NameToLayer("Enemy"));
                this.targetLine2.collisionLayerMask |= (1 << LayerMask.NameToLayer("Enemy"));
            }
            else
            {
                this.targetLine0.collisionLayerMask |= (1 << LayerMask.NameToLayer("Player"));
                this.targetLine1.collisionLayerMask |= (1 << LayerMask.NameToLayer("Player"));
                this.targetLine2.collisionLayerMask |= (1 << LayerMask.NameToLayer("Player"));
            }

            this.targetLine0.collisionLayerMask |= (1 << LayerMask.NameToLayer("Destructible"));
            this.targetLine1.collisionLayerMask |= (1 << LayerMask.NameToLayer("Destructible"));
            this.targetLine2.collisionLayerMask |= (1 << LayerMask.NameToLayer("Destructible"));
        }
    }

    public virtual void Update()
    {
        // The current state's update runs only when fsm.AnyStateUpdate returns false.
        if (!fsm.AnyStateUpdate())
        {
            fsm.currentState.Update();
        }
    }

    public virtual void FixedUpdate()
    {
        if (!fsm.AnyStateUpdate())
        {
            fsm.currentState.FixedUpdate();
        }
    }

    /// <summary>
    /// Any box hit also marks all three lines, which UpdateTargetLines reads to snap the range to
    /// maxRange.
    /// </summary>
    public void HandleAttackCollision(Collider2D other)
    {
        this.attackCollisionOccurred = true;
        this.targetLine0.collisionOccurred = true;
        this.targetLine1.collisionOccurred = true;
        this.targetLine2.collisionOccurred = true;
    }

    public virtual void OnDestroy()
    {
        this.Deactivate();
    }

    /// <summary>
    /// Keeps the transform so Shoot can follow it as it moves; its position here only seeds the
    /// first aim.
    /// </summary>
    public virtual void Activate(Transform targetTrans)
    {
        this.targetTransform = targetTrans;
        this.targetVector = this.targetTransform.position;
        this.InitAimVectors();
        this.fsm.ChangeState("Charge");
    }

    public virtual void Deactivate()
    {
        this.targetTransform = null;
        this.targetVector = Vector3.zero;
        this.InitAimVectors();
        // Going to Inactive hides the lines and switches off the attack box.
        this.fsm.ChangeState("Inactive");
    }

    public virtual void Activate(Vector3 targetVec)
    {
        this.targetVector = targetVec;
        this.InitAimVectors();
        this.fsm.ChangeState("Charge");
    }

    public void InitAimVectors()
    {
        this.targetLine0.aimVector = (this.targetVector - this.targetLine0.transform.position).normalized;
        this.targetLine1.aimVector = this.targetLine0.aimVector;
        this.targetLine2.aimVector = this.targetLine0.aimVector;
    }

    /// <summary>
    /// Only Charge and Shoot set thickness and colors; Inactive keeps the last thickness but forces
    /// every line hidden. A line of thickness 0 stays hidden in any state, and sortingLayerName
    /// here replaces the Effect layer set in InitTargetLines.
    /// </summary>
    public virtual void SetTargetLineVars()
    {
        bool isVisible = true;

        // Set colors/thickness based on state
        switch (this.fsm.currentStateName)
        {
            case "Inactive":
            {
                isVisible = false;
                break;
            }
            case "Charge":
            {
                this.targetLine0.thickness = this.chargeThickness0;
                this.targetLine1.thickness = this.chargeThickness1;
                this.targetLine2.thickness = this.chargeThickness2;

                this.targetLine0.line.SetColors(this.chargeColor0, this.chargeColor0);
                this.targetLine1.line.SetColors(this.chargeColor1, this.chargeColor1);
                this.targetLine2.line.SetColors(this.chargeColor2, this.chargeColor2);

                break;
            }
            case "Shoot":
            {
                this.targetLine0.thickness = this.shootThickness0;
                this.targetLine1.thickness = this.shootThickness1;
                this.targetLine2.thickness = this.shootThickness2;

                this.targetLine0.line.SetColors(this.shootColor0, this.shootColor0);
                this.targetLine1.line.SetColors(this.shootColor1, this.shootColor1);
                this.targetLine2.line.SetColors(this.shootColor2, this.shootColor2);
                break;
            }
        }

        bool isVisibilityTargetLine0 = targetLine0.thickness != 0 && isVisible;
        bool isVisibilityTargetLine1 = targetLine1.thickness != 0 && isVisible;
        bool isVisibilityTargetLine2 = targetLine2.thickness != 0 && isVisible;

        this.targetLine0.line.sortingLayerName = this.sortingLayerName;
        this.targetLine1.line.sortingLayerName = this.sortingLayerName;
        this.targetLine2.line.sortingLayerName = this.sortingLayerName;

        this.targetLine0.IsVisible(isVisibilityTargetLine0);
        this.targetLine1.IsVisible(isVisibilityTargetLine1);
        this.targetLine2.IsVisible(isVisibilityTargetLine2);
    }

    public virtual void InitTargetLines()
    {
        // Lines are created only when none is assigned; lines already set in the prefab are reused
        // and then configured below.
        if (this.targetLine0 == null
            && this.targetLine1 == null
            && this.targetLine2 == null)
        {
            this.targetLine0 = Instantiate(TargetLine.Prefab).GetComponent<TargetLine>();
            this.targetLine1 = Instantiate(TargetLine.Prefab).GetComponent<TargetLine>();
            this.targetLine2 = Instantiate(TargetLine.Prefab).GetComponent<TargetLine>();
        }

        this.targetLine0.gameObject.name = "TargetLine0";
        this.targetLine1.gameObject.name = "TargetLine1";
        this.targetLine2.gameObject.name = "TargetLine2";

        this.targetLine0.transform.SetParent(this.transform);
        this.targetLine1.transform.SetParent(this.transform);
        this.targetLine2.transform.SetParent(this.transform);

        this.targetLine0.transform.localPosition = Vector3.zero;
        this.targetLine1.transform.localPosition = Vector3.zero;
        this.targetLine2.transform.localPosition = Vector3.zero;

        this.targetLine0.maxRange = this.maxRange;
        this.targetLine1.maxRange = this.maxRange;
        this.targetLine2.maxRange = this.maxRange;

        // With a growth time the lines start at zero range and UpdateTargetLines raises it;
        // without one they start at maxRange.
        if (this.timeTilMaxRange != 0f)
        {
            this.targetLine0.maxRange = 0;
            this.targetLine1.maxRange = 0;
            this.targetLine2.maxRange = 0;
        }

        this.targetLine0.rangeSafety = .25f;
        this.targetLine1.rangeSafety = .25f;
        this.targetLine2.rangeSafety = .25f;

        this.targetLine0.line.sortingLayerName = "Effect";
        this.targetLine1.line.sortingLayerName = "Effect";
        this.targetLine2.line.sortingLayerName = "Effect";

        // The innermost line draws on top and the outer line at the bottom.
        this.targetLine0.line.sortingOrder = 2;
        this.targetLine1.line.sortingOrder = 1;
        this.targetLine2.line.sortingOrder = 0;

        this.targetLine0.showDotSprite = false;
        this.targetLine1.showDotSprite = false;
        this.targetLine2.showDotSprite = false;

        // All lines start lineOriginOffset along local y from the laser.
        this.targetLine0.startPositionOffset = new Vector2(0, this.lineOriginOffset);
        this.targetLine1.startPositionOffset = new Vector2(0, this.lineOriginOffset);
        this.targetLine2.startPositionOffset = new Vector2(0, this.lineOriginOffset);
    }


    // ################################
    // ### Subclasses
    // ################################
    public class InactiveState : State<Laser>
    {
        public Laser parent;

        public InactiveState(string newStateName, FSM parentFSM, Laser parentEntity) : base(newStateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        /// <summary>
        /// Hides the lines and turns off the attack box, so an idle laser deals no damage.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.parent.SetTargetLineVars();
            this.parent.attackCollider.gameObject.SetActive(false);
        }
    }

    public class ChargeState : State<Laser>
    {
        public Laser parent;
        /// <summary>
        /// Stopwatch for the charge delay; -1 until OnEnter starts it.
        /// </summary>
        private int chargeStopwatchID = -1;

        public ChargeState(string newStateName, FSM parentFSM, Laser parentEntity) : base(newStateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // A zero or negative charge time goes straight to Shoot without showing the charge
            // look.
            if (this.parent.chargeTime <= 0)
            {
                this.fsm.ChangeState("Shoot");
                return;
            }

            this.parent.SetTargetLineVars();
            this.chargeStopwatchID = ChaosStopwatch.Begin(this.parent.chargeTime);
        }

        public override void Update()
        {
            base.OnEnter();

            // Once chargeTime has passed, switch to Shoot.
            if (ChaosStopwatch.Check(chargeStopwatchID))
            {
                this.fsm.ChangeState("Shoot");
                return;
            }
        }
    }

    public class ShootState : State<Laser>
    {
        public Laser parent;

        public ShootState(string newStateName, FSM parentFSM, Laser parentEntity) : base(newStateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Line look, camera shake and attack info come first, then pooled effects; the range
            // stopwatch starts last, so growth counts from the moment of firing.
            this.parent.SetTargetLineVars();
            CameraController.ShakeCamera(1f, true);
            this.parent.attack.SetAttackInfo(this.parent.skillCategory, this.parent.skillID, this.parent.skillLevel, this.parent.skillIsUltimate);
            this.InitShootEffects();

            if (this.parent.timeTilMaxRange != 0)
            {
                this.parent.rangeStopwatchID = ChaosStopwatch.Begin(this.parent.timeTilMaxRange);
            }
        }

        /// <summary>
        /// Flips the attack box on and off each physics step, so it is active on every other step
        /// while shooting.
        /// </summary>
        public override void FixedUpdate()
        {
            this.parent.attackCollider.gameObject.SetActive(!this.parent.attackCollider.gameObject.activeSelf);
        }

        public override void Update()
        {
            base.Update();

            this.UpdateTargetLines();

            this.parent.attackCollider.offset = new Vector2(this.parent.targetLine0.range / 2 + this.parent.attackOriginOffset, 0);
            this.parent.attackCollider.size = new Vector2(Mathf.Clamp(this.parent.targetLine0.range - this.parent.attackOriginOffset * 2, this.parent.minAttackLen, 999), this.parent.targetLine2.thickness * .8f);
            this.parent.attackTrans.localEulerAngles = new Vector3(0, 0, this.parent.targetLine0.transform.localEulerAngles.z + 90);

            this.RandomizeShootThickness();
            this.UpdateShootEffects();
        }

        public override void OnExit()
        {
            base.OnExit();

            // Stops and drops the pooled effects, so the next Shoot fetches fresh ones.
            if (this.parent.impactEffect != null)
            {
                this.parent.impactEffect.Stop();
            }

            if (this.parent.shootEffect != null)
            {
                this.parent.shootEffect.Stop();
            }

            this.parent.impactEffect = null;
            this.parent.shootEffect = null;
        }

        public virtual void UpdateShootEffects()
        {
            if (this.parent.impactEffect != null)
            {
                this.parent.impactEffect.transform.position = this.parent.targetLine0.transform.position
                                                              + (Vector3)this.parent.targetLine0.aimVector *
                                                              this.parent.targetLine0.range;

                this.parent.impactEffect.transform.localEulerAngles = new Vector3(0, 0,
                    180 + this.parent.targetLine0.transform.localEulerAngles.z);
            }

            if (this.parent.shootEffect != null)
            {
                this.parent.shootEffect.transform.position = this.parent.targetLine0.transform.position;

                this.parent.shootEffect.transform.localEulerAngles = new Vector3(0, 0,
                    this.parent.targetLine0.transform.localEulerAngles.z);
            }
        }

        public virtual void InitShootEffects()
        {
            // Each Shoot entry takes one impact effect and one shoot effect from the pool by name.
            this.parent.impactEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosLaserImpactEffect");
            this.parent.impactEffect.Play();

            this.parent.shootEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosLaserShootEffect");
            this.parent.shootEffect.Play();
        }

        public void RandomizeShootThickness()
        {
            // Jitters each line every frame: shootThickness0 of 1 with a range of (-0.1, 0.1)
            // gives 0.9 to 1.1.
            this.parent.targetLine0.thickness = this.parent.shootThickness0 + Random.Range(this.parent.randomSizeRange0.x, this.parent.randomSizeRange0.y);
            this.parent.targetLine1.thickness = this.parent.shootThickness1 + Random.Range(this.parent.randomSizeRange1.x, this.parent.randomSizeRange1.y);
            this.parent.targetLine2.thickness = this.parent.shootThickness2 + Random.Range(this.parent.randomSizeRange2.x, this.parent.randomSizeRange2.y);
        }

        public virtual void UpdateTargetLines()
        {
            // Adjust ranges
            {
                // Range grows linearly with the stopwatch, e.g. maxRange 30 at 50% gives 15; once
                // the percentage reaches 1 the ranges are left as they are.
                float rangePercent = ChaosStopwatch.GetTimePercentage(this.parent.rangeStopwatchID);
                bool isMaxRange = rangePercent >= 1;

                if (!isMaxRange)
                {
                    // A hit before full range makes this frame use maxRange and stops the
                    // stopwatch.
                    if (this.parent.targetLine0.collisionOccurred
                        || this.parent.targetLine1.collisionOccurred
                        || this.parent.targetLine2.collisionOccurred)
                    {
                        rangePercent = 1;
                        ChaosStopwatch.Stop(this.parent.rangeStopwatchID);
                    }

                    float newRange = Mathf.Lerp(0, this.parent.maxRange, rangePercent);
                    this.parent.targetLine0.maxRange = newRange;
                    this.parent.targetLine1.maxRange = newRange;
                    this.parent.targetLine2.maxRange = newRange;
                }
            }
            
            // Log target vector
            if (this.parent.targetTransform != null)
            {
                this.parent.targetVector = this.parent.targetTransform.position;
            }

            // Calculate aim vector
            {
                Vector2 startPos = this.parent.targetLine0.transform.position;

                // Lock-on snaps the aim straight at the target each frame.
                if (this.parent.lockOn)
                {
                    this.parent.targetLine0.aimVector = ((Vector2)this.parent.targetVector - startPos).normalized;
                }
                else
                {
                    float anglePerSecond = this.parent.turnSpeed * Time.deltaTime;
                    float diffAngle = Globals.Vector3AngleWithPivot((Vector3)(startPos + this.parent.targetLine0.aimVector),
                        (Vector3)startPos,
                        this.parent.targetVector);
                    // The z of the cross product gives the side: below zero the target lies
                    // clockwise from the aim, so the step is negated.
                    Vector3 crossPoint = Vector3.Cross(this.parent.targetLine0.aimVector,
                        this.parent.targetVector - (Vector3)startPos);

                    // Prevents rapid spinning back and forth within the exact center of requested vector
                    if (diffAngle <= 2f && diffAngle >= -2f)
                    {
                        anglePerSecond = 0f;
                    }
                    else if (crossPoint.z < 0)
                    {
                        anglePerSecond = -anglePerSecond;
                    }

                    this.parent.targetLine0.aimVector = Globals.PointFromRotation(Vector2.zero,
                        this.parent.targetLine0.aimVector, anglePerSecond);
                }
            }

            this.parent.targetLine1.aimVector = this.parent.targetLine0.aimVector;
            this.parent.targetLine2.aimVector = this.parent.targetLine0.aimVector;
        }
    }
}
