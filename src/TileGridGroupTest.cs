/*
 * Provides checks that decide whether a cell of a TileGrid meets a condition, all built on the
 * GridTest base for tile grids. The plain base matches nothing, one subclass matches a cell by the
 * tile-set ids in its layers, and a group class gathers other tests into a GridTestGroup and
 * evaluates them with the same grid, position and offsets. Static properties on the group class
 * lazily build shared groups that pair checks on opposite sides of a cell, and every caller of a
 * given property receives the same instance.
 */
using UnityEngine;
using System.Linq;

// Use this to test different grid cells against each other via as many requirements as you need
// ie. to test if a floor tile is a floor edge on 1 side = all floor tiles test negative, one wall test positive, another wall test positive
public class TileGridGroupTest : TileGridTest
{
    /// <summary>
    /// These are backing fields for the lazily built groups. They are internal, so assembly code
    /// that sets one to null makes the next property read rebuild it.
    /// </summary>
    internal static TileGridGroupTest _eastWestWall;
    internal static TileGridGroupTest _northSouthFloor;
	internal static TileGridGroupTest _northSouthWall;
	internal static TileGridGroupTest _eastWestFloor;
	internal static TileGridGroupTest _leftRightWallTopBotFloor;
	internal static TileGridGroupTest _topBotWallLeftRightFloor;
	/// <summary>
	/// Created in the constructor. Add forwards to it and InternalTest delegates to it, so
	/// GridTestGroup decides how member results combine.
	/// </summary>
	public GridTestGroup<TileGrid, Tile> testGroup;

	/// <summary>
	/// Each flag is set once any added test reports it, and is never cleared.
	/// </summary>
	private bool _hasLastConditionalRow;
	private bool _hasLastConditionalCol;

	public TileGridGroupTest() : base()
	{
		testGroup = new GridTestGroup<TileGrid, Tile>();
	}

	#region Static Singleton accessors
	public static TileGridGroupTest EastWestWall
	{
		get
		{
			// The group is built on first read and then cached, so a later Add on the returned
			// object changes it for every user.
			if(_eastWestWall == null)
			{
				_eastWestWall = new TileGridGroupTest();
				_eastWestWall.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest){conditionalCol = 0});
				_eastWestWall.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast){conditionalCol = -1});
			}
			return _eastWestWall;
		}
	}

	public static TileGridGroupTest NorthSouthFloor
	{
		get
		{
			if(_northSouthFloor == null)
			{
				_northSouthFloor = new TileGridGroupTest();
				// The floor checks also set a test direction and a magnitude of 2 on their side,
				// which the wall checks leave unset.
				_northSouthFloor.Add(new AdjTileTest(AdjTileTest.FloorNorth){conditionalRow = 0, testDirs = MapOrdinalDirections.North, ordMag = new OrdinalMagnitude(){north = 2}});
				_northSouthFloor.Add(new AdjTileTest(AdjTileTest.FloorSouth){conditionalRow = -1, testDirs = MapOrdinalDirections.South, ordMag = new OrdinalMagnitude(){south = 2}});
			}
			return _northSouthFloor;
		}
	}

	public static TileGridGroupTest NorthSouthWall
	{
		get
		{
			if(_northSouthWall == null)
			{
				_northSouthWall = new TileGridGroupTest();
				_northSouthWall.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorth){conditionalRow = 0});
				_northSouthWall.Add(new OverlayTypeTest(OverlayTypeTest.BotWallTest){conditionalRow = -1});
			}
			return _northSouthWall;
		}
	}

	public static TileGridGroupTest EastWestFloor
	{
		get
		{
			if(_eastWestFloor == null)
			{
				_eastWestFloor = new TileGridGroupTest();
				_eastWestFloor.Add(new AdjTileTest(AdjTileTest.FloorWest){conditionalCol = 0, testDirs = MapOrdinalDirections.West, ordMag = new OrdinalMagnitude(){west = 2}});
				_eastWestFloor.Add(new AdjTileTest(AdjTileTest.FloorEast){conditionalCol = -1, testDirs = MapOrdinalDirections.East, ordMag = new OrdinalMagnitude(){east = 2}});
			}
			return _eastWestFloor;
		}
	}

	public static TileGridGroupTest LeftRightWallTopBotFloor
	{
		get
		{
			if(_leftRightWallTopBotFloor == null)
			{
				// This builds a fresh instance holding the same four tests as EastWestWall plus
				// NorthSouthFloor instead of reusing those cached objects, so changes to either
				// cached group do not reach it.
				_leftRightWallTopBotFloor = new TileGridGroupTest();
				_leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest){conditionalCol = 0});
				_leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast){conditionalCol = -1});

				// Floor tiles with actual floor entirely surrounding on the top and bottom sides
				_leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.FloorNorth){conditionalRow = 0, testDirs = MapOrdinalDirections.North, ordMag = new OrdinalMagnitude(){north = 2}});
				_leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.FloorSouth){conditionalRow = -1, testDirs = MapOrdinalDirections.South, ordMag = new OrdinalMagnitude(){south = 2}});
			}
			return _leftRightWallTopBotFloor;
		}
	}

	public static TileGridGroupTest TopBotWallLeftRightFloor
	{
		get
		{
			if(_topBotWallLeftRightFloor == null)
			{
				// Likewise, this combines NorthSouthWall's and EastWestFloor's tests in a separate
				// instance.
				_topBotWallLeftRightFloor = new TileGridGroupTest();
				_topBotWallLeftRightFloor.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorth){conditionalRow = 0});
				_topBotWallLeftRightFloor.Add(new OverlayTypeTest(OverlayTypeTest.BotWallTest){conditionalRow = -1});

				// Floor tiles with actual floor entirely surrounding on the right and left sides
				_topBotWallLeftRightFloor.Add(new AdjTileTest(AdjTileTest.FloorWest){conditionalCol = 0, testDirs = MapOrdinalDirections.West, ordMag = new OrdinalMagnitude(){west = 2}});
				_topBotWallLeftRightFloor.Add(new AdjTileTest(AdjTileTest.FloorEast){conditionalCol = -1, testDirs = MapOrdinalDirections.East, ordMag = new OrdinalMagnitude(){east = 2}});
			}
			return _topBotWallLeftRightFloor;
		}
	}
	#endregion
	
    public override bool HasLastConditionalRow
	{
		get
		{
			return _hasLastConditionalRow;
		}
	}

	public override bool HasLastConditionalCol
	{
		get
		{
			return _hasLastConditionalCol;
		}
	}

	public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset=0, int colOffset=0, int rowCount=0, int colCount=0)
	{
		// All offsets and counts pass through to the group unchanged.
		return testGroup.Test(grid, row, col, rowOffset, colOffset, rowCount, colCount);
	}

	public void Add(TileGridTest tileGridTest)
	{
		testGroup.Add(tileGridTest);
		// The flags only move from false to true: adding a test with the row flag and then one
		// without leaves HasLastConditionalRow true.
		if(!HasLastConditionalRow && tileGridTest.HasLastConditionalRow) 
		{
			_hasLastConditionalRow = true;
		}
		if(!HasLastConditionalCol && tileGridTest.HasLastConditionalCol) 
		{
			_hasLastConditionalCol = true;
		}
	}
}

