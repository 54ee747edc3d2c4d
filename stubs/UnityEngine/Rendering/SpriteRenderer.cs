// Stands in for the engine's SpriteRenderer: keeps its sprite, colour and flips.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		private static Material s_DefaultMaterial;

		// As in the engine, a new sprite renderer draws with the shared default sprite material.
		public SpriteRenderer()
		{
			if (s_DefaultMaterial == null)
			{
				s_DefaultMaterial = new Material();
				s_DefaultMaterial.name = "Sprites-Default";
			}
			sharedMaterial = s_DefaultMaterial;
		}

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}
}
