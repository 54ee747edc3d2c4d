// Stands in for the engine's ParticleSystem.MinMaxGradient (colour, two colours, gradient and random-colour forms).
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode { get; set; }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }
			public Gradient gradient { get; set; }

			// As in the engine, the single colour is the same value as colorMax.
			public Color color { get { return colorMax; } set { colorMax = value; } }

			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				colorMin = Color.black;
				colorMax = color;
				gradient = null;
			}

			public MinMaxGradient(Color min, Color max)
			{
				mode = ParticleSystemGradientMode.TwoColors;
				colorMin = min;
				colorMax = max;
				gradient = null;
			}

			public MinMaxGradient(Gradient gradient)
			{
				mode = ParticleSystemGradientMode.Gradient;
				colorMin = Color.black;
				colorMax = Color.black;
				this.gradient = gradient;
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}

			public static implicit operator MinMaxGradient(Gradient gradient)
			{
				return new MinMaxGradient(gradient);
			}

			// The start colour a new particle gets.
			internal Color Evaluate(System.Random rng)
			{
				float t = (float)rng.NextDouble();
				switch (mode)
				{
					case ParticleSystemGradientMode.TwoColors:
						return Color.Lerp(colorMin, colorMax, t);
					case ParticleSystemGradientMode.Gradient:
					case ParticleSystemGradientMode.RandomColor:
						return gradient != null ? gradient.Evaluate(t) : Color.white;
					default:
						return colorMax;
				}
			}
		}
	}
}
