using UnityEngine;

/// <summary>
/// Gives the pits of a grid their trigger boxes on the "Pit" layer (what Fall and the pit checks
/// look for), merged into rectangles, under parentTrans/Colliders/Pits.
/// </summary>
public static class PitGenerator
{
	public static void GeneratePits(TileGrid tileGrid, Transform parentTrans)
	{
		Transform container = WallGenerator.GetColliderContainer("Pits", parentTrans, true);
		int pitLayer = LayerMask.NameToLayer("Pit");
		foreach (Rect rect in WallGenerator.GetTileRects(tileGrid, t => t.terrain == Tile.TerrainType.Pit))
		{
			WallGenerator.CreateBox("Pit", container, rect, pitLayer, true);
		}
	}
}
