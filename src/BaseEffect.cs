using UnityEngine;

/// <summary>
/// A status visual attached to an entity (slow, shock, root, skill lock...): it keeps its offset
/// from the entity while it lives, and Disable stops it, letting particles already out fade before
/// the object is destroyed. It disables itself if the entity it follows is gone.
/// </summary>
public class BaseEffect : MonoBehaviour
{
	public Entity entity;
	// time left for live particles to fade after Disable
	public float destroyDelay = 1f;

	protected ParticleSystem[] particleSystems;
	protected bool disabled;
	private bool following;
	private Vector3 followOffset;

	public virtual void Awake()
	{
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	public virtual void Start()
	{
		if (entity != null)
		{
			following = true;
			followOffset = transform.position - entity.transform.position;
		}
	}

	public virtual void LateUpdate()
	{
		if (disabled || !following)
			return;
		if (entity == null)
		{
			Disable();
			return;
		}
		transform.position = entity.transform.position + followOffset;
	}

	public virtual void Disable()
	{
		if (disabled)
			return;
		disabled = true;

		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
			sprite.enabled = false;

		bool hasParticles = false;
		if (particleSystems != null)
		{
			foreach (ParticleSystem pSys in particleSystems)
			{
				if (pSys == null)
					continue;
				pSys.Stop();
				hasParticles = true;
			}
		}
		Destroy(gameObject, hasParticles ? destroyDelay : 0f);
	}
}
