using UnityEngine;

/// <summary>
/// A wall piece that rises to seal a survival room's side while it is locked and sinks again
/// afterwards. wallType is the side(s) it closes (Everything or None: always used).
/// </summary>
public class RetractableWall : MonoBehaviour
{
	public MapDirections wallType;
	public bool isRaised;

	Animator anim;
	Collider2D[] colliders;

	public void Awake()
	{
		anim = GetComponentInChildren<Animator>();
		colliders = GetComponentsInChildren<Collider2D>(true);
		SetColliders(isRaised);
	}

	/// <summary>
	/// Raises the wall and makes it solid; instant skips the rising animation.
	/// </summary>
	public void Activate(bool instant)
	{
		isRaised = true;
		SetColliders(true);
		if (anim != null)
		{
			anim.Play(instant ? "Raised" : "Raise");
		}
	}

	public void Disable()
	{
		isRaised = false;
		SetColliders(false);
		if (anim != null)
		{
			anim.Play("Lower");
		}
	}

	void SetColliders(bool solid)
	{
		if (colliders == null) return;
		foreach (Collider2D wallCollider in colliders)
		{
			wallCollider.enabled = solid;
		}
	}
}
