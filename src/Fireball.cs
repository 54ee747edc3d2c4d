/*
 * Fireball projectile that can trail smoke and resets in two stages. The first ResetProjectile
 * call plays the Impact animation, stops motion and smoke, and spawns explosions. A later call,
 * made once that animation has finished, stops the smoke and runs the base reset through
 * BaseResetOnly. Update starts smoke emission only after a short delay and only while the
 * projectile is still in flight.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class Fireball : Projectile
{
    private static GameObject prefab;

    public ParticleEffect smokeEmitter;

    public bool autoEmitSmoke;

    private ChaosQuickStopwatch smokeTimer;

    private const float smokeDelay = 0.07f;

    private bool smokeEmitStarted;

    [HideInInspector]
    public bool impactPlayed;

    [HideInInspector]
    public bool isEmpowered;

    public static GameObject Prefab
    {
        get
		{
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/Fireball.prefab");
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        SoundManager.PlayAudioWithDistance("FireballCast", transform.position);
        projectileLight.SetActive(value: true);

        if (autoEmitSmoke)
        {
            smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
            smokeEmitter.followTransform = transform;
            smokeEmitter.transform.position = transform.position;

            // The 0.07 s timer holds off smoke for the first moments after launch. smokeTimer
            // exists only when autoEmitSmoke is set, and the Update condition checks autoEmitSmoke
            // first.
            smokeTimer = new ChaosQuickStopwatch(smokeDelay);
            smokeTimer.IsRunning = true;
        }
    }

    public override void Update()
    {
        base.Update();

        // Smoke starts at most once. It starts only if the projectile is not flagged for reset and
        // neither the fly nor the life stopwatch reports expiry.
        if (autoEmitSmoke && !smokeEmitStarted &&
            !flagForReset && !smokeTimer.IsRunning &&
            !ChaosStopwatch.Check(flyStopwatchID) &&
            !ChaosStopwatch.Check(lifeStopwatchID))
        {
            smokeEmitter.Play(emissionRate: 120f, loop: true);
            smokeEmitStarted = true;
        }
    }

    /// <summary>
    /// Calls made while the impact animation is still playing do nothing. BaseResetOnly can also be
    /// called directly to skip the impact stage.
    /// </summary>
    public override void ResetProjectile()
    {
        if (!impactPlayed)
        {
            PlayImpact();
        }
        else if (anim.AnimPlayed(1f))
        {
            BaseResetOnly();
        }
    }

    public void BaseResetOnly()
    {
        StopSmoke();
        base.ResetProjectile();
    }

    private void PlayImpact()
	{
        if (!impactPlayed)
        {
            impactPlayed = true;
            anim.Play("Impact", -1, 0f);
            StopSmoke();

            moveVector = Vector2.zero;
            SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);

            FireExplosion.SpawnExplosion(transform.position, 1f, 1f, 50, 50);
            // Empowered fireballs grow and hit 1.5 times harder, and add a second, larger
            // explosion on top of the standard one.
            if (isEmpowered)
			{
                transform.localScale *= 1.5f;
                attackBox.atkInfo.knockbackMultiplier *= 1.5f;
                FireExplosion.SpawnExplosion(transform.position, 2.5f, 1.5f, 50, 75);
            }
        }
    }

    private void StopSmoke()
	{
        // The null check covers fireballs that never took an emitter. Clearing followTransform
        // stops the pooled emitter tracking this projectile.
        if (smokeEmitter != null)
        {
            smokeEmitter.Stop();
            smokeEmitter.followTransform = null;
        }
    }
}
