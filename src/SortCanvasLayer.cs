using UnityEngine;

/// <summary>
/// A world-space canvas's counterpart of SortSpriteLayer: its sorting order follows the
/// object's height, shifted by yValueOffset.
/// </summary>
public class SortCanvasLayer : MonoBehaviour
{
	public float yValueOffset;

	private Canvas canvas;

	void Awake()
	{
		canvas = GetComponent<Canvas>();
	}

	void LateUpdate()
	{
		if (canvas != null)
			canvas.sortingOrder = SortSpriteLayer.GetSortingOrder(transform.position.y, yValueOffset);
	}
}
