// Stands in for the engine's Gradient: colour and alpha keys evaluated over 0..1.
namespace UnityEngine
{
	public class Gradient
	{
		public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public GradientMode mode { get; set; } = GradientMode.Blend;

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			// Unlike Unity, which copies the key arrays in and out, these arrays are kept as
			// given, so editing their elements later changes the gradient.
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			float a = 1f;
			if (colorKeys != null && colorKeys.Length > 0)
			{
				int i = 0;
				while (i < colorKeys.Length && colorKeys[i].time < time)
					i++;
				if (i == 0)
					c = colorKeys[0].color;
				else if (i == colorKeys.Length)
					c = colorKeys[i - 1].color;
				else if (mode == GradientMode.Fixed)
					c = colorKeys[i].color;
				else
					c = Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, Mathf.InverseLerp(colorKeys[i - 1].time, colorKeys[i].time, time));
			}
			if (alphaKeys != null && alphaKeys.Length > 0)
			{
				int i = 0;
				while (i < alphaKeys.Length && alphaKeys[i].time < time)
					i++;
				if (i == 0)
					a = alphaKeys[0].alpha;
				else if (i == alphaKeys.Length)
					a = alphaKeys[i - 1].alpha;
				else if (mode == GradientMode.Fixed)
					a = alphaKeys[i].alpha;
				else
					a = Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, Mathf.InverseLerp(alphaKeys[i - 1].time, alphaKeys[i].time, time));
			}
			c.a = a;
			return c;
		}
	}
}
