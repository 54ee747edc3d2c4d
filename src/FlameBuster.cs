/*
 * Fire projectile with two roles: a slower primary orb and fast secondary arcs. When a secondary
 * that is not yet doubled hits a primary that is not yet doubled, both become double busters. The
 * primary then fans out new secondaries around the secondary's direction, and both reset.
 * ResetProjectile stops the effects, hides the object and schedules destruction after one second.
 * It picks an explosion by role and double state, unless the triggering secondary suppressed its
 * own.
 */
using UnityEngine;
using Chaos;

public class FlameBuster : Projectile
{
    private static GameObject prefab;

    public bool isEmpowered;

    private int busterCount = 5;

    private int calcCount;

    private int halfCount;

    public GameObject primaryAtkObj;

    public bool isDoubleBuster;

    public bool isPrimary = true;

    private const string disabledAnim = "Idle";

    private const string primaryAnim = "Primary";

    private const string secondaryAnim = "Secondary";
    
    private ParticleSystem primaryPartSys;

    private ParticleSystem secondaryPartSys;

    private bool resetQueued;

    private bool spawnExplosion = true;

    private ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(1f);

    private float lerpValue;

    private bool lerpComplete;

    private FlameBuster otherFB;

    private FlameBuster spawnedFB;

    private int busterSpreadValue = 30;

    private Vector2 spawnPosition;

    private Vector2 spawnedVector;

    public static GameObject Prefab
	{
		get
		{
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/FlameBuster.prefab");
        }
    }

    public override void Awake()
    {
        base.Awake();
        primaryPartSys = transform.Find("PrimaryEmitter").GetComponent<ParticleSystem>();
        secondaryPartSys = transform.Find("SecondaryEmitter").GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Role fields are read here rather than in Awake, so values assigned right after instantiation
    /// take effect, as DoubleBuster does for spawned arcs. Unity calls Start later than Awake.
    /// </summary>
    public override void Start()
    {
        if (isPrimary)
		{
            flyTime = 1.0f;
            moveSpeed = 24f;
            anim.Play(primaryAnim, -1, 0f);
            primaryPartSys.Play();
            rotation = true;
            SoundManager.PlayAudioWithDistance("IgnitionOrbForm", transform.position);
            SoundManager.PlayAudioWithDistance("IgnitionOrbLoop", originTrans: transform);
        }
		else
		{
            flyTime = 0.4f;
            moveSpeed = 36f;
            anim.Play(secondaryAnim, -1, Random.value);
            secondaryPartSys.Play();
            if (isEmpowered)
            {
                transform.localScale *= 1.25f;
            }
            SoundManager.PlayAudioWithDistance("FireArcStart", transform.position);
        }

        base.Start();
    }

    public override void FixedUpdate()
	{
        // Primary speed eases from 20 to 12 as the stopwatch fraction goes from 0 to 1, giving 16
        // at 0.5, and this replaces the 24 set in Start. Once the fraction reaches 1, the last
        // value is kept.
        if (isPrimary && !lerpComplete)
		{
            lerpValue = lerpStopwatch.TimePercentage;
            moveSpeed = Mathf.Lerp(20.0f, 12.0f, lerpValue);
            if (lerpValue >= 1.0f)
			{
                lerpComplete = true;
            }
        }

        base.FixedUpdate();
    }

    public override void ResetProjectile()
    {
        // One-shot, because DoubleBuster also calls this, and later calls must not replay the
        // explosion or reschedule destruction.
        if (resetQueued) return;
        resetQueued = true;

        updateVelocity = false;
        rigidbody2D.velocity = Vector2.zero;

        primaryPartSys.Stop();
        secondaryPartSys.Stop();

        anim.Play(disabledAnim, -1, 0f);
        projectileLight.SetActive(false);

        Destroy(gameObject, 1.0f);

        if (!spawnExplosion) return;
        if (isPrimary)
        {
            if (isDoubleBuster)
			{
                FireExplosion.SpawnExplosion(transform.position, 1.0f, 1.0f, 40, 50);
            }
			else
			{
                FireExplosion.SpawnExplosion(transform.position, 1.0f, 1.0f, 30, 45);
            }
        }
		else
		{
            FireExplosion.SpawnExplosion(transform.position, 0.25f, 0.5f, 0, 0);
        }
    }

    public override void HandleProjectileCollision(Collider2D otherCol)
    {
        // Only an undoubled secondary can trigger the combo, and only against an undoubled
        // primary. Spawned arcs are created already doubled, so they never chain further. The
        // secondary hands the primary its own direction, so the fan is aimed along the secondary's
        // path, and it drops its own explosion.
        if (!isPrimary && !isDoubleBuster && otherCol != null)
		{
            otherFB = otherCol.GetComponentInParent<FlameBuster>();
            if (otherFB != null && !otherFB.isDoubleBuster && otherFB.isPrimary)
			{
                spawnExplosion = false;
                otherFB.moveVector = moveVector;
                otherFB.DoubleBuster();
                DoubleBuster();
            }
        }

        base.HandleProjectileCollision(otherCol);
    }

    public void DoubleBuster()
    {
        isDoubleBuster = true;

        if (isPrimary)
		{
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter")
                       .Emit(10, transform.position, SmokeEmitter.SmokeSecondaryOverride);
            CameraController.ShakeCamera(0.6f);
            SoundManager.PlayAudioWithDistance("VacuumExplosion", transform.position);

            attackBox.gameObject.SetActive(false);
            attackBox.ChangeAttackInfoLevel(3);
            spawnPosition = transform.position;

            // The fan has 5 arcs, or 7 when empowered. halfCount centres the offsets: 5 gives i -
            // halfCount from -2 to 2, and 7 gives -3 to 3. Each offset is passed with
            // busterSpreadValue and moveVector.
            calcCount = busterCount + (isEmpowered ? 2 : 0); 
            halfCount = (int)(calcCount * 0.5f);

            for (int i = 0; i < calcCount; i++)
            {
                spawnedVector = Globals.GetRotatedCircleVector(busterSpreadValue, (i - halfCount), moveVector);
                // Each arc starts half a direction vector from the combo point. It inherits the
                // owner and level-3 attack info, and its knockback points along its own direction.
                spawnedFB = Globals.ChaosInst<FlameBuster>(Prefab, transform.parent, spawnPosition + (spawnedVector * 0.5f), Globals.GetRotationQuaternion(spawnedVector));
                spawnedFB.parentObject = parentObject;
                spawnedFB.parentEntity = parentEntity;
                spawnedFB.attackBox.SetAttackInfo(attackBox.atkInfo, 3);
                spawnedFB.attackBox.knockbackOverwriteVector = spawnedVector;
                spawnedFB.moveVector = spawnedVector;
                spawnedFB.isPrimary = false;
                spawnedFB.isDoubleBuster = true;
            }
        }

        // The primary resets with the larger double explosion. The secondary resets with none,
        // because spawnExplosion was already cleared.
        ResetProjectile();
    }
}
