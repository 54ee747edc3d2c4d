/*
 * Keeps a reflecting shield on its holder and runs its cycle of up, broken and restored. Start
 * pushes the shield's settings into NegateProjectiles and subscribes OnReflect; Update checks the
 * holder and the duration and refresh stopwatches; LateUpdate moves the shield onto followTrans
 * after the frame's Update calls. Whether it shows is decided by three flags, shieldUp,
 * activeStatus and destroyed, and each method that changes one of them calls UpdateVisibility.
 * BreakShield fires shieldBrokenEventHandlers, then either starts the refresh stopwatch or
 * destroys the object.
 */
using UnityEngine;

/// <summary>
/// Shield that follows followTrans and reflects projectiles through its NegateProjectiles
/// (reflectScript). It breaks when its reflects run out (useReflectCount) or its time is up
/// (useDuration); with useRefreshTimer a broken shield comes back after refreshTime seconds with
/// its reflects restored, otherwise it is destroyed.
/// </summary>
public class ReflectShield : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ReflectShield.prefab")); }
	}

	public delegate void ShieldBrokenEventHandler();
	public ShieldBrokenEventHandler shieldBrokenEventHandlers;

	[HideInInspector]
	public Entity parentEntity;
	[HideInInspector]
	public GameObject parentObject;
	[HideInInspector]
	public Transform followTrans;
	[HideInInspector]
	public string skillCategory = string.Empty;
	[HideInInspector]
	public NegateProjectiles reflectScript;

	public float shieldScale = 1f;
	/// <summary>
	/// Damage multiplier given to each projectile this shield reflects.
	/// </summary>
	public float reflectDamageModifier = 1f;
	public bool useReflectCount;
	public int availableReflectCount = 1;
	public bool useDuration;
	public float duration = 4f;
	public bool useRefreshTimer;
	public int refreshTime = 10;

	private Collider2D reflectCollider;
	private SpriteRenderer[] spriteRenderers;
	private int startReflectCount;
	private int durationStopwatchID = -1;
	private int refreshStopwatchID = -1;
	private bool shieldUp = true;
	private bool activeStatus = true;
	private bool destroyed;

	private void Awake()
	{
		// A NegateProjectiles must sit on this object or a child, with the Collider2D that
		// UpdateVisibility toggles beside it; otherwise later calls hit null references.
		reflectScript = GetComponentInChildren<NegateProjectiles>();
		reflectCollider = reflectScript.GetComponent<Collider2D>();
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
	}

	private void Start()
	{
		transform.localScale = new Vector3(shieldScale, shieldScale, 1f);
		reflectScript.parentObject = parentObject;
		reflectScript.skillCategory = skillCategory;
		reflectScript.reflectProjectiles = true;
		reflectScript.reflectDamageModifier = reflectDamageModifier;
		// Removing before adding leaves OnReflect subscribed exactly once, even if Start's handler
		// is already on the delegate.
		reflectScript.reflectEventHandlers -= OnReflect;
		reflectScript.reflectEventHandlers += OnReflect;

		// RestoreShield puts this count back, so a count set before Start is the one every refresh
		// returns to.
		startReflectCount = availableReflectCount;
		if (useDuration)
		{
			durationStopwatchID = ChaosStopwatch.Begin(duration);
		}
		SoundManager.PlayAudioWithDistance("ReflectShieldForm", transform.position);
		UpdateVisibility();
	}

	private void Update()
	{
		// Destroy only takes effect at the end of the frame, so this flag stops a dying shield
		// from breaking, restoring or destroying itself again.
		if (destroyed)
		{
			return;
		}
		// The holder is gone, so is its shield.
		if (parentObject == null && parentEntity == null)
		{
			DestroyShield();
			return;
		}
		if (shieldUp)
		{
			// Only a raised shield runs out of time; a broken one only waits for its refresh.
			// Without useRefreshTimer a broken shield is already destroyed.
			if (useDuration && ChaosStopwatch.Check(durationStopwatchID))
			{
				BreakShield();
			}
		}
		else if (useRefreshTimer && ChaosStopwatch.Check(refreshStopwatchID))
		{
			RestoreShield();
		}
	}

	private void LateUpdate()
	{
		if (followTrans != null)
		{
			transform.position = followTrans.position;
		}
	}

	private void OnReflect(NegateProjectiles negate, Collider2D other)
	{
		if (!shieldUp)
		{
			return;
		}
		SoundManager.PlayAudioWithDistance("ImpactReflect", transform.position);

		// With availableReflectCount 2, the first reflect leaves 1 and the second reaches 0 and
		// breaks the shield.
		if (useReflectCount)
		{
			availableReflectCount--;
			if (availableReflectCount <= 0)
			{
				BreakShield();
			}
		}
	}

	private void BreakShield()
	{
		shieldUp = false;
		ChaosStopwatch.Stop(durationStopwatchID);
		SoundManager.PlayAudioWithDistance("ReflectShieldBreak", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

		if (shieldBrokenEventHandlers != null)
		{
			shieldBrokenEventHandlers();
		}

		if (useRefreshTimer)
		{
			// refreshTime is whole seconds; with 10 the shield stays down for ten seconds before
			// Update restores it.
			refreshStopwatchID = ChaosStopwatch.Begin(refreshTime);
			UpdateVisibility();
		}
		else
		{
			DestroyShield();
		}
	}

	private void RestoreShield()
	{
		shieldUp = true;
		availableReflectCount = startReflectCount;
		if (useDuration)
		{
			// Each restore starts a fresh, full duration rather than resuming the old one.
			durationStopwatchID = ChaosStopwatch.Begin(duration);
		}
		SoundManager.PlayAudioWithDistance("ReflectShieldComplete", transform.position);
		UpdateVisibility();
	}

	/// <summary>
	/// Hides or shows the shield with its holder (a hidden player); a shield waiting to refresh
	/// stays down either way.
	/// </summary>
	public void SetActiveStatus(bool status)
	{
		activeStatus = status;
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		// Example: a shield hidden with its player (activeStatus false) stays off even while up,
		// and one waiting to refresh stays off even when shown.
		bool visible = activeStatus && shieldUp && !destroyed;
		reflectCollider.enabled = visible;
		for (int i = 0; i < spriteRenderers.Length; i++)
		{
			spriteRenderers[i].enabled = visible;
		}
	}

	private void DestroyShield()
	{
		if (destroyed)
		{
			return;
		}
		// The flag is set before UpdateVisibility, so the collider and sprites go off at once
		// instead of lasting until the object is removed.
		destroyed = true;
		UpdateVisibility();
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (reflectScript != null)
		{
			// Drops the subscription made in Start, so NegateProjectiles no longer calls OnReflect
			// on this shield.
			reflectScript.reflectEventHandlers -= OnReflect;
		}
	}
}
