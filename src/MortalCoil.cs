/*
 * Runs a line attack with a returning projectile. After Initialize, Update waits out a short start
 * delay, linecasts the line, and sizes and enables a box hit collider along it. It then spawns a
 * MortalCoilProjectile at the far end, moving back toward the start, and draws lightning and wire
 * trails. While the projectile returns, the wire trail is redrawn from the start to the
 * projectile. The object destroys itself when the projectile resets or the return stopwatch runs
 * out, and OnDestroy clears the trail, resets the projectile and disables the collider.
 */
using UnityEngine;
using Chaos;

public class MortalCoil : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MortalCoil.prefab")); }
    }

    public Attack attackBox;
    MortalCoilProjectile mortalCoilProj;
    ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.125f);
    /// <summary>
    /// This stopwatch caps how long the return phase lasts; ProjectileReturned stops it early.
    /// </summary>
    public ChaosQuickStopwatch returnStopwatch = new ChaosQuickStopwatch(3f);
    SectionedTrailEmitter curTrailEmitter;
    public ChaosQuickStopwatch delayStopwatch;
    ChaosQuickStopwatch returnUpdateStopWatch;
    public float returningSnapDistance = 2f;
    public float delayStopwatchTime = 0.125f;
    public bool goThroughWalls;

    public bool attackStarted;
    public bool attackCreated;
    public bool attackComplete;
    bool lightningEffectPlayed;

    bool skillIsUltimate;
    Vector2 lineStartPos,
            lineEndPos;
    float lineLength;
    Vector2 attackVec;
    Transform parentTrans;
    bool attackColliderFrameSkipped;

    float attackDiameter = 1f;
    public float attackRange = 8f;

    string skillID = string.Empty;
    string skillCategory = string.Empty;

    float returnUpdateTime = 0.02f;

    void Awake() {
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
    }

    /// <summary>
    /// Initialize must be called before the first Update, because it creates delayStopwatch and
    /// returnUpdateStopWatch, which Update uses without null checks; it also resets the phase flags
    /// and starts the start-delay stopwatch.
    /// </summary>
    public void Initialize(Vector3 startPosition, Vector2 attackVector, string givenCategory, string givenID, bool givenUlt, Transform parentTransform = null, float atkRange = 8f) {
        lineStartPos = startPosition;
        attackVec = attackVector;

        attackStarted = false;
        attackCreated = false;
        attackComplete = false;
        lightningEffectPlayed = false;
        attackRange = atkRange;

        returnUpdateStopWatch = new ChaosQuickStopwatch(returnUpdateTime);
        delayStopwatch = new ChaosQuickStopwatch(delayStopwatchTime);
        attackStopwatch.IsRunning = true;

        skillID = givenID;
        skillCategory = givenCategory;
        skillIsUltimate = givenUlt;
        parentTrans = parentTransform;
    }

    void FixedUpdate() {
        // The first physics step after InitAttackBox enables the collider only marks it, and the
        // next step disables it, so the line hits for about one step.
        if (attackBox.collider.enabled) {
            if (!attackColliderFrameSkipped)
                attackColliderFrameSkipped = true;
            else
                attackBox.collider.enabled = false;
        }
    }

    void Update() {
        if (!attackStarted) {
            if (attackStopwatch.IsRunning)
                return;
            else
                attackStarted = true;
        }

        if (!attackCreated) {
            SetLineVars();
            InitAttackBox();
            CreateMortalCoilProj(lineEndPos);

            CameraController.ShakeCamera(1f);

            // The lightning trail stops one unit short of the line end, because the normalized
            // direction is subtracted; the wire trail spans the full line.
            PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosLightningTrail").Emit(lineStartPos, lineEndPos - ((lineEndPos - lineStartPos).normalized), snapToFit: true);
            PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosWireTrail").Emit(lineStartPos, lineEndPos);

            delayStopwatch.IsRunning = true;
            attackCreated = true;
        }

        if (!attackComplete) {
            ReadjustTrailLength();

            if (!delayStopwatch.IsRunning) {
                returnStopwatch.IsRunning = true;
                attackComplete = true;
            }
        } else {
            // During the return phase the trail is redrawn at most once per returnUpdateTime. Once
            // the projectile is gone or the return stopwatch stops, the object clears its trail
            // and destroys itself.
            if (mortalCoilProj != null && returnStopwatch.IsRunning) {
                if (!returnUpdateStopWatch.IsRunning) {
                    ReadjustTrailLength();
                }
            } else {
                if (curTrailEmitter != null) {
                    curTrailEmitter.effectEmitter.Clear();
                }

                Destroy(gameObject);
            }
        }
    }

    void SetLineVars() {
        // lineEndPos comes from a linecast against upper walls and obstacles over the full range,
        // and lineLength is measured from it, so the box and the projectile both use the clipped
        // line.
        lineEndPos = Globals.GetLinecastVector(lineStartPos, lineStartPos + (attackVec * attackRange), ChaosCollisions.layerUpperWallAndObst);
        lineLength = Vector2.Distance(lineStartPos, lineEndPos);
    }

    void InitAttackBox() {
        // The box sits at the line's midpoint with its height along the line: a start of (0,0), an
        // attackVec of (1,0) and a lineLength of 8 give a center of (4,0) and a size of (1,8).
        // This is the midpoint only when attackVec has unit length.
        attackBox.transform.position = lineStartPos + (attackVec * lineLength * 0.5f);
        attackBox.transform.rotation = Globals.GetRotationQuaternion(attackVec);
        (attackBox.collider as BoxCollider2D).size = new Vector2(attackDiameter, lineLength);

        attackBox.SetAttackInfo(skillCategory, skillID, 1, skillIsUltimate);
        attackBox.knockbackOverwriteVector = attackVec;

        attackBox.collider.enabled = true;
        // Clearing this lets FixedUpdate keep the new collider on for one physics step.
        attackColliderFrameSkipped = false;
    }

    public void ReadjustTrailLength() {
        // Redraws happen only while the projectile is returning and the throttle stopwatch is
        // idle; starting that stopwatch limits redraws to one per returnUpdateTime.
        if (mortalCoilProj.boomerangReturning) {
            if (!returnUpdateStopWatch.IsRunning) {
                returnUpdateStopWatch.IsRunning = true;
                if (curTrailEmitter != null) {
                    // The previous tracked segment is cleared before a new one is emitted from the
                    // start to the projectile's current position.
                    curTrailEmitter.effectEmitter.Clear();
                }
                curTrailEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosWireTrail");
                curTrailEmitter.Emit(lineStartPos, mortalCoilProj.transform.position);
            }
        }
    }

    void OnDestroy() {
        if (curTrailEmitter != null) {
            curTrailEmitter.effectEmitter.Clear();
        }

        if (mortalCoilProj != null) {
            mortalCoilProj.ResetProjectile();
        }

        if (attackBox.collider.enabled) {
            attackBox.collider.enabled = false;
        }
    }

    void CreateMortalCoilProj(Vector2 spawnPosition) {
        // parentTrans may be null when Initialize was called without a parent transform.
        mortalCoilProj = Globals.ChaosInst<MortalCoilProjectile>(MortalCoilProjectile.Prefab, parentTrans, spawnPosition, Quaternion.identity);
        mortalCoilProj.attackBox.SetAttackInfo(skillCategory, skillID, 2, skillIsUltimate);
        mortalCoilProj.UpdateCalculatedDamage(true);

        // When the projectile resets, ProjectileReturned stops returnStopwatch, which makes the
        // next Update destroy this object.
        mortalCoilProj.resetEventHandler += ProjectileReturned;
        mortalCoilProj.parentObject = parentTrans != null ? parentTrans.gameObject : null;
        mortalCoilProj.moveVector = -attackVec;
        mortalCoilProj.delayStopwatchTime = delayStopwatchTime;
        mortalCoilProj.returningSnapDistance = returningSnapDistance;
        mortalCoilProj.goThroughWalls = goThroughWalls;

        ChaosBurst.Spawn(lineStartPos + attackVec);
        SoundManager.PlayAudioWithDistance("ChaosFormLong", lineStartPos);
        SoundManager.PlayAudioWithDistance("ChaosBeamStart", lineStartPos, overridePitch: SoundManager.StandardPitchRange);
    }

    void ProjectileReturned() {
        returnStopwatch.IsRunning = false;
    }
}
