// Stands in for the engine's MaskableGraphic: a Graphic that masks can clip (nothing is clipped here).
namespace UnityEngine.UI
{
	public class MaskableGraphic : Graphic
	{
	}
}
