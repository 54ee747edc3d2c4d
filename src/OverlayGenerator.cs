using System.Collections;

/// <summary>
/// Marks the tiles whose wall art is drawn in front of actors: the top row above each north wall
/// and the walls that close rooms off at the bottom (their ends as corner pieces).
/// </summary>
public static class OverlayGenerator
{
	public static bool overlayGenerationInProgress = false;

	/// <summary>
	/// Does all its work in its first step, since Room.Generate waits on
	/// overlayGenerationInProgress without yielding.
	/// </summary>
	public static IEnumerator GenerateOverlay(TileGrid tileGrid)
	{
		overlayGenerationInProgress = true;
		for (int r = 0; r < tileGrid.RowCount; r++)
		{
			for (int c = 0; c < tileGrid.ColCount; c++)
			{
				Tile tile = tileGrid[r, c];
				if (tile != null)
				{
					tile.overlay = GetOverlayType(tileGrid, r, c);
				}
			}
		}
		overlayGenerationInProgress = false;
		yield break;
	}

	static Tile.OverlayType GetOverlayType(TileGrid tileGrid, int row, int col)
	{
		if (tileGrid[row, col].IsOpen)
		{
			return Tile.OverlayType.None;
		}
		if (TileSet.NorthWallLevel(tileGrid, row, col) == WallGenerator.wallHeight)
		{
			return Tile.OverlayType.TopWall;
		}
		if (IsBottomWall(tileGrid, row, col))
		{
			if (!IsBottomWall(tileGrid, row, col - 1)) return Tile.OverlayType.BottomLeftWall;
			if (!IsBottomWall(tileGrid, row, col + 1)) return Tile.OverlayType.BottomRightWall;
			return Tile.OverlayType.TopWall;
		}
		return Tile.OverlayType.None;
	}

	/// <summary>
	/// A wall with open ground right above it.
	/// </summary>
	static bool IsBottomWall(TileGrid tileGrid, int row, int col)
	{
		Tile tile = tileGrid[row, col];
		Tile above = tileGrid[row - 1, col];
		return tile != null && !tile.IsOpen && above != null && above.IsOpen;
	}
}
