/*
 * Runs a two-phase ice attack. A swirl lands repeated quick hits, then a short freeze leads to one
 * enlarged explosion hit. FixedUpdate switches the attack collider off at the top of every step,
 * so each enable lasts only for the physics step that follows. Progress moves forward through
 * isSwirling, exploded and queueDestroy.
 */
using UnityEngine;

public class AquaFrost : MonoBehaviour 
{
	#region Properties

	private static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/AquaFrost.prefab")); } }

	#endregion

	#region HiddenFields
	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public Attack attack;

	//Swirl
	[HideInInspector]
	public int hitCounter;
	int intervalStopwatchID;
	int explosionStopwatchID;
	[HideInInspector]
	public bool isSwirling;
	[HideInInspector]
	public bool exploded;
	bool queueDestroy;

	#endregion

	#region Variables

	//Swirl
	int numberOfHits = 5;
	float hitInterval = 0.15f;
	float explosionDelay = 0.2f;

	#endregion

	#region Methods

	private void Awake () 
	{
		anim = GetComponent<Animator>();
		attack = transform.Find("Attack").GetComponent<Attack>();
		isSwirling = true;
		exploded = false;
		queueDestroy = false;
		hitCounter = 0;
	}

	private void Start()
	{
		anim.Play("Swirl", -1, 0.0f);
		// The stopwatch starts with no delay, a 0.15 second interval and a count of 5; hitCounter
		// counts its Ready reports.
		intervalStopwatchID = ChaosStopwatch.Begin(0.0f, true, hitInterval, numberOfHits);
	}

	private void Update()
	{
		if (queueDestroy)
		{
			Destroy(gameObject);
		}
	}

	private void FixedUpdate()
	{
		attack.collider.enabled = false;
		//Swirl
		if (isSwirling)
		{
			switch(ChaosStopwatch.CheckInterval(intervalStopwatchID))
			{
				case StopwatchState.Running:
				break;

				case StopwatchState.Ready:
				attack.collider.enabled = true;
				hitCounter++;
				break;

				case StopwatchState.Done:
				anim.Play("Freeze", -1, 0.0f);
				isSwirling = false;
				explosionStopwatchID = ChaosStopwatch.Begin(explosionDelay);
				break;
			}
		}
		else
		{
				//Explosion
			if (!exploded)
			{
				if (ChaosStopwatch.Check(explosionStopwatchID))
				{
					exploded = true;
					attack.ChangeAttackInfoLevel(2);
					(attack.collider as CircleCollider2D).radius = 1.5f;
					attack.collider.enabled = true;
					PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(100, transform.position);
					CameraController.ShakeCamera(1.0f);
					// Destruction waits for Update so the enlarged collider is present for the
					// physics step after this FixedUpdate.
					queueDestroy = true;
				}
			}
		}
		
	}

	#endregion
}
