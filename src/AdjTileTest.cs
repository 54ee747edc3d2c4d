/*
 * Checks the cells around a grid position against a tile predicate, one direction at a time, and
 * fails on the first cell that does not pass. The static presets are built once and shared. The
 * constructor fills in a one-cell reach when none is given, and the copy constructor gives the
 * copy its own magnitudes. InternalTest walks every direction flag set in testDirs and steps
 * outward along it, using Magnitude to read that direction's reach.
 */
using System;

/// <summary>
/// Tests the tiles next to a cell: in each direction of testDirs, the tiles from offset + 1 to
/// offset + that direction's magnitude cells away must all pass tileTest. Empty or out-of-grid
/// cells pass only with emptyPasses.
/// </summary>
public class AdjTileTest : TileGridTest
{
	public string name;
	public Func<Tile, bool> tileTest;
	public MapOrdinalDirections testDirs;
	public OrdinalMagnitude ordMag;
	public int offset;
	public bool emptyPasses;

	static bool IsFloor(Tile t) { return t.terrain == Tile.TerrainType.Floor; }
	static bool IsWall(Tile t) { return t.terrain == Tile.TerrainType.Wall; }
	/// <summary>
	/// Passes when the tile is not open or carries any overlay, so an open floor tile with no
	/// overlay fails.
	/// </summary>
	static bool IsWallOrOverlay(Tile t) { return !t.IsOpen || t.overlay != Tile.OverlayType.None; }
	static bool IsNotPit(Tile t) { return t.terrain != Tile.TerrainType.Pit; }

	public static readonly AdjTileTest FloorNorth = new AdjTileTest("FloorNorth", IsFloor, MapOrdinalDirections.North);
	public static readonly AdjTileTest FloorSouth = new AdjTileTest("FloorSouth", IsFloor, MapOrdinalDirections.South);
	public static readonly AdjTileTest FloorEast = new AdjTileTest("FloorEast", IsFloor, MapOrdinalDirections.East);
	public static readonly AdjTileTest FloorWest = new AdjTileTest("FloorWest", IsFloor, MapOrdinalDirections.West);
	public static readonly AdjTileTest WallNorth = new AdjTileTest("WallNorth", IsWall, MapOrdinalDirections.North);
	/// <summary>
	/// A wall two cells north, skipping the cell in between.
	/// </summary>
	public static readonly AdjTileTest WallNorthOffset1 = new AdjTileTest("WallNorthOffset1", IsWall, MapOrdinalDirections.North, null, 1);
	public static readonly AdjTileTest WallOrOverlayNorth = new AdjTileTest("WallOrOverlayNorth", IsWallOrOverlay, MapOrdinalDirections.North);
	public static readonly AdjTileTest WallOrOverlayEast = new AdjTileTest("WallOrOverlayEast", IsWallOrOverlay, MapOrdinalDirections.East);
	public static readonly AdjTileTest WallOrOverlayWest = new AdjTileTest("WallOrOverlayWest", IsWallOrOverlay, MapOrdinalDirections.West);
	/// <summary>
	/// No pit within two cells in any direction.
	/// </summary>
	public static readonly AdjTileTest NoPitSurround2 = new AdjTileTest("NoPitSurround2", IsNotPit, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), 0, true);

	/// <summary>
	/// A null ordMag means one cell in every direction.
	/// </summary>
	public AdjTileTest(string name, Func<Tile, bool> tileTest, MapOrdinalDirections testDirs, OrdinalMagnitude ordMag = null, int offset = 0, bool emptyPasses = false)
	{
		this.name = name;
		this.tileTest = tileTest;
		this.testDirs = testDirs;
		this.ordMag = ordMag ?? new OrdinalMagnitude(1);
		this.offset = offset;
		this.emptyPasses = emptyPasses;
	}

	public AdjTileTest(AdjTileTest other)
	{
		name = other.name;
		tileTest = other.tileTest;
		testDirs = other.testDirs;
		// A new OrdinalMagnitude is built so that changing the copy's reach does not change the
		// source test.
		ordMag = new OrdinalMagnitude(other.ordMag.north, other.ordMag.northEast, other.ordMag.east, other.ordMag.south,
			other.ordMag.southEast, other.ordMag.southWest, other.ordMag.west, other.ordMag.northWest);
		offset = other.offset;
		emptyPasses = other.emptyPasses;
		conditionalRow = other.conditionalRow;
		conditionalCol = other.conditionalCol;
	}

	/// <summary>
	/// Any value not matched by a case, NorthWest included, falls through to northWest.
	/// </summary>
	int Magnitude(MapOrdinalDirections dir)
	{
		switch (dir)
		{
			case MapOrdinalDirections.North: return ordMag.north;
			case MapOrdinalDirections.NorthEast: return ordMag.northEast;
			case MapOrdinalDirections.East: return ordMag.east;
			case MapOrdinalDirections.SouthEast: return ordMag.southEast;
			case MapOrdinalDirections.South: return ordMag.south;
			case MapOrdinalDirections.SouthWest: return ordMag.southWest;
			case MapOrdinalDirections.West: return ordMag.west;
			default: return ordMag.northWest;
		}
	}

	public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
	{
		// Visits each power of two below the integer value of Everything and treats it as a single
		// direction flag.
		for (int bit = 1; bit < (int)MapOrdinalDirections.Everything; bit <<= 1)
		{
			MapOrdinalDirections dir = (MapOrdinalDirections)bit;
			if ((testDirs & dir) == 0) continue;
			IntVec2 step = TileGrid.DirectionOffset(dir);
			int magnitude = Magnitude(dir);
			// With offset 1 and magnitude 1, d takes only the value 2, so just the cell two steps
			// away is checked. With magnitude 2 and offset 0, d is 1 then 2. A magnitude of 0
			// checks nothing, so that direction passes.
			for (int d = offset + 1; d <= offset + magnitude; d++)
			{
				// The step's x moves the row and its y moves the column.
				Tile tile = grid[row + step.x * d, col + step.y * d];
				if (tile == null ? !emptyPasses : !tileTest(tile))
				{
					return false;
				}
			}
		}
		// Also reached when testDirs has no flags set, so an empty direction set always passes.
		return true;
	}

	public override string ToString()
	{
		return "AdjTileTest: " + name + " " + testDirs;
	}
}
