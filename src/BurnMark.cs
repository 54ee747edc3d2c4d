using UnityEngine;

/// <summary>
/// Scorch mark left on the floor by fire (Effects/BurnMarkEffect.prefab, pooled): shown at full
/// strength for the given duration, then faded out.
/// </summary>
public class BurnMark : MonoBehaviour
{
	public enum BurnMarkType
	{
		Large,
		Med,
		Small,
		XSmall
	}

	// scale of each type when there is no sprite per type
	private static readonly float[] typeScales = { 1f, 0.66f, 0.4f, 0.25f };

	public Sprite[] markSprites;
	public float fadeDuration = 0.5f;

	private SpriteRenderer spriteRenderer;
	private float timeLeft;
	private float fadeLeft;

	void Awake()
	{
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		if (spriteRenderer != null)
			spriteRenderer.enabled = false;
	}

	public void Activate(Vector3 position, BurnMarkType type, float duration)
	{
		transform.position = position;
		int index = (int)type;
		float scale = 1f;
		if (markSprites != null && index < markSprites.Length && markSprites[index] != null)
			spriteRenderer.sprite = markSprites[index];
		else
			scale = typeScales[index];
		// a random mirror so neighbouring marks do not look alike
		transform.localScale = new Vector3(Random.value > 0.5f ? scale : -scale, scale, 1f);

		timeLeft = duration;
		fadeLeft = fadeDuration;
		SetAlpha(1f);
		spriteRenderer.enabled = true;
	}

	void Update()
	{
		if (spriteRenderer == null || !spriteRenderer.enabled)
			return;
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			return;
		}
		fadeLeft -= Time.deltaTime;
		if (fadeLeft <= 0f)
		{
			spriteRenderer.enabled = false;
			return;
		}
		SetAlpha(fadeDuration > 0f ? fadeLeft / fadeDuration : 0f);
	}

	private void SetAlpha(float alpha)
	{
		Color color = spriteRenderer.color;
		color.a = alpha;
		spriteRenderer.color = color;
	}
}
