using UnityEngine;

/// <summary>
/// The particle renderer's counterpart of SortSpriteLayer: its sorting order follows the
/// object's height, shifted by yValueOffset.
/// </summary>
public class SortParticleLayer : MonoBehaviour
{
	public float yValueOffset;

	private Renderer sortRenderer;

	void Awake()
	{
		sortRenderer = GetComponent<Renderer>();
	}

	void LateUpdate()
	{
		if (sortRenderer != null)
			sortRenderer.sortingOrder = SortSpriteLayer.GetSortingOrder(transform.position.y, yValueOffset);
	}
}
