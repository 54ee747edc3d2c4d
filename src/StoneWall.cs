using UnityEngine;

/// <summary>
/// Summoned stone wall. It rises, slides to targetVector (stopping short of walls) hitting what it
/// runs into, then stands as an obstacle until deactivationTime has passed or its health is gone,
/// and crumbles.
/// </summary>
public class StoneWall : MonoBehaviour
{
	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public Health health;
	/// <summary>
	/// Where the wall slides to.
	/// </summary>
	[HideInInspector]
	public Vector3 targetVector;
	/// <summary>
	/// Seconds the wall stands once it has stopped.
	/// </summary>
	[HideInInspector]
	public float deactivationTime = 5f;

	public float moveSpeed = 16f;
	public float destroyDelay = 0.5f;

	private Rigidbody2D rigidbody2D;
	private Collider2D attackCollider;
	private Vector2 targetPosition;
	private int standStopwatchID = -1;
	private bool moving;
	private bool crumbled;

	private void Awake()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		health = GetComponent<Health>();
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
	}

	private void Start()
	{
		// Stops at the first wall or obstacle on the way.
		targetPosition = Globals.GetLinecastVector(transform.position, targetVector, ChaosCollisions.layerAllWallAndObst);
		moving = true;
		attack.knockbackOverwriteVector = (targetPosition - (Vector2)transform.position).normalized;
		attackCollider.enabled = true;

		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(6, transform.position, RockMedDebrisEmitter.FloorExplosionOverride);
		SoundManager.PlayAudioWithDistance("SummonRock", transform.position);
		CameraController.ShakeCamera(0.5f);
	}

	private void FixedUpdate()
	{
		if (!moving)
		{
			return;
		}
		Vector2 nextPosition = Vector2.MoveTowards(transform.position, targetPosition, moveSpeed * Time.fixedDeltaTime);
		if (rigidbody2D != null)
		{
			rigidbody2D.MovePosition(nextPosition);
		}
		else
		{
			transform.position = nextPosition;
		}
		if (nextPosition == targetPosition)
		{
			StopMoving();
		}
	}

	private void StopMoving()
	{
		moving = false;
		attackCollider.enabled = false;
		standStopwatchID = ChaosStopwatch.Begin(deactivationTime);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 1f, -1, -1, transform.position);
		SoundManager.PlayAudioWithDistance("StandardSlam", transform.position);
	}

	private void Update()
	{
		if (crumbled)
		{
			return;
		}
		if ((health != null && health.CurrentHealthValue <= 0) || (!moving && ChaosStopwatch.Check(standStopwatchID)))
		{
			Crumble();
		}
	}

	private void Crumble()
	{
		crumbled = true;
		moving = false;
		attackCollider.enabled = false;
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(8, transform.position, RockMedDebrisEmitter.CircleExplosionOverride);
		SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position);
		Destroy(gameObject, destroyDelay);
	}
}
