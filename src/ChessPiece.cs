/*
 * Runs one leap-and-strike of a summoned piece in three phases, tracked by the leapStarted, landed
 * and attackCompleted flags. Awake caches the attack collider, the sprite and the strike timer,
 * and Start records the start point and begins the spawn delay. Update waits out the delay, then
 * moves the piece each frame until the leap timer ends. Land then switches the hitbox on and
 * schedules destruction, after which Update only waits to switch the hitbox off.
 */
using UnityEngine;

/// <summary>
/// A stone knight of Stalwart Defenders. After spawnDelay it leaps in an arc to landingPosition,
/// facing right or left as startRight and endRight say, and strikes around where it lands (the
/// attack is live for attackTime; empowered pieces strike at level 2). It then crumbles.
/// </summary>
public class ChessPiece : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		// Loaded from the bundle on first read and kept in the static field for later reads.
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ChessPiece.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	[HideInInspector]
	public string skillCategory = string.Empty;
	[HideInInspector]
	public Vector2 landingPosition;
	[HideInInspector]
	public float spawnDelay;
	[HideInInspector]
	public bool startRight;
	[HideInInspector]
	public bool endRight;
	[HideInInspector]
	public bool isEmpowered;

	public float leapTime = 0.25f;
	public float leapHeight = 1.5f;
	public float attackTime = 0.125f;
	public float standTime = 0.5f;

	private Collider2D attackCollider;
	private Transform spriteTrans;
	private Vector3 spriteStartPosition;
	private Vector2 startPosition;
	private int delayStopwatchID = -1;
	private int leapStopwatchID = -1;
	private ChaosQuickStopwatch attackStopwatch;
	private bool leapStarted;
	private bool landed;
	private bool attackCompleted;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
		attackCollider.enabled = false;
		// Takes attackTime as it is when Awake runs, so later changes to the field do not lengthen
		// the strike.
		attackStopwatch = new ChaosQuickStopwatch(attackTime);
		Transform spriteChild = transform.Find("Sprite");
		// A child named Sprite wins, otherwise the first SpriteRenderer in the children is used;
		// its transform carries the leap height while the root follows the ground.
		spriteRenderer = spriteChild != null ? spriteChild.GetComponent<SpriteRenderer>() : GetComponentInChildren<SpriteRenderer>();
		spriteTrans = spriteRenderer.transform;
		spriteStartPosition = spriteTrans.localPosition;
	}

	private void Start()
	{
		// Read in Start, not Awake, so a position set right after instantiation counts.
		startPosition = transform.position;
		SetFacing(startRight);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1, -1, transform.position);
		delayStopwatchID = ChaosStopwatch.Begin(spawnDelay);
	}

	private void Update()
	{
		if (landed)
		{
			if (!attackCompleted && !attackStopwatch.IsRunning)
			{
				attackCompleted = true;
				attackCollider.enabled = false;
			}
			return;
		}

		if (!leapStarted)
		{
			if (ChaosStopwatch.Check(delayStopwatchID))
			{
				leapStarted = true;
				leapStopwatchID = ChaosStopwatch.Begin(leapTime);
				SoundManager.PlayAudioWithDistance("StandardJump", transform.position);
			}
			return;
		}

		// Fraction of leapTime gone; at 0.5 the height term is 1.5 * 4 * 0.5 * 0.5 = 1.5, the full
		// leapHeight.
		float leapPercentage = ChaosStopwatch.GetTimePercentage(leapStopwatchID);
		transform.position = Vector2.Lerp(startPosition, landingPosition, leapPercentage);
		// A parabola: highest halfway, back on the ground at the end.
		spriteTrans.localPosition = spriteStartPosition + Vector3.up * leapHeight * 4f * leapPercentage * (1f - leapPercentage);

		if (ChaosStopwatch.Check(leapStopwatchID))
		{
			Land();
		}
	}

	private void Land()
	{
		landed = true;
		// Snaps to the exact end, as the last frame's fraction may fall short of 1.
		transform.position = landingPosition;
		spriteTrans.localPosition = spriteStartPosition;
		SetFacing(endRight);

		if (isEmpowered)
		{
			attack.ChangeAttackInfoLevel(2);
		}
		attackCollider.enabled = true;
		attackStopwatch.IsRunning = true;

		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1, -1, transform.position);
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, transform.position, RockMedDebrisEmitter.SmallCircleExplosionOverride);
		SoundManager.PlayAudioWithDistance("ImpactEarth", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		CameraController.ShakeCamera(0.25f);

		Destroy(gameObject, standTime);
	}

	private void SetFacing(bool faceRight)
	{
		spriteRenderer.flipX = !faceRight;
	}
}
