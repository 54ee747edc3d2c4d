using System.Collections;
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// Pooled one-shot sprite animation (teleport flash, light beam, portal...). Play places it, plays
/// the named state (or defaultAnimName) once, and hides it when the animation has finished.
/// </summary>
public class AnimEffect : MonoBehaviour
{
	public string defaultAnimName = "Play";

	private Animator anim;
	private SpriteRenderer[] sprites;
	private bool playing;

	void Awake()
	{
		anim = GetComponentInChildren<Animator>();
		sprites = GetComponentsInChildren<SpriteRenderer>(true);
		SetVisible(false);
	}

	/// <summary>
	/// delay is in seconds; offset is added to the position; speed is the animation speed.
	/// </summary>
	public void Play(Vector3 position, string animName = "", float delay = 0f, Vector2 offset = default(Vector2), float scale = 1f, float speed = 1f, Vector3? rotation = null)
	{
		StopAllCoroutines();
		if (delay > 0f)
		{
			StartCoroutine(PlayDelayed(delay, position, animName, offset, scale, speed, rotation));
			return;
		}

		transform.position = position + (Vector3)offset;
		transform.localScale = new Vector3(scale, scale, 1f);
		transform.localEulerAngles = rotation ?? Vector3.zero;
		SetVisible(true);
		if (anim != null)
		{
			anim.speed = speed;
			anim.Play(string.IsNullOrEmpty(animName) ? defaultAnimName : animName, -1, 0f);
		}
		playing = true;
	}

	private IEnumerator PlayDelayed(float delay, Vector3 position, string animName, Vector2 offset, float scale, float speed, Vector3? rotation)
	{
		yield return new WaitForSeconds(delay);
		Play(position, animName, 0f, offset, scale, speed, rotation);
	}

	void Update()
	{
		if (playing && (anim == null || anim.AnimPlayed()))
		{
			playing = false;
			SetVisible(false);
		}
	}

	private void SetVisible(bool visible)
	{
		foreach (SpriteRenderer sprite in sprites)
		{
			if (sprite != null)
				sprite.enabled = visible;
		}
	}
}
