using UnityEngine;

/// <summary>
/// Thrown water bomb that bursts where it lands, hitting everything inside the blast once. Before
/// the throw it can orbit a point through its Movement (IceBoss); a casting circle marks the
/// landing spot while it flies.
/// </summary>
public class WaterBomb : ThrownItem
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/WaterBomb.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public Movement movement;

	/// <summary>
	/// Scales the blast (attack and effects); the caller scales the bomb itself.
	/// </summary>
	[HideInInspector]
	public float blastScale = 1f;
	[HideInInspector]
	public bool useCastCircle = true;
	public float blastRadius = 2f;
	public float attackTime = 0.125f;

	private Collider2D attackCollider;
	private CastingCircle castCircle;
	private ChaosQuickStopwatch attackStopwatch;
	private bool exploded;

	public override void Awake()
	{
		base.Awake();
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
		movement = GetComponent<Movement>();
		attackStopwatch = new ChaosQuickStopwatch(attackTime);
		destroyTime = 1f;
		// The bomb only hurts when it bursts.
		attackCollider.enabled = false;
	}

	public override void InitThrow()
	{
		// Any orbit before the throw ends here so it does not fight the throw's movement.
		if (movement != null)
		{
			movement.orbit = false;
			movement.EndMovement();
		}

		base.InitThrow();

		ResetCastCircle();
		if (useCastCircle && calcFlightTime > 0f)
		{
			castCircle = CastingCirclePool.Spawn("Draw", targetPosition, false, null, false, false, 0, blastRadius * blastScale, blastRadius * blastScale, CastingCircle.enemyColor, calcFlightTime);
		}
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if (exploded && attackCollider.enabled && !attackStopwatch.IsRunning)
		{
			attackCollider.enabled = false;
		}
	}

	public override void OnLanding()
	{
		base.OnLanding();
		Explode();
	}

	private void Explode()
	{
		if (exploded)
		{
			return;
		}
		exploded = true;
		ResetCastCircle();

		attack.transform.localScale = new Vector3(blastScale, blastScale, 1f);
		attackCollider.enabled = true;
		attackStopwatch.IsRunning = true;

		if (spriteRenderer != null)
		{
			spriteRenderer.enabled = false;
		}

		PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
		WaterDropEmitter.EmitCircle(transform.position, 2, 18, blastRadius * blastScale);
		SoundManager.PlayAudioWithDistance("DelugeBomb", transform.position);
		CameraController.ShakeCamera(0.5f * blastScale);

		Destroy(gameObject, destroyTime);
	}

	private void ResetCastCircle()
	{
		if (castCircle != null)
		{
			castCircle.Reset();
			castCircle = null;
		}
	}

	private void OnDestroy()
	{
		ResetCastCircle();
	}
}
