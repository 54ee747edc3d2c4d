// Stands in for the engine's UI Graphic: nothing is drawn; it keeps its colour and material.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Its CanvasRenderer keeps the alpha it is drawn with.
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public class Graphic : UIBehaviour
	{
		private static Material s_DefaultMaterial;
		private Material m_Material;

		public Color color { get; set; } = Color.white;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultMaterial == null)
				{
					s_DefaultMaterial = new Material();
					s_DefaultMaterial.name = "Default UI Material";
				}
				return s_DefaultMaterial;
			}
		}

		// The material set on this graphic, else the shared default.
		public Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>(); }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// Fades the drawn alpha (not color) to the given value over the duration.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
		}
	}
}
