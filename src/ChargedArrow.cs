/*
 * An arrow that is held and charged before firing. Until released it is visible but has no
 * colliders, and its speed scales from 30 to 60 with currentCharge over maxCharge. On release its
 * damage becomes the Start-time damage times currentCharge. Ending without a wall hit or a
 * disabling hit plays a Dissipate animation, and a later ResetProjectile call destroys it once
 * that animation has played.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;


public class ChargedArrow : Projectile
{
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChargedArrow.prefab")); }
	}

	Collider2D[] colliders;

	int baseDamage;
	bool waitingForReset;
	bool hitWall;
	bool collided;
	bool releaseVarsSet;
	[HideInInspector] public bool released;
	[HideInInspector] public int currentCharge;
	[HideInInspector] public int maxCharge = 1;

	float chargeProgress;
	private float LerpValue => (float)currentCharge / (float)maxCharge;

	public override void Awake()
	{
		base.Awake();
		colliders = GetComponentsInChildren<Collider2D>();
		EnableColliders(false);
		Hide();
	}

	public void EnableColliders(bool status = true)
	{
		for(int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = status;
		}
	}

	public override void Start()
	{
		base.Start();
		baseDamage = calculatedDamage;
	}

	public override void Update()
	{
		if(!released)
		{
			chargeProgress = LerpValue;
			// For example, charge 1 of 2 gives a lerp value of 0.5 and a speed of 45.
			moveSpeed = Mathf.Lerp(30f, 60f, chargeProgress);
			if(!projectileSpriteRenderer.enabled) Show();
		}
		else
		{
			// set varas when released
			if(!releaseVarsSet)
			{
				releaseVarsSet = true;
				EnableColliders();
				calculatedDamage = baseDamage * currentCharge;
				anim.Play("Idle");
			}
			base.Update();
		}
	}

	// always calculate damage to prioritize higher current charge
	public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
    {
    	if(doCalculations)
    	{
	    	// Damages cancel: an arrow at 50 against 20 leaves the arrow at 30 and the other at
	    	// -30. The other projectile is then told of the hit without recalculating.
	    	var diff = calculatedDamage - otherProjectile.calculatedDamage;
	    	otherProjectile.calculatedDamage -= calculatedDamage;
	    	calculatedDamage = diff;
	    	otherProjectile.OnProjectileCollision(other, this, false);
    	}

    	if(calculatedDamage > 10)
    	{
    		// Leftover damage is turned back into a charge level: 30 left over with a base of 10
    		// gives charge 3, and the other projectile's damage is zeroed.
    		currentCharge = Mathf.CeilToInt((float)calculatedDamage / baseDamage);
    		otherProjectile.calculatedDamage = 0;
    	}
    	else
    	{
    		currentCharge = 0;
    		calculatedDamage = 0;
    		HandleCollision(other);
    	}

    	collidedProjectiles.Add(otherProjectile);
    }

	public override void HandleWallCollision(Collider2D other)
	{
		hitWall = true;
		base.HandleWallCollision(other);
	}

	public override void HandleCollision(Collider2D other)
	{
		collided = true;
		base.HandleCollision(other);
	}

	public override void ResetProjectile()
	{
		// wait for dissipatae animation to finish in update
		if(waitingForReset)
		{
			if(anim.AnimPlayed())
			{
				Destroy(gameObject);
			}
			return;
		}

		if(hitWall || (collided && disableOnHit))
		{
			PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector));
			base.ResetProjectile();
		}
		else
		{
			ChaosStopwatch.Stop(flyStopwatchID);
			ChaosStopwatch.Stop(lifeStopwatchID);
			// Stopping the flight and life stopwatches and dropping to 15% speed lets the arrow
			// drift while Dissipate plays, with its attack box and wall collider off.
			moveSpeed = moveSpeed * 0.15f;
			attackBox.enabled = false;
			wallCollider.enabled = false;
			destroyOnDisable = false;
			anim.Play("Dissipate");
			waitingForReset = true;
		}
	}

}
