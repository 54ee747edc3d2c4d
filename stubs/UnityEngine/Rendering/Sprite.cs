// Stands in for the engine's Sprite: a named image area with its pivot and pixels-per-unit.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; set; }
		// Pivot in pixels from the rect's bottom-left corner, as the engine gives it.
		public Vector2 pivot { get; set; }
		public float pixelsPerUnit { get; set; } = 100f;

		// Local-space bounds of the sprite's quad.
		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}
	}
}
