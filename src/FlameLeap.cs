using UnityEngine;

/// <summary>
/// Burst of flame from a leap: the take-off one (isPrimary) blows out along atkVector, the landing
/// one explodes all around. The attack is live for attackTime, then the object removes itself.
/// </summary>
public class FlameLeap : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FlameLeap.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public Vector2 atkVector;
	[HideInInspector]
	public bool isPrimary;

	public float attackTime = 0.125f;
	public float destroyDelay = 1f;

	private Collider2D attackCollider;
	private ChaosQuickStopwatch attackStopwatch;
	private bool attackCompleted;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
		attackStopwatch = new ChaosQuickStopwatch(attackTime);
	}

	private void Start()
	{
		attackCollider.enabled = true;
		attackStopwatch.IsRunning = true;

		if (isPrimary)
		{
			// The take-off burst points along the leap and sits half a unit ahead of the start.
			PoolManager.GetPoolItem<FireBurst>().EmitSingle(4, transform.position + (Vector3)(atkVector * 0.5f), null, Globals.GetRotationVector(atkVector));
			FireExplosion.SpawnExplosion(transform.position, 1f);
			SoundManager.PlayAudioWithDistance("FireBlast", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
		else
		{
			FireExplosion.SpawnExplosion(transform.position, 2f);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 1f, -1, -1, transform.position);
			SoundManager.PlayAudioWithDistance("CombustionWave", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}

		Destroy(gameObject, destroyDelay);
	}

	private void FixedUpdate()
	{
		if (!attackCompleted && !attackStopwatch.IsRunning)
		{
			attackCompleted = true;
			attackCollider.enabled = false;
		}
	}
}
