// Stands in for the engine's Font: a named font whose material holds its glyph texture.
namespace UnityEngine
{
	public class Font : Object
	{
		private Material m_Material;

		// A font asset always has a material with its glyph texture.
		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material();
					m_Material.name = name;
					m_Material.mainTexture = new Texture2D();
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
	}
}