public class TileGridRowTest : GridRowTest<TileGrid, Tile>
{
    /// <summary>
    /// Every argument passes straight to GridRowTest with the same defaults.
    /// </summary>
    public TileGridRowTest(int row, bool useOffset = true, IntComparisonType comparisonType = IntComparisonType.Equals)
		: base(row, useOffset, comparisonType)
	{
	}
}

public class TileGridTest : GridTest<TileGrid, Tile>
{
    /// <summary>
    /// This returns false for every input, so a plain TileGridTest never matches; subclasses supply
    /// the real check.
    /// </summary>
    public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset=0, int colOffset=0, int rowCount=0, int colCount=0)
    {
		return false;
    }
}

//Use this to test a TileGrid cell against the TileSetIDs present in its layers
public class TileSetIDTest : TileGridTest
{
	private int[] tileSetIDs;
	private string[] tileLayerNames;

	public TileSetIDTest(int[] tileSetIDs, string[] tileLayerNames = null)
	{
		this.tileSetIDs = tileSetIDs;
		this.tileLayerNames = tileLayerNames;
	}

    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset=0, int colOffset=0, int rowCount=0, int colCount=0)
    {
		// Cells outside the grid never match.
		if(!tileGrid.IsValidTile(row, col)) return false;
		Tile t = tileGrid[row, col];
		// The keys are copied to an array and scanned in that order. A null tileLayerNames means
		// every layer is checked; otherwise only the listed layers are.
		string[] layerKeys = t.layers.Keys.ToArray();
		for(int i = 0; i < layerKeys.Length; i++)
		{
			if(tileLayerNames != null && !tileLayerNames.Contains(layerKeys[i])) continue;
			// The scan stops at the first layer whose id is listed, so an empty tileSetIDs array
			// never matches.
			if(tileSetIDs.Contains(t.layers[layerKeys[i]].tileSetID))
			{
				return true;
			}
		}
		return false;
    }

    public override string ToString()
    {
		string tileSetIDsComp = string.Empty;
		// For example, ids {5, 7} and layers {"Wall"} give "TileSetIDTest: 5, 7,  | Wall, ",
		// because each entry keeps its trailing comma and space.
		for(int i = 0; i < tileSetIDs.Length; i++)
		{
			tileSetIDsComp += tileSetIDs[i] + ", ";
		}
		tileSetIDsComp += " | ";
		if(tileLayerNames != null)
		{
			for(int i = 0; i < tileLayerNames.Length; i++)
			{
				tileSetIDsComp += tileLayerNames[i] + ", ";
			}
		}
	    return "TileSetIDTest: " + tileSetIDsComp;
    }
}
