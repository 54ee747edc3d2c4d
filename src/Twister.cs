/*
 * A tornado projectile whose attack collider pulses on and off while its speed eases down over a
 * move stopwatch. Empowered tornadoes start at three quarters of base speed, slow to a full stop
 * over a longer timer, and have a larger hit radius and bigger particles. Hitting a wall stops the
 * tornado and lets it pass through walls; a non-empowered one then resets. Resetting has two
 * phases. The first call stops the collider, the flight stopwatch, the particles and the loop
 * sound. Only a call made after the 0.5 second reset stopwatch has stopped finishes the base
 * reset.
 */
using UnityEngine;

public class Twister : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/Twister.prefab"));
        }
    }

    /// Component fields
    private CircleCollider2D atkCollider;
    public ParticleSystem startPartSys;
    public ParticleSystem frontPartSys;
    public ParticleSystem backPartSys;
    private ParticleSystem.MainModule mainMod;

    /// Loop variables
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);
    /// <summary>
    /// Tracks which half of the collider pulse is active; true means the pulse timer is running and
    /// the collider is off.
    /// </summary>
    private bool atkFlipped = false;

    /// Move variables
    private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.5f);
    private float baseMoveSpeed;
    private float finalMoveSpeed;
    private float moveLerpValue;
    private bool moveSlowed = false;

    /// Reset variables
    private bool resetQueued = false;
    private ChaosQuickStopwatch resetStopwatch = new ChaosQuickStopwatch(0.5f);

    /// Other variables
    private AudioSource twistAudio;

    /// Capability variables
    public bool isEmpowered = false;


    public override void Awake() 
    {
        base.Awake();
        atkCollider = attackBox.GetComponent<CircleCollider2D>();
    }

    // Called first
    public override void Start() 
    {
        // Different properties based on level
        if (isEmpowered)
        {
            // For example, a speed of 20 starts at 15 and decelerates to 0.
            baseMoveSpeed = moveSpeed * 0.75f;
            finalMoveSpeed = 0f;
            // Instead of simply starting it, the empowered path reconfigures the move stopwatch
            // with a 0.75 delay.
            moveStopwatch.SetDelay (0.75f, false, true);
            atkCollider.radius = 2.25f;

            // MainModule is a struct that writes through to its particle system, so one variable
            // is reused for all three systems.
            mainMod = startPartSys.main;
            mainMod.startSize = 6f;
            mainMod = frontPartSys.main;
            mainMod.startSize = 5f;
            mainMod = backPartSys.main;
            mainMod.startSize = 5f;
        }
        else
        {
            baseMoveSpeed = moveSpeed;
            // For example, a speed of 20 decelerates to 5.
            finalMoveSpeed = moveSpeed * 0.25f;
            moveStopwatch.IsRunning = true;
        }

        startPartSys.Emit (15);

        base.Start ();

        // Play sound
        SoundManager.PlayAudioWithDistance ("WindArrowEnd", transform.position);
        SetAudioStatus (true);
    }

    public override void FixedUpdate()
    {
        // Once a reset is queued, all per-step work stops, including the base update, the collider
        // pulse and the slowdown.
        if (resetQueued)
            return;

        base.FixedUpdate();

        // Play loop sound
        SetAudioStatus (true);

        // Handle atk collider
        if (!atkStopwatch.IsRunning)
        {
            // Trace: when the timer is idle, the flag becomes true, the timer starts and the
            // collider turns off. When it finishes, the flag becomes false, the timer stays
            // stopped and the collider turns on. The next step flips it again, so the collider is
            // on for one step in every 0.125 seconds.
            atkFlipped = !atkFlipped;
            atkStopwatch.IsRunning = atkFlipped;
            atkCollider.enabled = !atkFlipped;
        }

        // Handle move slow
        if (!moveSlowed)
        {
            moveLerpValue = moveStopwatch.TimePercentage;
            moveSpeed = Mathf.Lerp (baseMoveSpeed, finalMoveSpeed, moveLerpValue);
            // Slowdown stops updating after the timer completes; the second particle burst marks
            // that point.
            moveSlowed = moveLerpValue >= 1f;

            if (moveSlowed)
                startPartSys.Emit (15);
        }
    }

    public override void ResetProjectile()
    {
        if (!resetQueued)
        {
            // Setting this first makes repeated calls skip the teardown below.
            resetQueued = true;
            resetStopwatch.IsRunning = true;

            // Disable colliders and stop spawning
            atkCollider.enabled = false;
            ChaosStopwatch.Stop (flyStopwatchID);

            // Stop particle Emission
            startPartSys.Stop ();
            frontPartSys.Stop ();
            backPartSys.Stop ();

            // Change the audio
            SetAudioStatus (false);
        }

        // The base reset runs only when ResetProjectile is called after the reset timer has
        // stopped; FixedUpdate does not call it once a reset is queued.
        if (!resetStopwatch.IsRunning)
            base.ResetProjectile ();
    }

    public override void HandleWallCollision(Collider2D other)
    {
        goThroughWalls = true;
        wallCollider.enabled = false;
        // Turning off velocity updates and zeroing the velocity stops the tornado in place; an
        // empowered one keeps lingering there.
        updateVelocity = false;
        rigidbody2D.velocity = Vector2.zero;

        if (!isEmpowered)
            ResetProjectile ();
    }

    private void SetAudioStatus(bool givenStatus)
    {
        if (givenStatus)
            twistAudio = SoundManager.PlayIfNotPlaying("TornadoLoop", twistAudio, transform, false, 1.2f);
        else
        {
            if (twistAudio != null && twistAudio.isPlaying)
                twistAudio.Stop ();

            SoundManager.PlayAudioWithDistance ("WindCircle", transform.position, null, 24f, 0.5f, 1.2f);
        }
    }
}
