// Stands in for the engine's MeshRenderer: nothing is drawn; it keeps the Renderer settings.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
