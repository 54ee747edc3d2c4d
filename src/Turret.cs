/*
 * Turret is an Entity run by a four-state FSM. It spawns, idles while looking for the nearest
 * target with line of sight, fires timed barrages of laser bolts, and dies. The isEnemy flag, read
 * in InitAlignment, decides which global list the turret joins, which list it shoots at, which
 * property set it uses, and whether it gets a timed lifetime with a countdown bar. Awake builds
 * the FSM and enters Spawn before Start picks curTurretProp, and SpawnState never reads it.
 * AttackState.OnExit and IdleState share the barrage cooldown through barrageDelayStopwatchID.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

public class Turret : Entity
{
    //Stats
    [System.Serializable]
    public class TurretProperties
    {
        public string propType;
        public float attackRange;
        public int shotsPerBarrage;
        public float barrageDelayTime;
        public float attackWarningTime;
        public float shotDelayTime;
        /// <summary>
        /// The offset is added to an already normalized aim, so a value of 0.1 moves each component
        /// of a unit vector by up to 0.1. A value of zero gives straight shots. The aim is
        /// recomputed every frame, so offsets never pile up across shots.
        /// </summary>
        public float barrageAccuracy;//controls random x and y vector variance
        /// <summary>
        /// Read only by non-enemy turrets: it starts the lifetime stopwatch in Start and the
        /// countdown bar in InitAlignment.
        /// </summary>
        public float lifeTime;
    }
    /// <summary>
    /// InitAlignment uses index 0 for enemy turrets and index 1 for allied ones, so the array needs
    /// at least two entries.
    /// </summary>
    public TurretProperties[] turretProperties;
    internal TurretProperties curTurretProp;

    //Time
    [HideInInspector]
    public int attackWarningStopwatchID;
    [HideInInspector]
    public int barrageDelayStopwatchID;
    [HideInInspector]
    public int shotDelayStopwatchID;
    /// <summary>
    /// Started only for allied turrets, and Update reads it only when isEnemy is false.
    /// </summary>
    int lifeTimeStopwatchID;//Duration of turret
    [HideInInspector]
    public CastBar durationBar;
    [HideInInspector]
    public Player parentPlayer;//if this player dies his turrets go offline
    public bool isEnemy;
    /// <summary>
    /// Enemy turrets overwrite this with "LaserBolt" in InitAlignment. Allied turrets keep the
    /// serialized value, and each fired bolt's attack box receives it.
    /// </summary>
    public string skillID;

    [HideInInspector]
    public TargetInfo closestTargetInfo;
    [HideInInspector]
    public GameObject laserBoltPrefab;
    [HideInInspector]
    public Transform turretIris;
    [HideInInspector]
    public GameObject hurtBox;
    [HideInInspector]
    public Light eyeLight;
    //colors
    [HideInInspector]
    public Color ogLightColor = new Color32(56,87,139,255);
    [HideInInspector]
    public Color redLightColor = new Color32(112,22,22,255);

    /// <summary>
    /// The FSM is built here and enters Spawn, which only plays an animation, so no property set is
    /// needed yet.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        InitFSM();
        laserBoltPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/LaserBoltFriend.prefab");
    }
    public override void Start()
    {
        base.Start();
        InitAlignment();
        // TrackClosestTarget tests line of sight against this mask, so only upper walls block a
        // shot.
        lineOfSightLayerMask = ChaosCollisions.layerUpperWall;
        // Only allied turrets get a timed expiry here; enemy turrets have no lifetime stopwatch.
        if (!isEnemy)
        {
            lifeTimeStopwatchID = ChaosStopwatch.Begin(curTurretProp.lifeTime);
        }

    }
    public override void Update()
    {
        base.Update();
        // The isEnemy test also keeps enemy turrets from checking a stopwatch that was never
        // started.
        if (!isEnemy && ChaosStopwatch.Check(lifeTimeStopwatchID))
        {
            fsm.QueueChangeState("Dead");
        }
    }
    #region Initializations
    /// <summary>
    /// Idle is the default state, which Spawn returns to once its animation finishes.
    /// </summary>
    void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new SpawnState("Spawn", fsm, this));
        fsm.AddState(new TurretDeadState("Dead", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.ChangeState("Spawn");
    }
    public override void InitComponents()
    {
        base.InitComponents();
        // The child paths are fixed. If the prefab lacks one of them, the .gameObject or
        // GetComponent call throws here.
        turretIris = transform.Find("TurretEye/TurretIrisSprite");
        hurtBox = transform.Find("AllyHurtBox").gameObject;
        eyeLight = transform.Find("TurretEye/Point light").GetComponent<Light>();
    }
    /// <summary>
    /// The hurt box and floor contact names and layers are rewritten so that other code that looks
    /// them up by name or layer treats the turret as the chosen side. The turret also moves itself
    /// between the global ally and enemy lists.
    /// </summary>
    void InitAlignment()
    {
        if (isEnemy)
        {
            hurtBox.name = "EnemyHurtBox";
            floorContact.name = "EnemyFloorContact";
            hurtBox.tag = "Untagged";
            hurtBox.layer = LayerMask.NameToLayer("Enemy");

            gameObject.tag = "Untagged";
            gameObject.layer = LayerMask.NameToLayer("Enemy");

            //add self to enemy list 
            Enemy.AddEnemy(gameObject);

            //remove self from ally list
            GameController.allies.Remove(gameObject);

            skillCategory = Enemy.globalEnemySkillCategory;
            skillID = "LaserBolt";
            curTurretProp = turretProperties[0];
        }
        else
        {
            hurtBox.name = "AllyHurtBox";
            floorContact.name = "AllyFloorContact";
            hurtBox.tag = "Ally";
            hurtBox.layer = LayerMask.NameToLayer("Default");

            gameObject.tag = "Ally";
            gameObject.layer = LayerMask.NameToLayer("Default");

            //add self to ally list 
            GameController.allies.Add(gameObject);

            //remove self from enemy list
            GameController.enemies.Remove(gameObject);

            curTurretProp = turretProperties[1];


            //cast bar
            durationBar = GameObject.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/CastBar.prefab")).GetComponent<CastBar>();
            durationBar.parentTrans = this.transform;
            durationBar.SetBarDimensions(0.44f, 0.56f, 0.45f, 0.46f);
            durationBar.StartCountDown(curTurretProp.lifeTime);


        }
        //applies to both types
        barrageDelayStopwatchID = -1;
    }
    #endregion

    #region Actions
    /// <summary>
    /// Targets in range are gathered without a line-of-sight test. The loop then takes the nearest
    /// one, tests line of sight against upper walls, and drops it and tries again if it is blocked.
    /// If no candidate is visible, closestTargetInfo ends as null, which Idle and Attack read as
    /// "no target".
    /// </summary>
    public void TrackClosestTarget(Transform targetTrans = null)
    {
        //Get the list of targets in range
        List<GameObject> targetList = null;
        List<GameObject> friendList = null;
        List<GameObject> targetsInRange = null;
        if (isEnemy)
        {
            targetList = GameController.allies;
        }
        else
        {
            targetList = GameController.enemies;
            if (parentPlayer != null)
            {
                friendList = parentPlayer.playerSummonsList;
            }

        }
        // requireLOS is false because line of sight is tested per candidate below with this
        // turret's own wall mask.
        targetsInRange = Entity.GetAllTargetsInRange(targetList, transform.position, curTurretProp.attackRange,
            false, excludeList: friendList, requireLOS: false, LOSLayerMask: 0);

        //Find the closest target with a line of sight, omit target if otherwise
        closestTargetInfo = null;
        while (targetsInRange.Count > 0)
        {
            closestTargetInfo = Entity.GetClosestTarget(targetsInRange, transform.position, curTurretProp.attackRange
                , false, friendList, requireLOS: false);
            if (closestTargetInfo != null && Entity.HasLineOfSight(transform.position, closestTargetInfo.position, curTurretProp.attackRange, lineOfSightLayerMask))
            {
                break;
            }
            else
            {
                // Removing the rejected candidate shrinks the list, so the loop ends once every
                // target in range has been tried.
                targetsInRange.Remove(closestTargetInfo.gameObject);
                closestTargetInfo = null;
            }
        }
    }
    /// <summary>
    /// Vector3.zero is the "no target" value and recenters the iris. Otherwise the iris moves a
    /// ninth of a unit toward the target: a target due right gives a local position of about
    /// (0.111, 0, 0).
    /// </summary>
    void LookAtTarget(Vector3 targetPos)
    {
        turretIris.localPosition = targetPos == Vector3.zero ?
            targetPos : (targetPos - turretIris.position).normalized / 9;
    }
    #endregion

    #region FSMStates

    /// <summary>
    /// Ally turrets play a landing thud. The state hands over to Idle once the Spawn animation has
    /// played.
    /// </summary>
    public class SpawnState : State<Turret>
    {
        public SpawnState(string stateName, FSM parentFSM, Turret parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }
        public override void OnEnter()
        {
            parent.anim.Play("Spawn");
            if (!parent.isEnemy)
            {
                SoundManager.PlayAudioWithDistance("Thud", parent.transform.position);
            }

        }
        public override void Update()
        {
            if (parent.anim.AnimPlayed())
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }
        }
    }
    public class IdleState : State<Turret>
    {
        public IdleState(string stateName, FSM parentFSM, Turret parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }
        public override void OnEnter()
        {
            // The random start point between 0 and 0.5 normalized time keeps several turrets' idle
            // loops out of step.
            parent.anim.Play("Idle", -1, UnityEngine.Random.Range(0,0.5f));
        }
        public override void Update()
        {
            parent.TrackClosestTarget();
            // When there is no target, zero is passed, which recenters the iris.
            parent.LookAtTarget(parent.closestTargetInfo==null?Vector3.zero:parent.closestTargetInfo.hurtBoxPosition);
            //if there is a target lined up and turret is not cooling down from previous barrage
            if (parent.closestTargetInfo != null && ChaosStopwatch.Check(parent.barrageDelayStopwatchID))
            {
                parent.fsm.ChangeState("Attack");
                return;
            }
        }
    }
    /// <summary>
    /// The turret warns for attackWarningTime, then fires shotsPerBarrage bolts spaced by
    /// shotDelayTime, then returns to Idle once the Attack animation ends. lastValidTargetInfo
    /// keeps the aim on the previous target for frames where tracking finds nothing but that
    /// target's hurt box still exists.
    /// </summary>
    public class AttackState : State<Turret>
    {
        Vector2 shootVector;
        TargetInfo lastValidTargetInfo;
        bool useLastValidTargetInfo;
        bool barrageTimerStarted;
        public AttackState(string stateName, FSM parentFSM, Turret parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }
        public override void OnEnter()
        {
            // Firing is held back until this warning stopwatch completes.
            parent.attackWarningStopwatchID = ChaosStopwatch.Begin(parent.curTurretProp.attackWarningTime);
            parent.anim.Play("Alert");
            if (parent.isEnemy)
            {
                parent.eyeLight.color = parent.redLightColor;
            }
            // The FSM reuses the same state object, so the per-attack fields are cleared on every
            // entry.
            lastValidTargetInfo=null;
            useLastValidTargetInfo=false;
            barrageTimerStarted = false;
        }
        public override void Update()
        {
            parent.TrackClosestTarget();

            // If closestTargetInfo is null, we need to check
            // lastValidTargetInfo for null. This handles potential
            // race conditions with Unity's obect destruction.
            // If closestTargetInfo is null AND lastValidTargetInfo is null, return to idle.
            if (parent.closestTargetInfo == null || parent.closestTargetInfo.transform == null)
            {
                // hurtBoxTransform is the field tested, since aiming reads hurtBoxPosition from
                // the saved info.
                if (lastValidTargetInfo == null || lastValidTargetInfo.hurtBoxTransform == null)
                {
                    parent.fsm.ChangeState("Idle");
                    return;
                }
                else
                {
                    useLastValidTargetInfo = true;
                }
            }
            else
            {
                useLastValidTargetInfo = false;
                lastValidTargetInfo = parent.closestTargetInfo;
            }
            if (useLastValidTargetInfo)
            {
                //Turret only moves iris transform to indicate it is tracking a target
                parent.LookAtTarget(lastValidTargetInfo.hurtBoxPosition);
                // The aim runs from the iris's world position to the target hurt box and is
                // normalized before the spread is added.
                shootVector = (lastValidTargetInfo.hurtBoxPosition - parent.turretIris.position).normalized;
            }
            else
            {
                //Turret only moves iris transform to indicate it is tracking a target
                parent.LookAtTarget(parent.closestTargetInfo.hurtBoxPosition);
                shootVector = (parent.closestTargetInfo.hurtBoxPosition - parent.turretIris.position).normalized;
            }
            //attack warning time
            if (ChaosStopwatch.Check(parent.attackWarningStopwatchID))
            {
                //instantiate the following DelayStopwatches as they are running, 
                //to avoid enemy turrets timing out before going off on their first shot
                if (!barrageTimerStarted)
                {
                    barrageTimerStarted = true;
                    // The barrageTimerStarted flag makes this run once per attack. The switch
                    // below treats Ready as "fire one shot", Running as "wait", and Done as
                    // "barrage over".
                    parent.shotDelayStopwatchID = ChaosStopwatch.Begin(0f, true,
                          parent.curTurretProp.shotDelayTime, parent.curTurretProp.shotsPerBarrage);
                }
                //Barrage if check
                switch (ChaosStopwatch.CheckInterval(parent.shotDelayStopwatchID, true))
                {
                    //shotdelay time
                    case StopwatchState.Ready:
                        //increment accuracy if used (barrageAccuracy>0)
                        //add or subtract accuracy value
                        shootVector += new Vector2(Random.Range(-parent.curTurretProp.barrageAccuracy, parent.curTurretProp.barrageAccuracy),
                            Random.Range(-parent.curTurretProp.barrageAccuracy, parent.curTurretProp.barrageAccuracy));
                        // The bolt spawns at the iris. Its moveVector is the spread-adjusted aim,
                        // which is not normalized again.
                        Projectile proj = GameObject.Instantiate(parent.laserBoltPrefab, parent.turretIris.position,
                            Quaternion.identity).GetComponent<Projectile>();

                        proj.parentObject = parent.gameObject;
                        proj.moveVector = shootVector;
                        // For enemy turrets, skillCategory was set to the global enemy category in
                        // InitAlignment.
                        proj.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID);

                        parent.anim.Play("Attack");
                        SoundManager.PlayAudioWithDistance("LaserBolt", parent.transform.position);
                        break;
                    //during shotdelay time
                    case StopwatchState.Running:
                        break;
                    //barrage length amounts of shots shot
                    case StopwatchState.Done:
                        //play alert anim until it finishes
                        if (parent.anim.AnimPlayed())
                        {
                            parent.fsm.ChangeState("Idle");
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// The cooldown starts on every exit, including a return to Idle after losing the target
        /// during the warning. Idle cannot attack again until barrageDelayTime has passed.
        /// </summary>
        public override void OnExit()
        {
            //set barrage cooldown timer
            parent.barrageDelayStopwatchID = ChaosStopwatch.Begin(parent.curTurretProp.barrageDelayTime);
            parent.eyeLight.color=parent.ogLightColor;
        }
    }
    /// <summary>
    /// The turret is removed from the list it joined in InitAlignment, an allied turret's countdown
    /// bar is stopped and destroyed, and the turret GameObject is destroyed in the same OnEnter.
    /// </summary>
    public class TurretDeadState : State<Turret>
    {
        public TurretDeadState(string stateName, FSM parentFSM, Turret parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }
        public override void OnEnter()
        {
            parent.anim.Play("Dead");
            if (parent.isEnemy)
            {
                GameController.enemies.Remove(parent.gameObject);
            }
            else
            {
                GameController.allies.Remove(parent.gameObject);
            }
            //Cast bar
            if(!parent.isEnemy && parent.durationBar != null)
            {
                parent.durationBar.StopCasting();
                Destroy(parent.durationBar.gameObject);
            }
            //destroy turret
            if (parent.gameObject != null)
            {
                Destroy(parent.gameObject);
            }
        }
    }
    #endregion
}
