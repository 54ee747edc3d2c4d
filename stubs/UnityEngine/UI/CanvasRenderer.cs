// Stands in for the engine's CanvasRenderer: keeps the alpha a Graphic is drawn with.
namespace UnityEngine
{
	// A cross-fade moves that alpha to its target over time.
	public class CanvasRenderer : Component
	{
		private float fromAlpha = 1f;
		private float toAlpha = 1f;
		private float fadeStart;
		private float fadeDuration;
		private bool fadeUnscaled;

		public void SetAlpha(float alpha)
		{
			fromAlpha = alpha;
			toAlpha = alpha;
			fadeDuration = 0f;
		}

		public float GetAlpha()
		{
			if (fadeDuration <= 0f)
				return toAlpha;
			float now = fadeUnscaled ? Time.unscaledTime : Time.time;
			return Mathf.Lerp(fromAlpha, toAlpha, (now - fadeStart) / fadeDuration);
		}

		internal void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			fromAlpha = GetAlpha();
			toAlpha = alpha;
			fadeUnscaled = ignoreTimeScale;
			fadeStart = ignoreTimeScale ? Time.unscaledTime : Time.time;
			fadeDuration = duration;
		}
	}
}
