/*
 * GenerateMeshes finds or creates the "Meshes" container under the parent and can first clear its
 * old chunks. It then walks every layer in Tile.layerNames, and each layer's grid in square
 * blocks, handing each block to BuildChunk. BuildChunk merges each tile's four prepared vertices,
 * two triangles and four UVs into one mesh object and skips blocks with nothing to draw.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the tile meshes of a grid from the layers InitLayerVertices prepared: for each layer,
/// one mesh per block of chunkSize by chunkSize tiles, under parentTrans/Meshes.
/// </summary>
public static class MeshGenerator
{
	/// <summary>
	/// For example, a 70-row grid gets chunks starting at rows 0, 32 and 64; the last one holds 6
	/// rows.
	/// </summary>
	public const int chunkSize = 32;

	public static void GenerateMeshes(TileGrid tileGrid, Transform parentTrans, string tileSetName = "", bool clearOld = false)
	{
		TileSet tileSet = TileSet.Factory(tileSetName);
		GameObject meshContainer = Globals.FindOrCreateGameObject("Meshes", parentTrans);
		meshContainer.transform.localPosition = Vector3.zero;
		if (clearOld)
		{
			List<GameObject> oldChildren = new List<GameObject>();
			foreach (Transform child in meshContainer.transform)
			{
				oldChildren.Add(child.gameObject);
			}
			// Children are gathered first and destroyed afterwards, so the transform being
			// enumerated is not changed mid-loop.
			oldChildren.ForEach(child => GameObject.DestroyImmediate(child));
		}

		for (int layerIndex = 0; layerIndex < Tile.layerNames.Length; layerIndex++)
		{
			string layerName = Tile.layerNames[layerIndex];
			for (int chunkRow = 0; chunkRow < tileGrid.RowCount; chunkRow += chunkSize)
			{
				for (int chunkCol = 0; chunkCol < tileGrid.ColCount; chunkCol += chunkSize)
				{
					BuildChunk(tileGrid, tileSet, meshContainer.transform, layerName, layerIndex, chunkRow, chunkCol);
				}
			}
		}
	}

	static void BuildChunk(TileGrid tileGrid, TileSet tileSet, Transform container, string layerName, int layerIndex, int chunkRow, int chunkCol)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Vector2> uvs = new List<Vector2>();

		// The grid bounds stop the last, partial block at the grid's edge.
		for (int r = chunkRow; r < chunkRow + chunkSize && r < tileGrid.RowCount; r++)
		{
			for (int c = chunkCol; c < chunkCol + chunkSize && c < tileGrid.ColCount; c++)
			{
				Tile tile = tileGrid[r, c];
				if (tile == null) continue;
				Tile.Layer layer = tile.layers[layerName];
				if (layer.vertices == null) continue;

				// The triangles (first, +1, +2) and (+2, +1, +3) assume exactly four vertices per
				// tile; the second tile uses indices 4 to 7.
				int first = vertices.Count;
				vertices.AddRange(layer.vertices);
				triangles.Add(first);
				triangles.Add(first + 1);
				triangles.Add(first + 2);
				triangles.Add(first + 2);
				triangles.Add(first + 1);
				triangles.Add(first + 3);

				// There must be four UVs per tile, in vertex order, so the UV count matches the
				// vertex count.
				Vector2[] tileUVs = tileSet.GetUVFromTilePosition(tileSet.GetTilePositionInGrid(tile, layerName, r, c, tileGrid, true));
				if (layer.flipX)
				{
					// Left and right swap: the quad's right vertices come first.
					tileUVs = new Vector2[] { tileUVs[2], tileUVs[3], tileUVs[0], tileUVs[1] };
				}
				uvs.AddRange(tileUVs);
			}
		}

		// An empty block creates no object.
		if (vertices.Count == 0) return;

		GameObject chunkObject = new GameObject(layerName + "_" + chunkRow + "_" + chunkCol);
		chunkObject.transform.SetParent(container);
		chunkObject.transform.localPosition = Vector3.zero;

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uvs.ToArray();
		chunkObject.AddComponent<MeshFilter>().sharedMesh = mesh;

		MeshRenderer meshRenderer = chunkObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = tileSet.material;
		// The three doodad layers share one sorting layer, ordered among themselves.
		meshRenderer.sortingLayerName = layerName.StartsWith("FloorDoodad") ? "FloorDoodad" : layerName;
		// The layer index keeps the doodad layers, which share one sorting layer, in layerNames
		// order.
		meshRenderer.sortingOrder = layerIndex;
	}
}
