/*
 * Spawns a short wind attack whose hitbox slides outward from its spawn point and then shuts off.
 * Start clips the reach against walls and obstacles and stores it as a fraction of the full range.
 * FixedUpdate uses a 0.25 second stopwatch to move the hitbox and to ease knockback from 45 down
 * to 15. targetVector must be set before Start runs.
 */
using UnityEngine;

public class AirChannel : MonoBehaviour 
{
	#region Properties

	private static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AirChannel.prefab")); } }
	private const float attackRange = 5.00f;

	#endregion

	#region HiddenFields
	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public Vector2 targetVector;

	
	//Attack shrink lerp end vector values
	static Vector2 localStartVector = Vector2.zero;
	Vector2 localEndVector = new Vector2(0.0f, 5.0f);
	#endregion

	#region PrivateFields
	BoxCollider2D attackBoxCol;

	//Is final position. Percentage for lerping
	Vector2 currentPosition;
	Vector2 targetPosition;
	float rangePercentage;
	bool atkComplete;

	ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
	float lerpValue;

	#endregion

	#region Methods

	private void Awake()
	{
		attack = transform.Find("Attack").GetComponent<Attack>();
		attack.knockbackMultiplierOverride = 45.0f;

		attackBoxCol = attack.GetComponent<BoxCollider2D>();
	}

	private void Start()
	{
		atkStopwatch.IsRunning = true;
		currentPosition = transform.position;
		// If a wall is 2.5 units away, the linecast returns that point, so rangePercentage becomes
		// 2.5 / 5 = 0.5.
		targetPosition = currentPosition + (targetVector * attackRange);
		targetPosition = Globals.GetLinecastVector(currentPosition, targetPosition, ChaosCollisions.layerUpperWallAndObst);
		rangePercentage = Vector2.Distance(currentPosition, targetPosition) / attackRange;

		SoundManager.PlayAudioWithDistance("WindCircle", transform.position, overrideVol: 0.5f, overridePitch: 0.75f);
	}

	private void FixedUpdate()
	{
		if (atkComplete)
		{
			return;
		}
		
		lerpValue = atkStopwatch.TimePercentage;
		attack.knockbackMultiplierOverride = Mathf.Lerp(45.0f, 15.0f, lerpValue);

		if (lerpValue <= rangePercentage)
		{
			// Eases outward from local (0, 0) to (0, 5): at lerpValue 0.5 the blend factor is
			// 0.75, which gives (0, 1.25). Once lerpValue passes rangePercentage, the box stays
			// where it was last placed.
			attackBoxCol.transform.localPosition = Vector2.Lerp(localEndVector, localStartVector, 1.0f - (lerpValue * lerpValue));
		}

		if (lerpValue >= 1.00f)
		{
			// atkComplete makes this block run once, and the object then lingers for 1 second with
			// its collider off.
			atkComplete = true;
			attackBoxCol.enabled = false;
			Destroy(gameObject, 1.00f);
		}
	}

	#endregion
}
