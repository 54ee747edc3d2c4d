using UnityEngine;

/// <summary>
/// One icicle of a Blizzard (Effects/Ice/BlizzardIcicle.prefab, pooled): it drops from the given
/// height onto its landing point, at a random speed from the range, and shatters there. flash uses
/// the bright variant of the animations.
/// </summary>
public class BlizzardIcicle : MonoBehaviour
{
	private Animator anim;
	private SpriteRenderer spriteRenderer;
	private float height;
	private float fallTime;
	private float elapsed;
	private bool falling;
	private bool flashing;

	void Awake()
	{
		anim = GetComponentInChildren<Animator>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		if (spriteRenderer != null)
			spriteRenderer.enabled = false;
	}

	public void Emit(Vector2 landPosition, float fallHeight, Vector2 animSpeedRange, bool flash = false)
	{
		transform.position = landPosition;
		height = Mathf.Max(0f, fallHeight);
		float speed = Mathf.Max(0.01f, Random.Range(animSpeedRange.x, animSpeedRange.y));
		// one second of fall at speed 1
		fallTime = 1f / speed;
		elapsed = 0f;
		falling = true;
		flashing = flash;

		if (spriteRenderer != null)
		{
			spriteRenderer.transform.localPosition = Vector3.up * height;
			spriteRenderer.enabled = true;
		}
		if (anim != null)
		{
			anim.speed = speed;
			anim.Play(flash ? "FallFlash" : "Fall", -1, 0f);
		}
	}

	void Update()
	{
		if (!falling)
			return;
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / fallTime);
		if (spriteRenderer != null)
			spriteRenderer.transform.localPosition = Vector3.up * Mathf.Lerp(height, 0f, t);
		if (t >= 1f)
		{
			falling = false;
			if (anim != null)
				anim.Play(flashing ? "BreakFlash" : "Break", -1, 0f);
			else if (spriteRenderer != null)
				spriteRenderer.enabled = false;
		}
	}
}
