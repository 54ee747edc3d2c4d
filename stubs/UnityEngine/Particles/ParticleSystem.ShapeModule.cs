// Stands in for the engine's ParticleSystem.ShapeModule: a view whose setters write through to the system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct ShapeModule
		{
			private readonly ParticleSystem ps;

			internal ShapeModule(ParticleSystem system)
			{
				ps = system;
			}

			public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
			public Vector3 box { get { return ps.shapeBox; } set { ps.shapeBox = value; } }
			public float angle { get { return ps.shapeAngle; } set { ps.shapeAngle = value; } }
		}
	}
}
