/*
 * Missile that orbits its owner for a delay, then locks onto the nearest visible enemy and chases
 * it. While orbitMode is set, Update takes moveVector from the Movement orbit and base FixedUpdate
 * is skipped. After homingDelay it enables the attack collider and searches every frame until a
 * target passes the line-of-sight test. StartHoming then resets the flight timers and speed. From
 * then on, Update re-aims at the target's hurtbox each frame unless the target is dead or falling.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class HomingMissile : Projectile
{
    private static GameObject prefab;

    private TargetInfo closestTargetInfo;

    private Player parentPlayer;

    public Movement movement;

    public float homingRadius;

    [HideInInspector]
    public float homingDelay = 0.25f;

    private int delayStopwatchID;

    private bool orbitMode = true;

    private bool isHoming;

    private bool spawnAnimCompleted;

    private bool targetHit;

    public static GameObject Prefab
	{
		get
		{
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/HomingMissile.prefab");
        }
    }

    public override void Awake()
    {
        base.Awake();
        movement = gameObject.GetComponent<Movement>();
    }

    public override void Start()
    {
        base.Start();

        // The hitbox stays off during the orbit delay. Hits are reported through OnTargetHit.
        attackBox.collider.enabled = false;
        attackBox.entityCollisionEventHandlers += OnTargetHit;
        parentPlayer = parentEntity as Player;

        delayStopwatchID = ChaosStopwatch.Begin(homingDelay);
    }

    public override void Update()
    {
        if (!spawnAnimCompleted && anim.AnimPlayed(1f))
        {
            spawnAnimCompleted = true;
            anim.Play("Idle");
        }

        // Re-aims only while the target and its hurtbox still exist and its state name contains
        // neither Dead nor Fall. Otherwise the last direction is kept.
        if (isHoming && closestTargetInfo != null && closestTargetInfo.hurtBoxTransform != null && closestTargetInfo.entity != null && !closestTargetInfo.entity.currentStateName.Contains("Dead") && !closestTargetInfo.entity.currentStateName.Contains("Fall"))
        {
            moveVector = (closestTargetInfo.hurtBoxTransform.position - transform.position).normalized;
        }

        base.Update();

        if (orbitMode)
        {
            // The orbit centre is the owner's hurtbox, falling back to parentObject's position.
            if (parentEntity != null && parentEntity.hurtBoxTransform != null)
            {
                movement.OrbitTarget(parentEntity.hurtBoxTransform.position);
            }
			else if (parentObject != null)
			{
                movement.OrbitTarget(parentObject.transform.position);
            }

            moveVector = movement.moveVector;

            // After the delay, the search runs every frame while orbiting. It looks for targets
            // within homingRadius, excluding the owner player's summons and parentObject. Sight is
            // checked from parentObject against upper walls over twice that radius.
            if (ChaosStopwatch.Check(delayStopwatchID))
            {
                attackBox.collider.enabled = true;
                if (parentObject != null)
				{
                    closestTargetInfo = Entity.GetClosestTarget(GameController.enemies, transform.position, homingRadius, false, parentPlayer == null ? null : parentPlayer.playerSummonsList, parentObject);
                    if (closestTargetInfo != null)
                    {
                        if (Entity.HasLineOfSight(parentObject.transform.position, closestTargetInfo.hurtBoxPosition, homingRadius * 2.0f, ChaosCollisions.layerUpperWall))
                        {
                            orbitMode = false;
                            StartHoming();
                        }
                    }
                }
            }
        }
    }

    public override void FixedUpdate()
    {
        // While orbiting, the base physics step is skipped and motion comes from the Movement
        // component.
        if (!orbitMode)
        {
            base.FixedUpdate();
        }
    }

    public override void ResetProjectile()
    {
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 0, 0);
        SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);
        base.ResetProjectile();
    }

    private void OnTargetHit(Entity hitEnt)
    {
        // After a hit, the missile stops steering and no longer passes through walls.
        isHoming = false;
        goThroughWalls = false;
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 0, 0);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter")
                   .Emit(3, transform.position + (Vector3)(moveVector / 2.0f));
    }

    /// <summary>
    /// Switching to homing ends the spawn animation early if it is still running. It also gives a
    /// fresh 4 s life and 0.5 s fly time at speed 24.
    /// </summary>
    private void StartHoming()
    {
        if (!spawnAnimCompleted)
        {
            spawnAnimCompleted = true;
            anim.Play("Idle");
        }

        lifeTime = 4f;
        flyTime = 0.5f;
        RefreshFlightTime();
        moveSpeed = 24f;
        moveVector = (closestTargetInfo.hurtBoxTransform.position - transform.position).normalized;
        pointTowardMoveVector = true;
        isHoming = true;
        PoolManager.GetPoolItem<FireBurst>().EmitSingle(2, transform.position + (Vector3)moveVector, localEulerAngles: Globals.GetRotationVector(-moveVector));
        SoundManager.PlayAudioWithDistance("HomingMissile", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }
}
