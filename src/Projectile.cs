/*
 * A pooled 2D projectile. FixedUpdate sets its velocity from moveVector and moveSpeed, and Update
 * watches two stopwatches: the life stopwatch resets it, and the fly stopwatch either resets it
 * or, for a boomerang, steers it back to parentObject. Hits arrive by three routes: the child
 * Attack's collision event calls HandleCollision, OnTriggerEnter2D handles clashes with other
 * projectiles, and ProjectileWallDetector calls HandleWallCollision. A clash between projectiles
 * trades calculatedDamage and writes the result back to attackBox.damageOverride. ResetProjectile
 * stops the timers, restores damage and disables or destroys the object, and OnEnable restarts the
 * timers and clears the hit lists so that a reused instance starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
	// Event Handling
	// ==============================================
	#region Event Handling
	public delegate void ProjectileShootEvent(Projectile projectile);
	/// <summary>
	/// Raised from Update once moveSpeed is positive and moveVector is nonzero; shootAnnounced is
	/// set only after a listener has received it.
	/// </summary>
	public static ProjectileShootEvent projectileShootEvent;
	private bool shootAnnounced = false;

	public delegate void GlobalProjectileCollisionEvent(Projectile proj, Projectile otherProjectile);
	/// <summary>
	/// Raised by the projectile whose trigger fired, after both projectiles' damage has been
	/// resolved in OnProjectileCollision.
	/// </summary>
	public static GlobalProjectileCollisionEvent globalProjectileCollisionEvents;
	#endregion
	// ==============================================

	#region Public Variables
	// ==============================================
	public bool updateVelocity = true;
	/// <summary>
	/// After a projectile clash, a calculatedDamage below this makes the projectile fizzle: its
	/// damage goes to 0 and HandleCollision runs.
	/// </summary>
	public const int minCollisionDiff = 10;
	#endregion

	#region [HIDE IN INSPECTOR] Public Variables
	// ==============================================
	[HideInInspector]
	public Rigidbody2D rigidbody2D; // cache
	public Animator anim; // cache

	public GameObject parentObject; // the gameObject that the projectile inherits attributes from
	/// <summary>
	/// Start fills this from parentObject when it is left null; OnReflect clears both owner fields.
	/// </summary>
	public Entity parentEntity; // the entity that the projectile inherits attributes from

	/// <summary>
	/// Set in Awake to the circle or box collider on the "WallCollider" child; it stays null when
	/// that child has neither.
	/// </summary>
	public Collider2D wallCollider;
	// ==============================================
	#endregion

	#region Projectile Rotation Variables
	// ==============================================
	public bool pointTowardMoveVector;
	public bool flipPointTowardMoveVector;
	public bool isPointedAtMoveVector;

	public bool rotation;
	/// <summary>
	/// Start turns this into degrees per second on z, so 1 gives 360°/s, applied to the sprite
	/// child in HandleRotation.
	/// </summary>
	public float rotationsPerSecond = 1;

	[HideInInspector]
	public Vector3 rotationVector;
	// ==============================================
	#endregion

	#region Life Timer Variables
	// ==============================================
	protected int lifeStopwatchID;
	/// <summary>
	/// Seconds before the life stopwatch ends the projectile, whatever the boomerang state.
	/// </summary>
	public float lifeTime = 10;

	/// <summary>
	/// Set by ForceProjectileToReturn; while it is true, RefreshFlightTime does nothing.
	/// ResetProjectile clears it.
	/// </summary>
	public bool forcedReturn = false;
	// ==============================================

	#region [HIDE IN INSPECTOR] Life Timer Variables
	// ==============================================
	[HideInInspector]
	public int flyStopwatchID;
	// ==============================================
	#endregion
	#endregion

	#region Projectile Movement Variables
	// ==============================================
	public float flyTime = 1;
	public float moveSpeed = 1;
	/// <summary>
	/// Velocity is moveVector * moveSpeed. Code that aims the projectile (ricochet, boomerang,
	/// reflect) stores a normalized vector here, so moveSpeed alone sets the speed.
	/// </summary>
	public Vector2 moveVector = Vector2.zero;

	/// <summary>
	/// Effective radius or width of the wall collider in world units, worked out in Awake; 0 when
	/// there is no wall collider.
	/// </summary>
	[HideInInspector]
	public float thickness;

	/// <summary>
	/// When the fly stopwatch ends, a boomerang heads back to parentObject, and it resets once it
	/// is within returningSnapDistance of it.
	/// </summary>
	public bool boomerang = false;
	public bool boomerangReturning = false;
	public float returningSnapDistance = 0.5f;

	public bool ricochet = false;

	public bool resetAttackOnBoomerangReturn = true;

	/// <summary>
	/// Bounces taken in the current chain. HandleCollision ends the chain when this reaches
	/// ricochetAmount, and OnEnable zeroes it.
	/// </summary>
	protected int ricochetCounter = 0;
	public float ricochetRadius = 8;
	public int ricochetAmount = 8;

	[HideInInspector]
	public List<GameObject> targetGroup;
	[HideInInspector]
	public List<GameObject> targetsHitList; // if/when ricochet is enabled, update the list with the target we just hit.
	[HideInInspector]
	public TargetInfo nextTargetInfo; // temporary target info for ricocheting through locked on targets

	public bool goThroughWalls;
	public bool ignoreReflect;
	public bool ignoreNegate;
	public bool particleEffectOnReset;
	public string particleEffectName;
	public int particleEmitCount;
	public Vector3 particleEmitOffset;
	// ==============================================
	#endregion

	#region [HIDE IN INSPECTOR] Projectile Movement Variables
	// ==============================================
	[HideInInspector]
	public List<Projectile> collidedProjectiles;
	// ==============================================
	#endregion

	#region Attack Variables
	// ==============================================
	public bool returnOnHit = false;
	public bool destroyOnDisable;
	public bool ignoreProjectileCollisions;
	public bool alwaysWinCollision = false;

	public bool disableOnHit = true;
	/// <summary>
	/// attackBox.damageOverride as captured in Start; UpdateCalculatedDamage(true) restores it
	/// after a clash has changed it.
	/// </summary>
	protected int startAttackBoxDamageOverride = -1;
	// ==============================================

	#region [HIDE IN INSPECTOR] Attack Variables
	// ==============================================
	[HideInInspector]
	public Attack attackBox;
	// ==============================================
	#endregion
	#endregion

	#region GFX / Visual Variables
	// ==============================================
	[HideInInspector]
	public GameObject projectileSprite;
	[HideInInspector]
	public SpriteRenderer projectileSpriteRenderer;
	[HideInInspector]
	public GameObject projectileLight;

	/// <summary>
	/// Tracks whether Show or Hide ran last, so HandlePointTowardMoveVector shows the sprite only
	/// once after aiming.
	/// </summary>
	private bool visualsOn = true;
	// ==============================================
	#endregion

	#region Flags
	// ==============================================
	public bool flagForReset;
	// ==============================================
	#endregion

	#region Audio Variables
	// ==============================================
	public string impactAudioID;
	// ==============================================
	#endregion

	#region Attack Control Variables
	// ==============================================
	public float projectileCollisionModifier = 1; // final damage of the projectile is this number multiplied by it's original damage.

	/// <summary>
	/// Set to the full damage by UpdateCalculatedDamage and lowered by projectile clashes in
	/// OnProjectileCollision.
	/// </summary>
	[HideInInspector]
	public int calculatedDamage; // damage of the projectile factoring in collision cancels and other modifiable things
	protected int calcDamageActual;
	/// <summary>
	/// calcDamageActual is the clash-reduced damage divided back by projectileCollisionModifier;
	/// calcDamageDiff is this projectile's damage minus its opponent's.
	/// </summary>
	protected int calcDamageDiff;

	protected StatData projectileStatData; // a variable the default damage of the projectile can reference
	// ==============================================
	#endregion

	#region Awake / Start
	// ==============================================
	public virtual void Awake()
	{
		// cache
		//=================
		anim = GetComponent<Animator>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		attackBox = transform.GetComponentInChildren<Attack>();
		//=================
		if (attackBox != null)
		{
			// Attack hits are routed to HandleCollision through this subscription; without an
			// Attack child, only wall and projectile contacts reach this class.
			attackBox.attackCollisionEventHandlers += HandleCollision;
		}

		collidedProjectiles = new List<Projectile>();

		// cache gfx
		projectileSprite = transform.Find("ProjectileSprite").gameObject;
		// A "ProjectileSprite" child is required: Find returns null without it, and reading
		// .gameObject then throws.
		projectileSpriteRenderer = projectileSprite.GetComponent<SpriteRenderer>();
		//=================
		if (transform.Find("ProjectileLight") != null)
		{
			projectileLight = transform.Find("ProjectileLight").gameObject;
		}
		//=================
		if (pointTowardMoveVector)
		{
			// Projectiles that point along their movement stay invisible until
			// HandlePointTowardMoveVector has rotated them the first time.
			Hide();
		}
		targetsHitList = new List<GameObject>();
		// Runs only here in Awake, so pooled reuse does not shift the offset again.
		OffsetSortingLayer();

		// The larger of the x and y scales, so a circle collider scaled (2, 1) with radius 0.25
		// gets a thickness of 0.5.
		var largestScale = transform.localScale.x > transform.localScale.y ? transform.localScale.x : transform.localScale.y;
		thickness = 0;
		var tWallCollider = transform.Find("WallCollider");
		if (tWallCollider != null)
		{
			var circleCol = tWallCollider.gameObject.GetComponent<CircleCollider2D>();
			if (circleCol != null)
			{
				thickness = circleCol.radius * largestScale;
				wallCollider = circleCol;
			}
			else
			{
				var boxCol = tWallCollider.gameObject.GetComponent<BoxCollider2D>();
				if (boxCol != null)
				{
					// A box uses only its width times the x scale; for example, size.x 0.5 at
					// scale 1 gives 0.5.
					thickness = boxCol.size.x * transform.localScale.x;
					wallCollider = boxCol;
				}
			}
		}
		// A nonzero thickness is raised to at least 1/16 unit (0.0625); a zero thickness, meaning
		// no wall collider, stays 0.
		if (thickness > 0 && thickness < 0.0625)
		{
			thickness = 0.0625f;
		}
	}

	//================================================================================================
	// called from child class
	public virtual void InitTimers() // call from derived classes to initialize the timer
	{
		// Restarts both stopwatches from flyTime and lifeTime. OnEnable and Start both call this.
		flyStopwatchID = ChaosStopwatch.Begin(flyTime);
		lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
	}
	//================================================================================================

	public virtual void Start()
	{
		if (parentObject != null && parentEntity == null)
		{
			// A projectile fired from a child object still finds the Entity further up its
			// hierarchy.
			parentEntity = parentObject.GetComponentInParent<Entity>();
		}
		InitTimers();

		// Start has no null check on attackBox, so a projectile without an Attack child throws
		// here.
		startAttackBoxDamageOverride = attackBox.damageOverride;
		UpdateCalculatedDamage(initDamageOverride: true);
		rotationVector = new Vector3(0.0f, 0.0f, (rotationsPerSecond * 360));
	}
	// ==============================================
	#endregion

	#region Pool Item Handling
	// ==============================================
	public void Show()
	{
		// Show and Hide switch only the renderer and the optional light; the object, colliders and
		// movement stay active.
		visualsOn = true;
		projectileSpriteRenderer.enabled = true;
		if (projectileLight != null)
		{
			projectileLight.SetActive(true);
		}
	}

	public void Hide()
	{
		visualsOn = false;
		projectileSpriteRenderer.enabled = false;
		if (projectileLight != null)
		{
			projectileLight.SetActive(false);
		}
	}
	// ==============================================
	#endregion

	#region Unity Internal Functions
	// ==============================================
	protected virtual void OnEnable()
	{
		// Runs on every activation from the pool: ricochet targets come from the current enemy
		// list, and the collision memory and hit lists from the last flight are cleared.
		targetGroup = GameController.enemies;
		InitTimers();
		collidedProjectiles.Clear();
		targetsHitList.Clear();
		ricochetCounter = 0;
	}

	void OnDisable()
	{
		CallOnDisable();
	}

	public virtual void CallOnDisable()
	{
		// Zeroing moveVector keeps a reused projectile from moving before it is aimed again, and
		// clearing the flag makes it re-point.
		moveVector = Vector2.zero;
		isPointedAtMoveVector = false;
	}
	// ==============================================
	#endregion

	#region Life Timer Management
	// ==============================================
	public virtual bool CheckMaxLifeTime()
	{
		// flagForReset, set by HandleCollision, is acted on here, so a hit resets the projectile
		// on the next Update instead of inside the collision callback.
		if (ChaosStopwatch.Check(lifeStopwatchID) || flagForReset)
		{
			ResetProjectile();
			return true;
		}
		return false;
	}
	// ==============================================
	#endregion

	public virtual void Update()
	{
		// Announces the shot at the first frame with both speed and direction, which can come
		// after spawn if the projectile is aimed later.
		if (!shootAnnounced && (moveSpeed > 0) && (moveVector != Vector2.zero))
		{
			if (projectileShootEvent != null)
			{
				projectileShootEvent(this);
				shootAnnounced = true;
			}
		}

		if (CheckMaxLifeTime())
			return;

		// HandleWallCollision, returnOnHit and the end of a ricochet chain all stop this stopwatch
		// to cut the flight short and reach this branch.
		if (ChaosStopwatch.Check(flyStopwatchID))
		{
			if (!boomerang)
			{
				ResetProjectile();
				return;
			}

			if (parentObject == null)
			{
				boomerang = false; // just to be safe
				Debug.Log(gameObject.name + " has no parent, but is set to boomerang.");
				return;
			}

			// On the first expired frame the boomerang only flips into the returning state and
			// returns; later frames come past here to re-enable the attack and steer home.
			if (!boomerangReturning)
			{
				boomerangReturning = true;
				OnBoomerangReturn();
				return;
			}

			if ((attackBox != null) && resetAttackOnBoomerangReturn)
			{
				attackBox.gameObject.SetActive(true);
			}
			// Re-aims toward parentObject on every expired frame, so the return path follows a
			// moving owner.
			HandleBoomerang();
		}

		if (boomerangReturning)
		{
			// respawn check
			if ((parentObject == null) || (Vector2.Distance(transform.position, parentObject.transform.position) < returningSnapDistance))
			{
				ResetProjectile();
			}
			return;
		}
	}

	public virtual void FixedUpdate()
	{
		if (updateVelocity)
		{
			// Overwrites the physics velocity every step, so forces on the rigidbody have no
			// lasting effect unless updateVelocity is false.
			rigidbody2D.velocity = (moveVector * moveSpeed);
		}
		HandleRotation();
		HandlePointTowardMoveVector();
	}

	public void HandleRotation()
	{
		if (rotation)
		{
			// Spins only the sprite child, leaving the root rotation that RotateTowardsTarget sets
			// untouched.
			projectileSprite.transform.Rotate(rotationVector * Time.fixedDeltaTime);
		}
	}

	public void HandlePointTowardMoveVector()
	{
		if (pointTowardMoveVector)
		{
			// Aims once per direction. Ricochet, reflect and disable clear isPointedAtMoveVector
			// so that a new direction is re-aimed.
			if (moveVector != Vector2.zero && !isPointedAtMoveVector)
			{
				Vector2 targetPosition;

				if (flipPointTowardMoveVector)
				{
					// Flipping aims the projectile's up axis away from its travel direction, for
					// art drawn facing backwards.
					targetPosition = (Vector2)transform.position - moveVector;
				}
				else
				{
					targetPosition = (Vector2)transform.position + moveVector;
				}
				RotateTowardsTarget(targetPosition);
				isPointedAtMoveVector = true;
			}

			if (isPointedAtMoveVector && !visualsOn)
			{
				Show();
			}
		}
	}

	/// <summary>
	/// True for the owner object, a collider whose direct parent is the owner, any entity of the
	/// same skillCategory, or the owner entity. other must have a parent transform; HandleCollision
	/// checks that before calling.
	/// </summary>
	public bool IsParentObject(GameObject other)
	{
		var entity = other.GetComponentInParent<Entity>();
		if (other == parentObject
		    || other.transform.parent.gameObject == parentObject
		    || (entity != null && entity.skillCategory == attackBox.atkInfo.skillCategory)
			|| (parentEntity != null && entity == parentEntity))
		{
			return true;
		}
		return false;
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		HandleProjectileCollision(other);
	}

	public virtual void HandleProjectileCollision(Collider2D other)
	{
		// Clashes only when neither projectile ignores projectile collisions, the pair has not
		// already clashed this activation, both have atkInfo, their skillCategory values differ,
		// and either PvP is on or they are not both Player-owned.
		var otherProjectile = other.GetComponentInParent<Projectile>();
		if (otherProjectile != null && !ignoreProjectileCollisions && !otherProjectile.ignoreProjectileCollisions)
		{
			if (!collidedProjectiles.Contains(otherProjectile))
			{
				if (attackBox.atkInfo != null && otherProjectile.attackBox.atkInfo != null)
				{
					if (attackBox.atkInfo.skillCategory != otherProjectile.attackBox.atkInfo.skillCategory)
					{
						if (GameController.pvpOn || !(parentEntity is Player && otherProjectile.parentEntity is Player))
						{
							OnProjectileCollision(other, otherProjectile);
							if (globalProjectileCollisionEvents != null)
							{
								globalProjectileCollisionEvents(this, otherProjectile);
							}
							// Sparks are placed at the other collider's position; this
							// projectile's attack box position is passed as the second point.
							PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, other.transform.position, attackBox.transform.position);
							CameraController.ShakeCamera(0.25f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Precedence: a non-negative damageOverride, then the stat table's "damage" when atkInfo is
	/// null, then atkInfo.damage; the result is scaled by projectileCollisionModifier. For example,
	/// with override -1, damage 20 and modifier 1.5 the result is 30. Nothing changes when no stat
	/// data is found.
	/// </summary>
	public virtual void UpdateCalculatedDamage(bool initDamageOverride = false)
	{
		if (initDamageOverride)
		{
			attackBox.damageOverride = startAttackBoxDamageOverride;
		}

		projectileStatData = StatManager.GetSkillData(attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID);
		if (projectileStatData != null)
		{
			calculatedDamage = (int)(projectileCollisionModifier * (attackBox.damageOverride >= 0 ? attackBox.damageOverride : (attackBox.atkInfo == null ? Mathf.FloorToInt(projectileStatData.GetValue<int>("damage")) : attackBox.atkInfo.damage)));
		}
	}

	public virtual void OnBoomerangReturn()
	{
		if (attackBox != null && resetAttackOnBoomerangReturn)
		{
			// Turning the attack off for the first return frame, with damage restored, lets the
			// boomerang hit again on the way back after Update re-enables it.
			attackBox.gameObject.SetActive(false);
			UpdateCalculatedDamage(initDamageOverride: true);
		}
	}

	public virtual void HandleBoomerang()
	{
		if (parentObject != null)
		{
			// A unit vector from this projectile to the owner; FixedUpdate multiplies it by
			// moveSpeed.
			moveVector = (parentObject.transform.position - transform.position).normalized;
		}
	}

	/// <summary>
	/// The first call does the damage trade and then calls the other projectile with doCalculations
	/// false, so each side applies its own fizzle and override logic only once. For example, A 30
	/// vs B 20: diff is 10, B becomes max(0, -10) = 0 and fizzles, and A becomes 10, which is not
	/// below minCollisionDiff, so A survives.
	/// </summary>
	public virtual void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
	{
		if (doCalculations)
		{
			if (!alwaysWinCollision && !otherProjectile.alwaysWinCollision)
			{
				calcDamageDiff = calculatedDamage - otherProjectile.calculatedDamage;
				otherProjectile.calculatedDamage = Mathf.Max(0, otherProjectile.calculatedDamage - calculatedDamage);
				calculatedDamage = Mathf.Max(0, calcDamageDiff);
			}
			else
			{
				// An always-win projectile zeroes its opponent and keeps its own damage; when both
				// always win, both drop to 0.
				if (alwaysWinCollision)
				{
					otherProjectile.calculatedDamage = 0;
				}
				if (otherProjectile.alwaysWinCollision)
				{
					calculatedDamage = 0;
				}
			}

			// so we don't modify calculatedDamage again when we don't need to because we already have the difference value
			otherProjectile.OnProjectileCollision(other, this, false);
		}

		if (calculatedDamage < minCollisionDiff) // if the damage is too low, fizzle out
		{
			// An always-win projectile never fizzles unless its opponent also always wins.
			if (!alwaysWinCollision || otherProjectile.alwaysWinCollision)
			{
				calculatedDamage = 0;
				HandleCollision(other);
			}
		}

		//============================================================================
		// set attack box damage
		calcDamageActual = Mathf.CeilToInt(calculatedDamage / projectileCollisionModifier);

		// The override is used only when it is below the stat damage; otherwise -1 leaves the
		// attack on its normal damage.
		attackBox.damageOverride = (projectileStatData != null && projectileStatData.GetValue<int>("damage") > calcDamageActual ? calcDamageActual : -1);
		// Remembered so that later trigger contacts with the same projectile are ignored until
		// OnEnable clears the list.
		collidedProjectiles.Add(otherProjectile);

		// impact sound
		SoundManager.PlayAudioWithDistance("ImpactNegate", transform.position);
	}

	public virtual void HandleWallCollision(Collider2D other)
	{
		// wall impact sparks
		PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, transform.position, transform.position);
		if (!goThroughWalls)
		{
			// A boomerang is not reset by a wall: stopping its flight makes Update start the
			// return on the next frame.
			if (boomerang)
			{
				ChaosStopwatch.Stop(flyStopwatchID);
			}
			else
			{
				ResetProjectile();
			}
		}
		// The wall collider is also sent through the normal hit logic, so impact audio,
		// flagForReset and ricochet apply to walls too.
		HandleCollision(other);
	}

	public virtual void HandleCollision(Collider2D other)
	{
		// Colliders without a parent transform, and the projectile's own side, are ignored
		// entirely.
		if (other.transform.parent != null && !IsParentObject(other.gameObject))
		{
			if (impactAudioID != string.Empty)
			{
				SoundManager.PlayAudioWithDistance(impactAudioID, transform.position);
			}

			// Branch order matters: disableOnHit or zero damage wins over returnOnHit, which wins
			// over ricochet.
			if (disableOnHit || calculatedDamage == 0)
			{
				flagForReset = true;
			}
			else if (returnOnHit)
			{
				ChaosStopwatch.Stop(flyStopwatchID);
			}
			else if (ricochet && ricochetAmount > 0 && !boomerangReturning)
			{
				// With ricochetAmount 8, the eighth hit or a failed target search stops the
				// flight, and the counter goes back to 0.
				ricochetCounter = ricochetCounter + 1;
				boomerangReturning = false;

				targetsHitList.Add(other.transform.parent.gameObject);

				// The next target is sought among targetGroup within ricochetRadius, with
				// targetsHitList passed so already-hit targets are not chosen again; null ends the
				// chain.
				nextTargetInfo = Entity.GetClosestTarget(targetGroup, transform.position, ricochetRadius, false, targetsHitList, null, true, ChaosCollisions.layerUpperWallAndObst);
				if (ricochetCounter >= ricochetAmount || nextTargetInfo == null)
				{
					ChaosStopwatch.Stop(flyStopwatchID);
					ricochetCounter = 0;
				}
				else
				{
					// Each bounce gets a full flyTime to reach its next target.
					ChaosStopwatch.Refresh(flyStopwatchID, flyTime);
					moveVector = (nextTargetInfo.hurtBoxPosition - transform.position).normalized;
					isPointedAtMoveVector = false;
				}
			}
		}
	}

	/// <summary>
	/// Stops both timers, plays the optional particle burst, restores damage and clears the state
	/// flags before disabling, which runs OnDisable and CallOnDisable, or destroying the object.
	/// </summary>
	public virtual void ResetProjectile()
	{
		ChaosStopwatch.Stop(flyStopwatchID);
		ChaosStopwatch.Stop(lifeStopwatchID);

		if (particleEffectOnReset && particleEffectName != null && particleEffectName != string.Empty)
		{
			PoolManager.GetPoolItem<ParticleEffect>(particleEffectName).Emit(particleEmitCount, transform.position + particleEmitOffset);
		}

		// Undoes the spin that HandleRotation applied, so the next use starts upright.
		projectileSprite.transform.rotation = Quaternion.identity;
		UpdateCalculatedDamage(initDamageOverride: true);
		boomerangReturning = false;
		flagForReset = false;
		forcedReturn = false;

		if (destroyOnDisable)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public float GetFlightTime()
	{
		// Elapsed flight seconds; for example, flyTime 1 with 0.3 remaining gives 0.7.
		return flyTime - ChaosStopwatch.GetRemainingTime(flyStopwatchID);
	}

	/// <summary>
	/// flyTimeOnly extends only the flight and leaves the life stopwatch running.
	/// </summary>
	public virtual void RefreshFlightTime(bool flyTimeOnly = false)
	{
		if (forcedReturn)
		{
			return;
		}
		ChaosStopwatch.Refresh(flyStopwatchID, flyTime);

		if (flyTimeOnly)
		{
			return;
		}
		ChaosStopwatch.Refresh(lifeStopwatchID, lifeTime);
	}

	/// <summary>
	/// With a parent, the next Update skips OnBoomerangReturn and starts steering home at once.
	/// Without one, the stopped flight makes Update reset the projectile, or, for a boomerang, turn
	/// boomerang off and log.
	/// </summary>
	public virtual void ForceProjectileToReturn()
	{
		forcedReturn = true;
		ChaosStopwatch.Stop(flyStopwatchID);
		if (parentObject != null)
		{
			boomerangReturning = true;
		}
	}

	// ==============================================
	private void RotateTowardsTarget(Vector2 targetPosition)
	{
		// Subtracting 90° turns the projectile's local up axis toward the target: a target to the
		// right has atan 0°, which gives a z rotation of -90°.
		var targetDiffVector = (targetPosition - (Vector2)transform.position).normalized;
		// get angle off radians
		var atan = Mathf.Atan2(targetDiffVector.y, targetDiffVector.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, atan - 90));
	}

	public void OffsetSortingLayer()
	{
		// Lowers the sorting y offset by 0.5 on each sprite and particle sorter under this object.
		var spriteLayers = GetComponentsInChildren<SortSpriteLayer>();
		foreach (var spriteLayer in spriteLayers)
		{
			spriteLayer.yValueOffset -= 0.5f;
		}

		var particleLayers = GetComponentsInChildren<SortParticleLayer>();
		foreach (var particleLayer in particleLayers)
		{
			particleLayer.yValueOffset -= 0.5f;
		}
	}


	/// <summary>
	/// Returns false and changes nothing when ignoreReflect is set. Otherwise it clears both owner
	/// fields, so the owner checks in IsParentObject no longer match the former owner, and points
	/// the knockback along the new direction.
	/// </summary>
	public virtual bool OnReflect(Vector2 reflectedMoveVector, float damageModifer)
	{
		if (ignoreReflect) { return false; }
		moveVector = reflectedMoveVector.normalized;
		if (pointTowardMoveVector)
		{
			isPointedAtMoveVector = false;
		}
		parentEntity = null;
		parentObject = null;

		attackBox.damageModifier = damageModifer;
		attackBox.atkInfo.knockbackVector = moveVector;
		attackBox.knockbackOverwriteVector = moveVector;
		return true;
	}

	public virtual void SetTimedIgnoreWalls(float givenTime)
	{
		// Walls are ignored for givenTime seconds; goThroughWalls is then set false, even if it
		// was true before.
		StartCoroutine(TimedIgnoreWalls(givenTime));
	}

	System.Collections.IEnumerator TimedIgnoreWalls(float givenTime)
	{
		goThroughWalls = true;
		yield return new WaitForSeconds(givenTime);
		goThroughWalls = false;
	}
}
