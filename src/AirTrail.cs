/*
 * Creates a trail hitbox that turns on and off in pulses over its duration and then removes
 * itself. Start divides duration evenly by maxHitCount and registers one repeating ChaosStopwatch,
 * and Update maps each reported state onto the collider.
 */
using UnityEngine;

public class AirTrail : MonoBehaviour 
{
	#region Properties

	private static GameObject _prefab;
	public static GameObject Prefab { get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/AirTrail.prefab");
			}
			return _prefab;
		} }
	#endregion
	public float duration = 1.0f;
	public int maxHitCount = 4;

	#region StopWatch
	int hitCDStopwatchID;
	float hitDelay;
	#endregion

	#region HiddenFields
	[HideInInspector]
	public Attack attackBox;
	Collider2D attackCollider;
	#endregion

	#region Methods

	private void Awake()
	{
		attackBox = transform.Find("Attack").GetComponent<Attack>();
		attackCollider = attackBox.GetComponent<Collider2D>();
		// Kept off until Update first sees the stopwatch running.
		attackCollider.enabled = false;
	}

	private void Start()
	{
		maxHitCount = Mathf.Max(0, maxHitCount);
		// With the defaults, 1.0 / 4 gives a 0.25 second interval.
		hitDelay = duration / maxHitCount;
		hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
	}

	private void Update()
	{
		switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID))
		{
			case StopwatchState.Running:
			attackCollider.enabled = true;
			break;

			case StopwatchState.Ready:
			attackCollider.enabled = false;
			break;

			case StopwatchState.Done:
			Destroy(gameObject);
			break;
		}
	}

	#endregion
}
