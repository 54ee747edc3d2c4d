/*
 * A chaos projectile that splits when it lands. A primer, which is the default, floats up briefly
 * once it starts falling and is then thrown down again to its own ground position. When it lands
 * it launches clusterCount smaller non-primer clusters in a ring, plus one center cluster, and
 * then stops its life stopwatch. A non-primer raises a ChaosPillar where it lands. In ultimate
 * mode the primer also raises a pillar itself, and while cascadeCount is still above zero after it
 * is decremented, it relaunches a center cluster that becomes the next primer, which forms a
 * chain. FixedUpdate destroys any cluster whose life stopwatch is no longer running.
 */
using UnityEngine;

public class ChaosCluster : ThrownItem
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ChaosCluster.prefab")); }
    }

    private string skillCategory = string.Empty;
    private string skillID = string.Empty;
    private int skillLevel = 0;
    private int clusterCount = 6;

    private ChaosCluster currentCC;
    private Vector2 currentPosition;
    private Vector2 seedVector;
    private float clusterRange;
    private bool isPrimer = true;
    private bool skillIsUltimate;

    private Vector3 floatPosition, floatOffsetPos;
    private bool floatStarted, floatCompleted;

    /// <summary>
    /// The stopwatch is started in Start, and once it stops running FixedUpdate destroys the
    /// object. A primer stops it on landing, so the primer is removed right after its burst.
    /// </summary>
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(4f);
    /// <summary>
    /// This stopwatch sets the length of the float phase, and its TimePercentage drives the upward
    /// lerp of the sprite.
    /// </summary>
    private ChaosQuickStopwatch floatStopwatch = new ChaosQuickStopwatch(0.125f);

    private ChaosPillar currentCP;
    /// <summary>
    /// The number of primer landings left in an ultimate chain, decremented before each relaunch
    /// check. For example, 3 gives landings that leave 2, 1 and 0, and only the first two relaunch.
    /// </summary>
    public int cascadeCount;

    public override void Start()
    {
        base.Start();

        lifeStopwatch.IsRunning = true;
        currentPosition = transform.position;

        if (isPrimer)
        {
            ChaosBurst.Spawn(currentPosition, 5);
            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, currentPosition);
            SoundManager.PlayAudioWithDistance("ChaosBeamStart", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    public override void FixedUpdate()
    {
        if (!lifeStopwatch.IsRunning && gameObject != null)
        {
            Destroy(gameObject);
        }

        // While the cluster floats, the base flight update is skipped so that it does not
        // overwrite the sprite position set by the lerp.
        if (!floatStarted || floatCompleted)
        {
            base.FixedUpdate();
        }

        if (!isPrimer)
        {
            return;
        }

        // Float at spawn point
        if (!floatStarted && isFalling)
        {
            // Falling begins the float: the sprite rises one unit from its current local position
            // over the span of the float stopwatch.
            floatStarted = true;
            floatStopwatch.IsRunning = true;
            floatPosition = spriteTrans.localPosition;
            floatOffsetPos = floatPosition + Vector3.up;
        }

        if (floatStarted && !floatCompleted)
        {
            if (floatStopwatch.IsRunning)
            {
                spriteTrans.localPosition = Vector3.Lerp(floatPosition, floatOffsetPos, floatStopwatch.TimePercentage);
            }
            else
            {
                // After the float, the primer drops to its ground position with a short flight and
                // a reduced height. For example, a throwHeight of 5 becomes 5 * 0.5 + 0.5 = 3.
                floatCompleted = true;
                spriteStartPosition = spriteRenderer.transform.localPosition;
                landedHeight = 0.4f;
                baseFlightTime = 0.1f;
                throwHeight = (throwHeight * 0.5f) + 0.5f;
                ThrowToTargetVector(transform.position);

                // Shockwave
                DashAirBurstPool.Burst(transform.position + Vector3.up * 3, Vector2.up);
                PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, transform.position + Vector3.up * 3, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(Vector3.up));

                // Sounds
                SoundManager.PlayAudioWithDistance("ChaosBall", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            }
        }
    }

    public override void OnLanding()
    {
        base.OnLanding();
        currentPosition = transform.position;

        // Create cluster at target position
        if (isPrimer)
        {
            cascadeCount--;

            if (skillIsUltimate)
            {
                CreateChaosPillar(currentPosition);

                if (cascadeCount > 0)
                {
                    CreateSecondaryCluster(currentPosition, currentPosition, true);
                }
            }
            else
            {
                CreateSecondaryCluster(currentPosition, currentPosition);
            }

            // A random unit seed rotates the ring, so each landing scatters clusters in new
            // directions, and each cluster gets its own distance between 2.5 and 6 units.
            seedVector = Random.insideUnitCircle.normalized;

            for (int i = 0; i < clusterCount; i++)
            {
                clusterRange = Random.Range(2.5f, 6f);

                CreateSecondaryCluster(currentPosition, currentPosition + Globals.GetRotatedCircleVector(clusterCount, i, seedVector) * clusterRange);
            }

            // Effects
            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(5, currentPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.33f, -1, -1, currentPosition);
            CameraController.ShakeCamera(0.4f);
            SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", currentPosition);
            SoundManager.PlayAudioWithDistance("ChaosBeamStart", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
            ChaosBurst.Spawn(currentPosition, 50);
            lifeStopwatch.IsRunning = false;
        }
        else
        {
            CreateChaosPillar(currentPosition);
            ChaosBurst.Spawn(currentPosition, 5);
        }
    }

    public void SetSkillInfo(string givenCategory, string givenID, int givenLevel, bool givenUlt)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
        skillIsUltimate = givenUlt;
    }

    /// <summary>
    /// Spawns a cluster at givenPosition and throws it to givenLocation. A center cluster copies
    /// cascadeCount and is a primer only while that count is positive. Any other cluster is scaled
    /// to 0.625, is not a primer, and flies lower and faster.
    /// </summary>
    private void CreateSecondaryCluster(Vector2 givenPosition, Vector2 givenLocation, bool isCenter = false)
    {
        currentCC = Globals.ChaosInst<ChaosCluster>(Prefab, transform.parent, givenPosition);
        currentCC.SetSkillInfo(skillCategory, skillID, skillLevel, skillIsUltimate);

        if (isCenter)
        {
            currentCC.cascadeCount = cascadeCount;
            currentCC.isPrimer = cascadeCount > 0;
            currentCC.baseFlightTime = 0.75f;
            currentCC.throwHeight = 5f;
        }
        else
        {
            currentCC.spriteTrans.localScale = Vector3.one * 0.625f;
            currentCC.isPrimer = false;
            currentCC.baseFlightTime = 0.35f;
            currentCC.throwHeight = 3f;
        }

        currentCC.ThrowToTargetVector(givenLocation);
    }

    /// <summary>
    /// The pillar is tuned to strike quickly: it skips the cast circle and the charge effect, and
    /// it hits up to 8 times.
    /// </summary>
    private void CreateChaosPillar(Vector2 givenPosition)
    {
        currentCP = Globals.ChaosInst<ChaosPillar>(ChaosPillar.Prefab, transform.parent, givenPosition);
        currentCP.attack.SetAttackInfo(skillCategory, skillID, skillLevel, skillIsUltimate);

        // Custom values
        currentCP.finalAttackLevel = 2;
        currentCP.useCastCircle = false;
        currentCP.readyTime = 0.0625f;
        currentCP.hitInterval = 0.1f;
        currentCP.maxHitCount = 8;
        currentCP.useChargeEffect = false;
        currentCP.playSFXOnInterval = true;
    }
}
