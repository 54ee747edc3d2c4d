/*
 * Runs a two-phase wind attack: a vacuum that pulses the hitbox and pulls targets in, then a short
 * blast. Start opens the vacuum and an interval stopwatch of five 0.1 second ticks; FixedUpdate
 * turns the collider on at each tick and, after the last, queues the blast. Update fires Blast
 * once the 0.15 second blast timer stops, then disables the collider 0.125 seconds later. A 4
 * second life timer calls Reset, which tears everything down and destroys the object, and
 * destroyQueued turns later calls into no-ops.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class DragonBreath : MonoBehaviour
{
	// VARIABLES

	// References
	private static GameObject prefab;

	public static GameObject Prefab 
	{
		get => prefab ?? 
        	(prefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/DragonBreath.prefab"));
    }

    public Animator anim;
    public SpriteRenderer spriteRenderer;
    public ParticleSystem vacPartSys;
    public ParticleSystem blastPartSys; 
    public Attack attack;
    public BoxCollider2D attackCol;

    // Logic tracking
    private bool atkStarted;
    private bool destroyQueued;

    // Timing tracking
    private int vacStopwatchID;
    private float vacDelay = 0.1f;
    private int vacCount = 5;
    private ChaosQuickStopwatch blastStopwatch;
    private float blastTime = 0.15f;
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(4f);
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);

    // Attack tracking
    public bool blastQueued; // On if vacuum has completed
    public bool blastCompleted;
    private AttackInfo onHitInfo;
    private Vector2 startPosition;
    private Vector2 otherPosition;
    private float distToOther;
    private bool reverseKBMod;
    public Vector3 attackVector;
    public FacingDirection facingDirection;
    public bool hideDragon;

    // Audio tracking
    private AudioSource currentAudio;


	// UNITY
    private void SetSpriteRotation()
    {
        // Subtracting the root's angles points the sprite along attackVector in world space;
        // leftward vectors also mirror it on x.
        spriteRenderer.transform.localEulerAngles = Globals.GetRotationVector(attackVector) - transform.localEulerAngles;
        
        if (attackVector.x < 0)
        {
            spriteRenderer.transform.localScale = Globals.Vector3NegativeX;
        }
    }

    private void Start()
    {
        lifeStopwatch.IsRunning = true;
        startPosition = transform.position;
        SetVacuumStatus(true);
        onHitInfo = attack.atkInfo;
        SetSpriteRotation();

        // Five intervals of 0.1 seconds give a vacuum of about half a second before the blast is
        // queued.
        vacStopwatchID = ChaosStopwatch.Begin(
            timeValue: 0, 
            useInterval: true, 
            intervalTime: vacDelay, 
            totalIntervals: vacCount
            );

        blastStopwatch = new ChaosQuickStopwatch(blastTime);

        // hideDragon shows the Hidden state instead of the wind-up clip, and Blast likewise skips
        // the release clip.
        if (hideDragon) { anim.Play("Hidden", -1, 0); } 
        else { anim.PlayDirectional("WindUp" + facingDirection); }

        PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(
            3,
            transform.position
            );

        currentAudio = SoundManager.PlayAudioWithDistance(
            "TornadoLoop", 
            transform.position
            );
    }

    private void Update()
    {
        if (!blastQueued) { return; }

        if (!blastCompleted)
        {
            if (!blastStopwatch.IsRunning)
            {
                blastCompleted = true;
                Blast();
            }
        }
        else if (atkStarted && !atkStopwatch.IsRunning)
        {
            // Closes the blast hit window once the 0.125 second attack timer stops.
            attackCol.enabled = false;
        }

    }

    private void FixedUpdate()
    {
        if (destroyQueued) { return; }

        // The life timer ending tears down the effect in any phase; Reset sets destroyQueued so
        // later steps return early.
        if (!lifeStopwatch.IsRunning) { Reset(); }

        if (!blastQueued)
        {
            switch (ChaosStopwatch.CheckInterval(vacStopwatchID))
            {
                case StopwatchState.Running:
                    // The collider stays off between ticks and turns on at each ready tick, so
                    // targets are caught in pulses rather than on every step.
                    attackCol.enabled = false;
                    
                    break;
                case StopwatchState.Ready:
                    attackCol.enabled = true;
                    
                    break;
                case StopwatchState.Done:
                    blastQueued = true;
                    blastStopwatch.IsRunning = true;
                    SetVacuumStatus(false);
                    
                    break;
            }
        }
    }

    public void SetVacuumStatus(bool givenStatus)
    {
        if (destroyQueued) { return; }
        
        // Unsubscribing first keeps the knockback handler attached at most once, and turning the
        // vacuum off leaves it detached.
        attack.entityCollisionEventHandlers -= OnTargetHit;

        if (givenStatus) // On
        {
            vacPartSys.Play();
            reverseKBMod = true;
            attack.ChangeAttackInfoLevel(1);
            attack.entityCollisionEventHandlers += OnTargetHit;

            // Visuals for the pull: a reversed wind pillar one unit out and a trail running from
            // six units to two units along attackVector, toward the dragon.
            Globals.ChaosInst<Animator>(
                TornadoKick.WindPillarPrefab, 
                null, 
                transform.position + (attackVector * 1), 
                Globals.GetRotationQuaternion(attackVector)
                ).Play("SwirlReverse", -1, 0.3f);

            PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(
                transform.position + (attackVector * 6),
                transform.position + (attackVector * 2)
            );
        }
        else
        {
            attackCol.enabled = false;
            vacPartSys.Stop();
        }
    }

    public void Blast()
    {
        if (destroyQueued) { return; }

        if (currentAudio != null)
        {
            currentAudio.Stop();
        }

        SoundManager.PlayAudioWithDistance(
            "FireBlast",
            transform.position,
            overridePitch: Random.Range(1.1f, 1.2f)
            );


        PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(
            particleCount: 1,
            position: transform.position + attackVector,
            localEulerAngles: transform.localEulerAngles,
            overrides: ParticleEffectOverrides.StartLifeTime0p5
            );

        PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(
            particleCount: 1,
            position: transform.position + (attackVector * 1.5f),
            localEulerAngles: transform.localEulerAngles,
            overrides: ParticleEffectOverrides.StartLifeTime0p5
            );

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(
            140,
            scale: 0.75f,
            emitPosition: transform.position + Vector3.down
        );

        if (!hideDragon)
        {
            anim.PlayDirectional("Release" + facingDirection);
        }
        blastPartSys.Play();
        reverseKBMod = false;
        // Switches to the second attack info level and opens the hitbox for the blast window.
        attack.ChangeAttackInfoLevel(2);
        attackCol.enabled = true;

        atkStarted = true;
        atkStopwatch.IsRunning = true;
    }

    public void Reset()
    {
        if (destroyQueued) { return; }
        // The guard and flag make teardown run once; destruction waits 0.25 seconds so the fade
        // effects can play.
        destroyQueued = true;
        attackCol.enabled = false;

        vacPartSys.Stop();
        blastPartSys.Stop();

        if (currentAudio != null)
        {
            currentAudio.Stop();
        }

        PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect").Emit(
            particleCount: 3, 
            position: transform.position, 
            overrides: ParticleEffectOverrides.StartColorAlpha0p25
            );

        PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(
            particleCount: 5,
            position: transform.position,
            overrides: ParticleEffectOverrides.StartColorAlpha0p25
            );

        if (gameObject != null)
        {
            Destroy(gameObject, 0.25f);
        }
    }
    #region Event handlers

    private void OnTargetHit(Entity givenEnt)
    {
        if (givenEnt == null || givenEnt.hurtBoxTransform == null) { return; }
        
        otherPosition = givenEnt.hurtBoxTransform.position;
        distToOther = Vector2.Distance(startPosition, otherPosition);
        // With reverseKBMod set the force is -5.5 per unit of distance from the start point, so a
        // target 4 units away gets -22 and farther targets are pulled harder; otherwise it falls
        // from 80 toward 5 over about 6 units, so 3 units gives about 42.4.
        onHitInfo.knockbackVector = attack.GetKnockbackVector(
            otherPosition, 
            startPosition,
            reverseKBMod ? distToOther * -5.5f : Mathf.Lerp(80, 5, distToOther * 0.167f),
            false
            );
        givenEnt.ApplyKnockback(onHitInfo);
    }
    
    #endregion

}
