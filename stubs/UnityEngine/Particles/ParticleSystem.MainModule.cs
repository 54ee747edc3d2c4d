// Stands in for the engine's ParticleSystem.MainModule: a view whose setters write through to the system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct MainModule
		{
			private readonly ParticleSystem ps;

			internal MainModule(ParticleSystem system)
			{
				ps = system;
			}

			/// <summary>
			/// Unity rejects a duration change while playing; this stub accepts it.
			/// </summary>
			public float duration { get { return ps.mainDuration; } set { ps.mainDuration = value; } }
			public bool loop { get { return ps.mainLoop; } set { ps.mainLoop = value; } }
			public bool prewarm { get { return ps.mainPrewarm; } set { ps.mainPrewarm = value; } }
			public MinMaxCurve startLifetime { get { return ps.mainStartLifetime; } set { ps.mainStartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return ps.mainStartSpeed; } set { ps.mainStartSpeed = value; } }
			public MinMaxCurve startSize { get { return ps.mainStartSize; } set { ps.mainStartSize = value; } }
			public MinMaxCurve startRotation { get { return ps.mainStartRotation; } set { ps.mainStartRotation = value; } }
			public MinMaxGradient startColor { get { return ps.mainStartColor; } set { ps.mainStartColor = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return ps.mainSimulationSpace; } set { ps.mainSimulationSpace = value; } }
			public float simulationSpeed { get { return ps.mainSimulationSpeed; } set { ps.mainSimulationSpeed = value; } }
			public int maxParticles { get { return ps.mainMaxParticles; } set { ps.mainMaxParticles = value; } }
		}
	}
}
