// Stands in for the engine's ParticleSystemRenderer: nothing is drawn; it keeps the Renderer settings.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
