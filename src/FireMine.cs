/*
 * A projectile that spawns slowly and swings onto a new heading. Over 0.75 s, FixedUpdate blends
 * moveVector from the launch direction toward a reflected target direction while speed rises from
 * 4 to 32, then starts a trailing smoke effect. On reset, the mine detaches and stops its fire
 * particles, stops the smoke, and spawns a small fire explosion with a sound.
 */
using UnityEngine;

public class FireMine : Projectile
{
    #region Static Properties
    private static GameObject prefab;
    #endregion

    #region Static Properties
    public static GameObject Prefab
    {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireMine.prefab") : prefab; }
    }
    #endregion

    public Vector2 originalVector;
    public Vector2 targetVector;

    private float changeLerpValue;
    private bool changeCompleted;
    private ChaosQuickStopwatch changeStopwatch = new ChaosQuickStopwatch(0.75f);

    public ParticleSystem firePartSys;
    public ParticleEffect smokeEmitter;
    public bool smokePlaying;

	public override void Start()
    {
        base.Start();

        anim.Play("Spawn", -1, 0f);
        changeStopwatch.IsRunning = true;

        originalVector = moveVector;
        // Reflects the original heading about the target: an original of (1,0) and a target of
        // (0,1) give (-1,2), normalized to about (-0.45, 0.89).
        targetVector = (2 * targetVector - originalVector).normalized;
        smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
        smokeEmitter.followTransform = transform;
        smokeEmitter.transform.position = transform.position;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!changeCompleted)
        {
            changeLerpValue = changeStopwatch.TimePercentage;
            changeCompleted = changeLerpValue >= 1;

            //Only start accepting collisions after moveVector change is done, so no projectiles hit it while it's still spinning
            isPointedAtMoveVector = changeCompleted;

            moveVector = Vector2.Lerp(originalVector, targetVector, changeLerpValue);
            // Halfway through the turn, at a lerp value of 0.5, the speed is 18.
            moveSpeed = Mathf.Lerp(4, 32, changeLerpValue);
            // Knockback follows the current heading, so hits push along the turned direction.
            attackBox.knockbackOverwriteVector = moveVector;
        }
        else if (!smokePlaying)
        {
            smokePlaying = true;
            smokeEmitter.Play(playTime: 90);
        }
    }

    public override void HandleWallCollision(Collider2D other)
    {
        // Before the turn is past halfway, a wall stops the mine instead of running the base wall
        // handling. Zeroing originalVector makes the rest of the blend grow from zero toward
        // targetVector.
        if (changeCompleted || changeLerpValue > 0.5f)
        {
            base.HandleWallCollision(other);
        }
        else
        {
            rigidbody2D.velocity = Vector2.zero;
            originalVector = Vector2.zero;
        }
    }

    public override void ResetProjectile()
    {
        if (firePartSys != null)
        {
            // Reparenting lets the fire particles outlive the mine for the one second before they
            // are destroyed.
            firePartSys.transform.SetParent(transform.parent);
            firePartSys.Stop();
            Destroy(firePartSys.gameObject, 1);
        }

        if (smokeEmitter != null)
        {
            smokeEmitter.Stop();
        }

        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 0, 0);
        SoundManager.PlayAudioWithDistance("FireArcEnd", soundOrigin: transform.position, maxDistFromListener: 24, overridePitch: Random.Range(1f, 1.1f));

        base.ResetProjectile();
    }
}
