// Stands in for the engine's ParticleSystem.TextureSheetAnimationModule: a view whose setters write through to the system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct TextureSheetAnimationModule
		{
			private readonly ParticleSystem ps;

			internal TextureSheetAnimationModule(ParticleSystem system)
			{
				ps = system;
			}

			public int rowIndex { get { return ps.textureSheetRowIndex; } set { ps.textureSheetRowIndex = value; } }
		}
	}
}
