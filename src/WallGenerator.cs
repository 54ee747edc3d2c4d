using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the walls of a grid their colliders: the blocked tiles (walls and impassable ones) are
/// merged into as few rectangles as possible, one box collider each on the "Wall" layer, under
/// parentTrans/Colliders/Walls.
/// </summary>
public static class WallGenerator
{
	/// <summary>
	/// Rows of wall face above ground that faces north (a row for the wall's top comes on top).
	/// </summary>
	public const int wallHeight = 3;

	public static void GenerateWalls(TileGrid tileGrid, Transform parentTrans, bool clearOld = false)
	{
		Transform container = GetColliderContainer("Walls", parentTrans, clearOld);
		int wallLayer = LayerMask.NameToLayer("Wall");
		foreach (Rect rect in GetTileRects(tileGrid, t => !t.IsOpen))
		{
			CreateBox("Wall", container, rect, wallLayer, false);
		}
	}

	/// <summary>
	/// parentTrans/Colliders/name, at the parent's origin; with clearOld its old children go.
	/// </summary>
	public static Transform GetColliderContainer(string name, Transform parentTrans, bool clearOld)
	{
		GameObject colliderContainer = Globals.FindOrCreateGameObject("Colliders", parentTrans);
		colliderContainer.transform.localPosition = Vector3.zero;
		GameObject container = Globals.FindOrCreateGameObject(name, colliderContainer.transform);
		container.transform.localPosition = Vector3.zero;
		if (clearOld)
		{
			List<GameObject> oldChildren = new List<GameObject>();
			foreach (Transform child in container.transform)
			{
				oldChildren.Add(child.gameObject);
			}
			oldChildren.ForEach(child => GameObject.DestroyImmediate(child));
		}
		return container.transform;
	}

	/// <summary>
	/// A box covering the tile rectangle (x = first column, y = first row), in the grid's space.
	/// </summary>
	public static BoxCollider2D CreateBox(string name, Transform container, Rect rect, int layer, bool isTrigger)
	{
		GameObject boxObject = new GameObject(name);
		boxObject.layer = layer;
		boxObject.transform.SetParent(container);
		boxObject.transform.localPosition = new Vector3(rect.x + rect.width * 0.5f, -rect.y - rect.height * 0.5f, 0f);
		BoxCollider2D box = boxObject.AddComponent<BoxCollider2D>();
		box.size = new Vector2(rect.width, rect.height);
		box.isTrigger = isTrigger;
		return box;
	}

	/// <summary>
	/// Covers the tiles passing the test with rectangles (x = column, y = row, in tiles): each
	/// grows right as far as it can, then down while the whole row below matches.
	/// </summary>
	public static List<Rect> GetTileRects(TileGrid tileGrid, Func<Tile, bool> test)
	{
		int rows = tileGrid.RowCount;
		int cols = tileGrid.ColCount;
		bool[,] covered = new bool[rows, cols];
		List<Rect> rects = new List<Rect>();
		Func<int, int, bool> free = (r, c) => !covered[r, c] && tileGrid[r, c] != null && test(tileGrid[r, c]);

		for (int r = 0; r < rows; r++)
		{
			for (int c = 0; c < cols; c++)
			{
				if (!free(r, c)) continue;
				int width = 1;
				while (c + width < cols && free(r, c + width)) width++;
				int height = 1;
				while (r + height < rows)
				{
					bool rowFree = true;
					for (int i = 0; i < width && rowFree; i++)
					{
						rowFree = free(r + height, c + i);
					}
					if (!rowFree) break;
					height++;
				}
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						covered[r + i, c + j] = true;
					}
				}
				rects.Add(new Rect(c, r, width, height));
			}
		}
		return rects;
	}
}
