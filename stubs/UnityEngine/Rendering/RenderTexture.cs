// Stands in for the engine's RenderTexture: a render target that keeps its size; nothing is drawn into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		// What every pixel reads as, since nothing is ever rendered.
		internal Color clearColor = Color.black;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}
}
