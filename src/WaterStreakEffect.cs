using UnityEngine;

/// <summary>
/// Streak of water that runs along a beam: Initialize starts it at the beam's base (its parent)
/// and it travels local +y at moveSpeed until it reaches the given tip, then hides until the next
/// Initialize. Disable hides it for good.
/// </summary>
public class WaterStreakEffect : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Water/WaterStreakEffect.prefab")); }
	}

	[HideInInspector]
	public float moveSpeed = 36f;

	private Transform targetTrans;
	private SpriteRenderer[] spriteRenderers;
	private ParticleSystem[] particleSystems;
	private float travelled;
	private bool running;
	private bool disabled;

	private void Awake()
	{
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		particleSystems = GetComponentsInChildren<ParticleSystem>();
		SetVisible(false);
	}

	/// <summary>
	/// Starts a streak from the base toward givenTarget.
	/// </summary>
	public void Initialize(Transform givenTarget)
	{
		if (disabled)
		{
			return;
		}
		targetTrans = givenTarget;
		travelled = 0f;
		transform.localPosition = Vector3.zero;
		running = true;
		SetVisible(true);
	}

	private void Update()
	{
		if (!running)
		{
			return;
		}
		if (targetTrans == null)
		{
			Stop();
			return;
		}

		// The distance to the tip is measured from the base each frame, so a beam that grows or is
		// cut short by a wall is followed.
		Vector3 basePosition = transform.parent != null ? transform.parent.position : transform.position;
		float length = Vector2.Distance(basePosition, targetTrans.position);
		travelled += moveSpeed * Time.deltaTime;
		if (travelled >= length)
		{
			Stop();
			return;
		}
		transform.localPosition = new Vector3(0f, travelled, 0f);
	}

	private void Stop()
	{
		running = false;
		SetVisible(false);
	}

	public void Disable()
	{
		disabled = true;
		targetTrans = null;
		Stop();
	}

	private void SetVisible(bool status)
	{
		for (int i = 0; i < spriteRenderers.Length; i++)
		{
			spriteRenderers[i].enabled = status;
		}
		for (int i = 0; i < particleSystems.Length; i++)
		{
			if (status)
			{
				particleSystems[i].Play();
			}
			else
			{
				particleSystems[i].Stop();
			}
		}
	}
}
