using UnityEngine;

/// <summary>
/// Block of ice around the target Frost Punch grabbed (parentEntity); followTransform keeps it on
/// the target. It shatters when the punch's follow-up arms its attack, when the target is gone or
/// dead, or after maxLifeTime, and then gives the target back its floor-contact layer
/// (ogLayerMask).
/// </summary>
public class FrostPunchCube : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FrostPunchCube.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public FollowTransform followTransform;
	[HideInInspector]
	public Entity parentEntity;
	/// <summary>
	/// The target's floor-contact layer before the punch changed it; -1 when it was not changed.
	/// </summary>
	[HideInInspector]
	public int ogLayerMask = -1;
	[HideInInspector]
	public bool activated;

	public float maxLifeTime = 3f;
	/// <summary>
	/// How long the armed attack stays before the cube breaks, so it can land its hit.
	/// </summary>
	public float shatterDelay = 0.1f;

	private ChaosQuickStopwatch lifeStopwatch;
	private ChaosQuickStopwatch shatterStopwatch;
	private bool shatterQueued;
	private bool shattered;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>(true);
		// The cube only hurts when the follow-up arms it.
		attack.gameObject.SetActive(false);
		followTransform = GetComponent<FollowTransform>();
		if (followTransform == null)
		{
			followTransform = gameObject.AddComponent<FollowTransform>();
		}
		lifeStopwatch = new ChaosQuickStopwatch(maxLifeTime);
		shatterStopwatch = new ChaosQuickStopwatch(shatterDelay);
	}

	private void Start()
	{
		lifeStopwatch.IsRunning = true;
		SoundManager.PlayAudioWithDistance("IceSolidify", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	private void Update()
	{
		if (!activated || shattered)
		{
			return;
		}

		if (shatterQueued)
		{
			if (!shatterStopwatch.IsRunning)
			{
				Shatter();
			}
			return;
		}

		if (attack.gameObject.activeSelf)
		{
			shatterQueued = true;
			shatterStopwatch.IsRunning = true;
			return;
		}

		if (parentEntity == null || (parentEntity.fsm != null && parentEntity.fsm.currentStateName.Contains("Dead")) || !lifeStopwatch.IsRunning)
		{
			Shatter();
		}
	}

	private void Shatter()
	{
		shattered = true;
		attack.gameObject.SetActive(false);
		RestoreLayer();

		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, transform.position);
		SoundManager.PlayAudioWithDistance("Shatter", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		CameraController.ShakeCamera(0.3f);
		Destroy(gameObject);
	}

	private void RestoreLayer()
	{
		if (ogLayerMask >= 0 && parentEntity != null && parentEntity.floorContact != null)
		{
			parentEntity.floorContact.layer = ogLayerMask;
		}
		ogLayerMask = -1;
	}

	private void OnDestroy()
	{
		// Destroyed some other way (a level load), the target still gets its layer back.
		RestoreLayer();
	}
}
