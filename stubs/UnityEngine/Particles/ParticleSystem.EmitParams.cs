// Stands in for the engine's ParticleSystem.EmitParams: per-emit overrides of the system's settings.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct EmitParams
		{
			private Vector3 m_Position;
			private float m_Rotation;
			private Color32 m_StartColor;
			private float m_StartLifetime;

			internal bool positionSet;
			internal bool startColorSet;
			internal bool startLifetimeSet;

			public Vector3 position { get { return m_Position; } set { m_Position = value; positionSet = true; } }
			/// <summary>
			/// Unlike Unity, setting rotation raises no flag here, while position, startColor and
			/// startLifetime do.
			/// </summary>
			public float rotation { get { return m_Rotation; } set { m_Rotation = value; } }
			public Color32 startColor { get { return m_StartColor; } set { m_StartColor = value; startColorSet = true; } }
			public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; startLifetimeSet = true; } }

			public void ResetStartColor()
			{
				startColorSet = false;
			}

			public void ResetStartLifetime()
			{
				startLifetimeSet = false;
			}
		}
	}
}
