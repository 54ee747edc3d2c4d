/*
 * Keeps a bubble alive until its lifetime stopwatch runs out or its Health reaches zero, then
 * destroys it, which plays a pop sound. When attack info is present, Start copies the attack's
 * skill category onto the child wave negator.
 */
using UnityEngine;

public class AquaBubble : MonoBehaviour 
{
	#region Properties

	private static GameObject _prefab;
	public static GameObject Prefab { get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AquaBubble.prefab");
			}
			return _prefab;
		} }

	#endregion

	#region HiddenFields

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public CircleCollider2D atkCollider;
	[HideInInspector]
	public Health health;
	[HideInInspector]
	NegateWaves waveNegator;
	[HideInInspector]
	public GameObject parentObject;


	/// <summary>
	/// Read only once, in Start, so it must be set before then.
	/// </summary>
	public float lifeTime;
	[HideInInspector]
	public int lifeTimeStopwatchID;

	#endregion

	#region Methods

	private void Awake () 
	{
		Transform atkBoxTransform = transform.Find("AttackBox");
		attack = atkBoxTransform.GetComponentInChildren<Attack>();
		atkCollider = atkBoxTransform.GetComponent<CircleCollider2D>();
		health = GetComponent<Health>();
		waveNegator = GetComponentInChildren<NegateWaves>();
	}

	private void Start()
	{
		lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
		if (attack.atkInfo != null)
		{
			waveNegator.skillCategory = attack.atkInfo.skillCategory;
		}
	}

	private void Update()
	{
		// Checked every frame; whichever condition is met first ends the bubble.
		if (ChaosStopwatch.Check(lifeTimeStopwatchID) || health.CurrentHealthValue <= 0)
		{
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		// Runs on both ways the bubble ends: expiry and zero health.
		SoundManager.PlayAudioWithDistance("BubblePop", transform.position);
	}

	#endregion
}
