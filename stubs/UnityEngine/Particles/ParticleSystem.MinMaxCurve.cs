// Stands in for the engine's ParticleSystem.MinMaxCurve (constant and two-constant forms).
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct MinMaxCurve
		{
			private bool m_TwoConstants;
			private float m_ConstantMin;
			private float m_ConstantMax;

			public MinMaxCurve(float constant)
			{
				m_TwoConstants = false;
				m_ConstantMin = 0f;
				m_ConstantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				m_TwoConstants = true;
				m_ConstantMin = min;
				m_ConstantMax = max;
			}

			// As in the engine, the single constant is the same value as constantMax.
			public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
			public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
			public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}

			internal float Evaluate(System.Random rng)
			{
				if (m_TwoConstants)
					return Mathf.Lerp(m_ConstantMin, m_ConstantMax, (float)rng.NextDouble());
				return m_ConstantMax;
			}
		}
	}
}
