// Stands in for the engine's LineRenderer: keeps its points, widths and colours.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		/// <summary>
		/// Always two points. Unlike Unity, the count cannot be changed.
		/// </summary>
		private Vector3[] positions = new Vector3[2];

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}
}
