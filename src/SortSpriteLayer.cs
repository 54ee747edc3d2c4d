using UnityEngine;

/// <summary>
/// Draws a sprite in front of everything higher up the screen: each frame its renderer's
/// sorting order follows the object's height (lower y, higher order). yValueOffset shifts the
/// height used for sorting, yLayerOffset adds whole orders, and sortingLayer, when set, is the
/// renderer's sorting layer.
/// </summary>
public class SortSpriteLayer : MonoBehaviour
{
	/// <summary>
	/// Sorting orders per world unit of height.
	/// </summary>
	public const float OrdersPerUnit = 10f;

	public float yValueOffset;
	public int yLayerOffset;
	public string sortingLayer = string.Empty;

	private Renderer sortRenderer;

	public static int GetSortingOrder(float yPosition, float yValueOffset, int yLayerOffset = 0)
	{
		return Mathf.RoundToInt(-(yPosition + yValueOffset) * OrdersPerUnit) + yLayerOffset;
	}

	void Awake()
	{
		sortRenderer = GetComponent<Renderer>();
	}

	void LateUpdate()
	{
		if (sortRenderer == null)
			return;

		if (!string.IsNullOrEmpty(sortingLayer))
			sortRenderer.sortingLayerName = sortingLayer;

		sortRenderer.sortingOrder = GetSortingOrder(transform.position.y, yValueOffset, yLayerOffset);
	}
}
