/*
 * A main chaos orb spawns subProjCount sub-orbs that circle it while their orbit radius swells and
 * shrinks. When the main orb touches a non-Destructible entity, it hands that entity to each live
 * sub-orb through InitHoming and then resets. Each sub-orb then waits a random delay, speeds up
 * and steers at the target's hurt box. If the main orb resets without a hit, it resets its
 * sub-orbs too. A sub-orb that loses its main orb or its target sets isMain and falls back to
 * plain projectile movement.
 */
using UnityEngine;
using Chaos.VectorExtensions;

using System.Collections.Generic;

public class ChaosBall : Projectile
{
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosBall.prefab")); }
	}
	protected Movement movement;
    CircleCollider2D[] circColliders;

	protected Transform mainTrans;
	public float mainScale = 2f;
	List<ChaosBall> subProjList;
	public int subProjCount = 5;

	protected ChaosQuickStopwatch lerpStopwatch;
	protected float lerpValue;
	protected bool converge;

	float homingBias = 25f;
	Entity targetEntity;
	bool targetHit;
	Transform targetTrans;
	bool isHoming;
	bool homingStarted;
	int homingStopwatchID;

	/// <summary>
	/// False only on orbs made by CreateSubChaosBall. Update, RefreshFlightTime and ResetProjectile
	/// branch on it, and a sub-orb flips it to true to detach.
	/// </summary>
	protected bool isMain = true;

	public override void Awake()
	{
		base.Awake();
		movement = GetComponent<Movement>();
		circColliders = GetComponentsInChildren<CircleCollider2D>();
	}

	public override void Start()
	{
		base.Start();
		if(isMain)
		{
			disableOnHit = false;
			targetHit = false;

			transform.localScale *= mainScale;

			// Removing before adding keeps OnTargetHit registered once if Start runs again on the
			// same object.
			attackBox.entityCollisionEventHandlers -= OnTargetHit;
			attackBox.entityCollisionEventHandlers += OnTargetHit;

			// init sub orbs
			subProjList = new List<ChaosBall>();
			for(int i = 0; i < subProjCount; i++)
			{
				subProjList.Add(CreateSubChaosBall(Globals.GetRotatedCircleVector(subProjCount, i, moveVector)));
			}

			SoundManager.PlayAudioWithDistance("ChaosFormLong", transform.position, maxDistFromListener: 24f, overridePitch: 1f);
		}
	}

	public override void UpdateCalculatedDamage(bool initDamageOverride = false)
	{
		base.UpdateCalculatedDamage(initDamageOverride);
		// Each sub-orb adds 5 damage, so the default 5 sub-orbs add 25 on top of the base value.
		calculatedDamage += subProjCount * 5;
	}

	public override void Update()
	{
		if(isMain){
			base.Update();
		}else{
			if(isHoming)
			{
				if(!homingStarted)
				{
					if(ChaosStopwatch.Check(homingStopwatchID))
					{
						homingStarted = true;
						// InitHoming already quartered the speed, so the net result is twice the
						// original speed for 0.75 seconds of flight.
						moveSpeed *= 8f;
						flyTime = 0.75f;
						EnableColliders();
						RefreshFlightTime();

						SoundManager.PlayAudioWithDistance("ChaosBall", transform.position, maxDistFromListener: 24f, overridePitch: 0.75f);
					}
				}
				else
				{
					if(targetTrans == null || targetEntity == null || targetEntity.fsm.currentStateName.Contains("Dead"))
					{
						isMain = true;
					}
					else
					{
						// Blends the heading toward the target at 25 per second, then
						// renormalises. At 60 frames per second one frame adds about 0.42 of the
						// target direction to a unit heading, so the orb turns in a tight arc
						// rather than snapping.
						moveVector = (moveVector + (homingBias * Time.deltaTime * (Vector2)(targetTrans.position - transform.position).normalized)).normalized;
						base.Update();
					}
				}
			}
			else
			{
				if(mainTrans == null)
				{
					isMain = true;
				}
				else
				{
					lerpValue = lerpStopwatch.TimePercentage;
					// The radius runs from 0.125 to 1 while diverging and from 1 back to 0.125
					// while converging, over the 0.25 to 0.75 second period picked when the orb
					// was made.
					movement.orbitRadius = Mathf.Lerp(0.125f, 1f, converge ? 1f - lerpValue : lerpValue);
					movement.OrbitTarget(mainTrans.position);
					if(lerpValue >= 1f)
					{
						converge = !converge;
						lerpStopwatch.IsRunning = true;
					}
				}
			}
		}
	}

	public override void RefreshFlightTime(bool flyTimeOnly = false)
	{
		base.RefreshFlightTime(flyTimeOnly);
		if(isMain && subProjList != null)
		{
			foreach(ChaosBall cb in subProjList)
			{
				if(cb == null) continue;
				cb.RefreshFlightTime(flyTimeOnly);
			}
		}
	}

	public override void ResetProjectile()
	{
		base.ResetProjectile();
		if(isMain)
		{
			// Sub-orbs are reset here only when no target was hit. After a hit they have been
			// switched to homing and keep flying.
			if(!targetHit){
				ResetSubProjList();
			}
			ChaosBurst.Spawn(transform.position, 5);
		}
		else if(isHoming)
		{
			ChaosBurst.Spawn(transform.position, 1);
		}
	}

	void ResetSubProjList()
	{
		if(subProjList == null) return;
		foreach(ChaosBall cb in subProjList)
		{
			if(cb == null) continue;
			cb.ResetProjectile();
		}
	}

	void OnTargetHit(Entity givenEnt)
	{
		if(targetHit || givenEnt == null || givenEnt is Destructible) return;
		targetHit = true;
		targetEntity = givenEnt;
		targetTrans = targetEntity.hurtBoxTransform;
		foreach(ChaosBall cb in subProjList)
		{
			if(cb == null) continue;
			cb.InitHoming(targetEntity, targetTrans, transform.position, moveVector);
		}

		ResetProjectile();
	}

	public ChaosBall CreateSubChaosBall(Vector2 givenVector)
	{
		ChaosBall newBall = Globals.ChaosInst<ChaosBall>(prefab, transform.parent, transform.position);
		newBall.attackBox.SetAttackInfo(attackBox.atkInfo);
		newBall.attackBox.ChangeAttackInfoLevel(2);
		newBall.goThroughWalls = true;
		newBall.isMain = false;
		newBall.mainTrans = transform;
		newBall.movement.InitOrbitAngle(givenVector);
		newBall.lerpStopwatch = new ChaosQuickStopwatch(Random.Range(0.25f, 0.75f));
		newBall.lerpStopwatch.IsRunning = true;
		newBall.EnableColliders(false);
		return newBall;
	}

	public void EnableColliders(bool status = true)
	{
		foreach(CircleCollider2D cc in circColliders)
		{
			cc.enabled = status;
		}
	}

	public void InitHoming(Entity givenEntity, Transform givenTrans, Vector2 givenPosition, Vector2 givenVector)
	{
		isHoming = true;
		homingStopwatchID = ChaosStopwatch.Begin(Random.Range(0.125f, 0.5f), false);
		targetEntity = givenEntity;
		targetTrans = givenTrans;
		// Aims at a point 1.5 units behind the main orb along its travel, passed through
		// Randomize, so sub-orbs first swing back before the homing delay ends.
		moveVector = (((givenPosition - (givenVector * 1.5f)).Randomize(1f, 1f, 1f)) - (Vector2)transform.position).normalized;
		moveSpeed *= 0.25f;
		RefreshFlightTime();
	}
}
