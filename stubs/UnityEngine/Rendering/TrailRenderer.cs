// Stands in for the engine's TrailRenderer: nothing is drawn; it keeps the Renderer settings.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
	}
}
