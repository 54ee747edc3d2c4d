// Stands in for the engine's ParticleSystem.EmissionModule: a view whose setters write through to the system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct EmissionModule
		{
			private readonly ParticleSystem ps;

			internal EmissionModule(ParticleSystem system)
			{
				ps = system;
			}

			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return ps.emissionRateOverTime; } set { ps.emissionRateOverTime = value; } }
			// The older name of rateOverTime.
			public MinMaxCurve rate { get { return ps.emissionRateOverTime; } set { ps.emissionRateOverTime = value; } }
		}
	}
}
