using System;

/// <summary>
/// Passes when the tile the test looks at has one of the given overlays: the cell itself, or its
/// neighbour in testDirs (one direction). An empty or out-of-grid tile fails.
/// </summary>
public class OverlayTypeTest : TileGridTest
{
	public Tile.OverlayType[] overlayTypes;
	public MapOrdinalDirections testDirs;

	/// <summary>
	/// The tile south is a bottom wall: the top of a wall seen in front of the floor, or its end.
	/// </summary>
	public static readonly OverlayTypeTest BotWallTest = new OverlayTypeTest(MapOrdinalDirections.South,
		Tile.OverlayType.TopWall, Tile.OverlayType.BottomLeftWall, Tile.OverlayType.BottomRightWall);

	public OverlayTypeTest(MapOrdinalDirections testDirs, params Tile.OverlayType[] overlayTypes)
	{
		this.testDirs = testDirs;
		this.overlayTypes = overlayTypes;
	}

	public OverlayTypeTest(OverlayTypeTest other)
	{
		testDirs = other.testDirs;
		overlayTypes = (Tile.OverlayType[])other.overlayTypes.Clone();
		conditionalRow = other.conditionalRow;
		conditionalCol = other.conditionalCol;
	}

	public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
	{
		IntVec2 step = TileGrid.DirectionOffset(testDirs);
		Tile tile = grid[row + step.x, col + step.y];
		return tile != null && Array.IndexOf(overlayTypes, tile.overlay) >= 0;
	}

	public override string ToString()
	{
		return "OverlayTypeTest: " + testDirs + " " + string.Join(", ", overlayTypes);
	}
}
