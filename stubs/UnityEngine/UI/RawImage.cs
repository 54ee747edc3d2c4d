// Stands in for the engine's UI RawImage: keeps its texture.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}
}
