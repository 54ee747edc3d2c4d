// Stands in for the engine's RectTransform: a Transform with anchors, pivot and size inside its parent's rectangle.
namespace UnityEngine
{
	// anchoredPosition is read from and written to localPosition, as the engine relates them.
	public class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { Vector2 p = anchoredPosition; m_AnchorMin = value; anchoredPosition = p; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { Vector2 p = anchoredPosition; m_AnchorMax = value; anchoredPosition = p; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { Vector2 p = anchoredPosition; m_Pivot = value; anchoredPosition = p; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		// The rectangle in local space, relative to the pivot.
		public Rect rect
		{
			get
			{
				Vector2 size = m_SizeDelta + Vector2.Scale(ParentSize(), m_AnchorMax - m_AnchorMin);
				return new Rect(-Vector2.Scale(m_Pivot, size), size);
			}
		}

		// The pivot's position relative to the anchors' reference point.
		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference(); }
			set
			{
				Vector2 p = AnchorReference() + value;
				localPosition = new Vector3(p.x, p.y, localPosition.z);
			}
		}

		// The lower-left corner's offset from the lower-left anchor.
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		// The upper-right corner's offset from the upper-right anchor.
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		private Vector2 ParentSize()
		{
			RectTransform p = parent as RectTransform;
			return p != null ? p.rect.size : Vector2.zero;
		}

		private Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if (p == null)
				return Vector2.zero;
			Rect pr = p.rect;
			Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
			return pr.position + Vector2.Scale(pr.size, anchor);
		}
	}
}
