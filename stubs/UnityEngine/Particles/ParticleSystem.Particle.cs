// Stands in for the engine's ParticleSystem.Particle: one live particle's state.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
		}
	}
}
