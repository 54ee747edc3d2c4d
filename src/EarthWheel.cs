/*
 * Drives a rolling earth wheel along targetVector. Start picks a spawn animation and floor cracks
 * from the aim, then Activate starts the timers, takes over move speed, orients the colliders and
 * subscribes to hits. FixedUpdate first spins the animation up over 0.2 s, then moves the wheel.
 * Before a hit, speed ramps from 2.25 to 40 over 1 s, and the wheel ends when the 2.25 s life
 * timer stops. The first entity hit calls EndMovement and pulses the attack collider on a
 * repeating stopwatch until it reports Done. Disable emits debris and sound and destroys the
 * wheel.
 */
using UnityEngine;

public class EarthWheel : MonoBehaviour
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if(_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthWheel.prefab");
            }
            return _prefab;
        }
    }

    private ChaosQuickStopwatch lifeTimer = new ChaosQuickStopwatch(2.25f);
    private ChaosQuickStopwatch speedUpTimer = new ChaosQuickStopwatch(1f);
    /// <summary>
    /// Holds -1 until EntityHit starts the repeating hit stopwatch.
    /// </summary>
    private int hitCDStopwatchID = -1;
    public int maxHitCount = 14;
    private float hitDelay = 0.1f;

    private float minMoveSpeed = 2.25f;
    private float maxMoveSpeed = 40f;

    private ChaosQuickStopwatch spinTimer = new ChaosQuickStopwatch(0.2f);
    private float maxAnimSpeed = 1.25f;

    public bool largeVersion;
    public SpriteRenderer spriteRenderer;
    public Animator anim;
    public Attack attack;
    public BoxCollider2D atkCollider, preventFallCollider;
    string animStr;
    public Movement movement;
    [HideInInspector] public Vector2 targetVector;

    private ChaosQuickStopwatch trailTimer = new ChaosQuickStopwatch(0.025f);
    private Vector2 floorCrackOffset = Vector2.zero;

    private bool entityHit;
    private float speedUpLerpVal;
    private bool speedUpCompleted;
    private NumVarStatMod moveSpeedMod;
    private float spinLerpValue;
    private bool spinCompleted;
    private Vector2 currentPosition;
    private AudioSource wheelAudio;
    private bool destroyQueued;

    private void Start()
    {
        PlayAnim();
        Activate();
    }

    private void PlayAnim() // based on target
    {

        // The prefix is empty for the large wheel and "Small" otherwise, e.g. a small wheel aimed
        // right plays "SmallSpawnRight".
        animStr = (largeVersion) ? "" : "Small";
        // The angle from up runs 0 to 180 whatever the side, and left aims are handled by
        // mirroring below. For example, (1,-1) gives 135°, which falls in the downright band.
        float angleBetweenVectors = Vector2.Angle(Vector2.up, targetVector);
        bool isTargetOnRight = targetVector.x >= 0;

        if (angleBetweenVectors <= 30) //up
        {
            animStr += "SpawnUp";
            floorCrackOffset = Vector2.up;
        }
        else if (angleBetweenVectors <= 60) //upright
        {
            animStr += "SpawnUpRight";
            floorCrackOffset = Vector2.one;
        }
        else if (angleBetweenVectors <= 120) //right
        {
            animStr += "SpawnRight";
            floorCrackOffset = Vector2.right;
        }
        else if (angleBetweenVectors <= 150) //downright
        {
            // Downright reuses the UpRight animation with the sprite turned 90°: -90 when aiming
            // right, 90 when aiming left before the mirror.
            animStr += "SpawnUpRight";
            floorCrackOffset = new Vector2(1, -1);
            if (isTargetOnRight)
            {
                spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
        }
        else //if over 150, just use up
        {
            // Angles over 150° are almost straight down and reuse the up animation.
            animStr += "SpawnUp";
            floorCrackOffset = Vector2.up;
        }

        // x equal to 0 counts as right, so straight up or down never mirrors.
        if (!isTargetOnRight)
        {
            spriteRenderer.transform.localScale = Globals.Vector3NegativeX;
            floorCrackOffset.x *= -1; // reverse crack offset also
        }


        anim.Play(animStr, -1, 0);

        currentPosition = transform.position;

        // Normalizing keeps the crack spacing equal in every direction. For example, a large
        // upright aim (1,1) becomes about (0.64, 0.64).
        floorCrackOffset = floorCrackOffset.normalized * (largeVersion ? 0.9f : 0.5f);

        // Three cracks lie along the aim line, centred on the spawn point.
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition, 0, 0.25f, 0.5f);
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition + floorCrackOffset, 0, 0.25f, 0.5f);
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition - floorCrackOffset, 0, 0.25f, 0.5f);
        // extra rocks
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition, RockDebrisEmitter.CircleExplosionOverride);
    }

    private void Activate()
    {
        lifeTimer.IsRunning = speedUpTimer.IsRunning = spinTimer.IsRunning = trailTimer.IsRunning = true;

        // mod moveSpeed
        movement.moveSpeedStat.SetInitialBaseValue(0);
        moveSpeedMod = new NumVarStatMod("EarthWheelSpeedMod", 0, 10, VarStatModType.Override, false, false);
        movement.moveSpeedStat.AddMod(moveSpeedMod);

        // setup movement
        movement.moveVector = targetVector;

        // setup attack collider
        if (!largeVersion)
        {
            // The small wheel shrinks both colliders to 75% of their size.
            atkCollider.transform.localScale *= 0.75f;
            preventFallCollider.transform.localScale *= 0.75f;
        }

        // Both colliders are rotated to face targetVector, so the hit box lines up with the travel
        // direction.
        preventFallCollider.transform.localEulerAngles = atkCollider.transform.localEulerAngles = Globals.GetRotationVector(targetVector);
        // EntityHit unsubscribes itself on the first qualifying hit.
        attack.entityCollisionEventHandlers += EntityHit;
        atkCollider.enabled = true;

        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position,
            overridePitch: 1.1f);
    }

    private void Update() // play attacks/effects
    {
        if (!destroyQueued)
        {
            HandleEffects(transform.position);
        }
    }

    private void FixedUpdate()
    {
        if (destroyQueued) return;

        if (!spinCompleted)
        {
            spinLerpValue = spinTimer.TimePercentage;
            // Animation speed ramps from 0 to 1.25 over the spin timer, e.g. 0.625 at 0.1 s. The
            // return holds off all movement until the spin completes.
            anim.speed = Mathf.Lerp(0, maxAnimSpeed, spinLerpValue);
            spinCompleted = (spinLerpValue >= 1);

            return;
        }

        movement.MoveToMoveVector();
        if (!entityHit)
        {
            // move
            if (!speedUpCompleted)
            {
                speedUpLerpVal = speedUpTimer.TimePercentage;

                // The smoothed ramp starts at 2.25 and reaches 40 when the speed-up timer
                // completes.
                moveSpeedMod.modValue = Mathf.Lerp(minMoveSpeed, maxMoveSpeed, Globals.GetSmoothLerpValue(speedUpLerpVal));
                movement.moveSpeedStat.AddMod(moveSpeedMod);

                speedUpCompleted = speedUpLerpVal >= 1;
            }

            // check life timer
            if (!lifeTimer.IsRunning)
            {
                Disable();
            }
        }
        else
        {
            // The hit stopwatch enables the collider while Running and disables it on Ready, so
            // contact can register again on each interval. It calls Disable once it reports Done.
            switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID, true))
            {
                case StopwatchState.Running:
                    attack.collider.enabled = true;
                    break;
                case StopwatchState.Ready:
                    attack.collider.enabled = false;
                    break;
                case StopwatchState.Done:
                    Disable();
                    break;
            }
        }
    }

    private void Disable()
    {
        // destroyQueued is set first so Update and FixedUpdate stop acting on the wheel from here
        // on.
        destroyQueued = true;
        attack.collider.enabled = false;

        currentPosition = transform.position;

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.2f, 5.0f, emitPosition: currentPosition);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition - targetVector * 0.5f, RockDebrisEmitter.SmallCircleExplosionOverride);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition + targetVector * 0.5f, RockDebrisEmitter.SmallCircleExplosionOverride);
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, currentPosition, RockDebrisEmitter.SmallCircleExplosionOverride);
        // The looping drill sound is stopped before the wheel is destroyed.
        if (wheelAudio != null)
        {
            if (wheelAudio.isPlaying) wheelAudio.Stop();
        }
        SoundManager.PlayAudioWithDistance("RockFormShort", transform.position);

        Destroy(gameObject);
    }

    private void EntityHit(Entity entity)
    {
        // Repeat calls, null and Destructible entities are ignored, so only the first real entity
        // starts the hit phase.
        if (entityHit || entity == null || entity is Destructible) return;

        entityHit = true;
        spinTimer.IsRunning = false;
        movement.EndMovement();
        moveSpeedMod.modValue = minMoveSpeed; // reset speed
        movement.moveSpeedStat.AddMod(moveSpeedMod);
        attack.entityCollisionEventHandlers -= EntityHit;

        // The attack box grows to a height of 3 for the hit phase.
        atkCollider.size = new Vector2(atkCollider.size.x, 3);
        hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
    }

    private void HandleEffects(Vector2 givenPosition)
    {
        // spawn effects if moving in a place
        if (!trailTimer.IsRunning)
        {
            trailTimer.IsRunning = true;

            // smoke effect
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, 0.1f, 5.0f, emitPosition: givenPosition);
            // floorrift
            PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit(givenPosition + targetVector, givenPosition - targetVector);
        }
        // loop sound
        wheelAudio = SoundManager.PlayIfNotPlaying("Drill", wheelAudio, transform);
    }
}
