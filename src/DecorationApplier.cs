using UnityEngine;

/// <summary>
/// Writes the decorations already standing in a room or level (placed by hand in its prefab)
/// into the tile grid, so later generators keep clear of them: solid objects on the "Obstacle"
/// layer make their tiles obstacles, sprites on a floor doodad layer mark that layer's doodad.
/// </summary>
public static class DecorationApplier
{
	public static void ApplyAllDecorations(Transform parentTrans, TileGrid tileGrid, Room room)
	{
		Vector2 origin = room != null ? room.GetWorldOrigin(tileGrid) : (Vector2)parentTrans.position;
		int obstacleLayer = LayerMask.NameToLayer("Obstacle");

		foreach (Transform child in parentTrans.GetComponentsInChildren<Transform>())
		{
			if (child == parentTrans) continue;

			SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null && spriteRenderer.sortingLayerName.StartsWith("FloorDoodad"))
			{
				Tile tile = tileGrid[Mathf.FloorToInt(origin.y - child.position.y), Mathf.FloorToInt(child.position.x - origin.x)];
				Tile.Layer layer;
				if (tile != null && tile.layers.TryGetValue(spriteRenderer.sortingLayerName, out layer))
				{
					layer.hasDoodad = true;
				}
			}

			if (child.gameObject.layer != obstacleLayer) continue;
			Collider2D collider = child.GetComponent<Collider2D>();
			if (collider == null || collider.isTrigger) continue;
			Bounds bounds = collider.bounds;
			int firstRow = Mathf.FloorToInt(origin.y - bounds.max.y);
			int lastRow = Mathf.CeilToInt(origin.y - bounds.min.y) - 1;
			int firstCol = Mathf.FloorToInt(bounds.min.x - origin.x);
			int lastCol = Mathf.CeilToInt(bounds.max.x - origin.x) - 1;
			for (int r = firstRow; r <= lastRow; r++)
			{
				for (int c = firstCol; c <= lastCol; c++)
				{
					if (tileGrid[r, c] != null)
					{
						tileGrid[r, c].obstacle = true;
					}
				}
			}
		}
	}
}
