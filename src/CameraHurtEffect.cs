using UnityEngine;

/// <summary>
/// Red screen overlay (child "CameraHurtEffect" of the camera) flashed when a player is hit. With one
/// overlay per player, the hit player's overlay flashes; with a single overlay it serves everyone.
/// </summary>
public class CameraHurtEffect : MonoBehaviour
{
	public Color flashColor = new Color(0.8f, 0f, 0f, 1f);
	public float flashDuration = 0.4f;

	private SpriteRenderer[] overlays;
	private float[] startAlphas;
	private float[] timers;

	void Awake()
	{
		overlays = GetComponentsInChildren<SpriteRenderer>(true);
		startAlphas = new float[overlays.Length];
		timers = new float[overlays.Length];
		for (int i = 0; i < overlays.Length; i++)
			SetAlpha(i, 0f);
	}

	/// <summary>
	/// clearness 0 starts the flash fully red, 1 leaves it invisible; the red then fades out over
	/// flashDuration.
	/// </summary>
	public void FlashRed(int playerID, float clearness)
	{
		if (overlays == null || overlays.Length == 0)
			return;
		int index = Mathf.Clamp(playerID, 0, overlays.Length - 1);
		startAlphas[index] = 1f - Mathf.Clamp01(clearness);
		timers[index] = flashDuration;
		SetAlpha(index, startAlphas[index]);
	}

	void Update()
	{
		for (int i = 0; i < overlays.Length; i++)
		{
			if (timers[i] <= 0f)
				continue;
			timers[i] = Mathf.Max(0f, timers[i] - Time.unscaledDeltaTime);
			SetAlpha(i, flashDuration > 0f ? startAlphas[i] * timers[i] / flashDuration : 0f);
		}
	}

	private void SetAlpha(int index, float alpha)
	{
		if (overlays[index] == null)
			return;
		Color color = flashColor;
		color.a = alpha;
		overlays[index].color = color;
		overlays[index].enabled = alpha > 0f;
	}
}
