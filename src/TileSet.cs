using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Maps tiles to IDs on a tile sheet (1-based, 32 tiles per sheet row, so subtracting 32 moves
/// one row up). Subclasses fill the ID tables in InitTileSetMappings and may refine the
/// choices; the base class works out which table a tile takes from its neighbours.
/// </summary>
public class TileSet
{
	public const int sheetWidth = 32;
	public const string defaultTileSetName = "CastleBaseTileSet";

	public string tileSetMaterialName;
	Material _material;
	public Material material
	{
		get
		{
			if (_material == null)
			{
				_material = ChaosBundle.Get<Material>("Assets/Materials/TileSets/" + tileSetMaterialName + ".mat");
			}
			return _material;
		}
	}

	public Dictionary<string, PathTileSet> pathTileSets = new Dictionary<string, PathTileSet>();

	public float floorVarChance;
	public int[] floorTiles;
	public int[] floorVarTiles;
	public int[] topFloorTiles;
	public int[] botFloorTiles;
	public int[] leftFloorTiles;
	public int[] rightFloorTiles;
	public int topLeftFloorTile;
	public int topRightFloorTile;
	public int botLeftFloorTile;
	public int botRightFloorTile;
	public int topLeftCornerFloorTile;
	public int topRightCornerFloorTile;
	public int botLeftCornerFloorTile;
	public int botRightCornerFloorTile;

	public int[] wallTiles;
	public int[] lowerWallTiles;
	public int[] midWallTiles;
	public int[] topWallTiles;
	public int[] topWallOverlayTiles;
	public int[] botWallTiles;
	public int[] leftWallTiles;
	public int[] rightWallTiles;
	public int topLeftWallTile;
	public int topRightWallTile;
	public int bottomLeftWallTile;
	public int bottomRightWallTile;
	public int topLeftCornerTile;
	public int topRightCornerTile;
	public int bottomLeftCornerTile;
	public int bottomRightCornerTile;

	public int transparentTile;
	public int blackTile;
	public int[] pitTiles;
	public int[] overlayTiles;

	public int[] platformTopTiles;
	public int[] platformBotTiles;
	public int[] platformLeftTiles;
	public int[] platformRightTiles;
	public int platformTopLeftTile;
	public int platformTopRightTile;
	public int platformBotLeftTile;
	public int platformBotRightTile;
	public int[] platformTopWallTiles;
	public int[] platformMidWallTiles;
	public int[] platformLowerWallTiles;
	public int[] platformWallTransitionTiles;
	public int topLeftPlatformFloorTile;
	public int topRightPlatformFloorTile;
	public int botLeftPlatformFloorTile;
	public int botRightPlatformFloorTile;
	public int leftPlatformNorthWallTile;
	public int rightPlatformNorthWallTile;
	public int platformEastWallTile;
	public int platformWestWallTile;
	public int leftPlatformWallTile;
	public int rightPlatformWallTile;

	static Dictionary<string, TileSet> tileSetCache = new Dictionary<string, TileSet>();

	public TileSet(string tileSetMaterialName)
	{
		this.tileSetMaterialName = tileSetMaterialName;
		InitTileSetMappings();
	}

	/// <summary>
	/// The tile set of that name (empty: see ResolveName), made once and then shared. Names
	/// without a class of their own (the minimap's, the forest's, ...) use the castle layout with
	/// their own sheet.
	/// </summary>
	public static TileSet Factory(string tileSetName)
	{
		tileSetName = ResolveName(tileSetName);
		TileSet tileSet;
		if (tileSetCache.TryGetValue(tileSetName, out tileSet))
		{
			return tileSet;
		}
		switch (tileSetName)
		{
			case "EarthTileSet":
				tileSet = new EarthTileSet(tileSetName);
				break;
			case "FireTileSet":
				tileSet = new FireTileSet(tileSetName);
				break;
			case "PrisonTileSet":
				tileSet = new PrisonTileSet(tileSetName);
				break;
			default:
				tileSet = new CastleBaseTileSet(tileSetName);
				break;
		}
		tileSetCache[tileSetName] = tileSet;
		return tileSet;
	}

	/// <summary>
	/// An empty name means the current level's tile set, or the castle one when none is set.
	/// </summary>
	public static string ResolveName(string tileSetName)
	{
		if (!string.IsNullOrEmpty(tileSetName)) return tileSetName;
		if (!string.IsNullOrEmpty(Level.tileSetName)) return Level.tileSetName;
		return defaultTileSetName;
	}

	public virtual void InitTileSetMappings()
	{
		floorVarChance = 0f;
	}

	protected static int Pick(int[] ids)
	{
		return ids[Random.Range(0, ids.Length)];
	}

	static bool IsOpen(Tile t) { return t.IsOpen; }
	static bool IsBlocked(Tile t) { return !t.IsOpen; }
	static bool IsPit(Tile t) { return t.terrain == Tile.TerrainType.Pit; }

	#region Neighbour tests

	/// <summary>
	/// The directions of the eight neighbours that pass the test. An empty or out-of-grid
	/// neighbour counts as passing when emptyPasses is set.
	/// </summary>
	public static MapOrdinalDirections CheckAdjacentTiles(int row, int col, TileGrid tileGrid, Func<Tile, bool> test, bool emptyPasses = true)
	{
		MapOrdinalDirections result = MapOrdinalDirections.None;
		for (int bit = 1; bit < (int)MapOrdinalDirections.Everything; bit <<= 1)
		{
			MapOrdinalDirections dir = (MapOrdinalDirections)bit;
			IntVec2 offset = TileGrid.DirectionOffset(dir);
			Tile tile = tileGrid[row + offset.x, col + offset.y];
			if (tile == null ? emptyPasses : test(tile))
			{
				result |= dir;
			}
		}
		return result;
	}

	public static MapOrdinalDirections GetAdjacentTerrainDirs(int row, int col, TileGrid tileGrid, Tile.TerrainType terrain)
	{
		return CheckAdjacentTiles(row, col, tileGrid, t => t.terrain == terrain, false);
	}

	/// <summary>
	/// Shape of a tile inside a region of tiles passing the test (a path): an edge or outer corner
	/// where sides leave the region, an inner corner where only a diagonal does, else Center.
	/// </summary>
	public static Tile.FloorType GetFloorType(TileGrid tileGrid, int row, int col, Func<Tile, bool> test)
	{
		MapOrdinalDirections dirs = CheckAdjacentTiles(row, col, tileGrid, test, false);
		bool n = dirs.HasFlag(MapOrdinalDirections.North);
		bool s = dirs.HasFlag(MapOrdinalDirections.South);
		bool e = dirs.HasFlag(MapOrdinalDirections.East);
		bool w = dirs.HasFlag(MapOrdinalDirections.West);
		if (!n && !w) return Tile.FloorType.TopLeft;
		if (!n && !e) return Tile.FloorType.TopRight;
		if (!s && !w) return Tile.FloorType.BottomLeft;
		if (!s && !e) return Tile.FloorType.BottomRight;
		if (!n) return Tile.FloorType.Top;
		if (!s) return Tile.FloorType.Bottom;
		if (!w) return Tile.FloorType.Left;
		if (!e) return Tile.FloorType.Right;
		if (!dirs.HasFlag(MapOrdinalDirections.SouthEast)) return Tile.FloorType.TopLeftCorner;
		if (!dirs.HasFlag(MapOrdinalDirections.SouthWest)) return Tile.FloorType.TopRightCorner;
		if (!dirs.HasFlag(MapOrdinalDirections.NorthEast)) return Tile.FloorType.BottomLeftCorner;
		if (!dirs.HasFlag(MapOrdinalDirections.NorthWest)) return Tile.FloorType.BottomRightCorner;
		return Tile.FloorType.Center;
	}

	/// <summary>
	/// How high up a north wall this tile sits: 0 for the row just above open ground, up to
	/// WallGenerator.wallHeight for the row above the wall's top. -1 when it is not such a wall.
	/// </summary>
	public static int NorthWallLevel(TileGrid tileGrid, int row, int col)
	{
		Tile tile = tileGrid[row, col];
		if (tile == null || tile.IsOpen) return -1;
		int below = tileGrid.CountTilesInDir(row, col, IsBlocked, MapOrdinalDirections.South, false, WallGenerator.wallHeight + 1);
		if (below > WallGenerator.wallHeight) return -1;
		Tile ground = tileGrid[row + below + 1, col];
		return ground != null && ground.IsOpen ? below : -1;
	}

	#endregion

	#region Tile set IDs

	public virtual int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, TileGrid tileGrid)
	{
		return TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileGrid.TileMap);
	}

	public virtual int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, Tile[,] tileMap)
	{
		TileGrid tileGrid = new TileGrid(tileMap);
		switch (terrain)
		{
			case Tile.TerrainType.Floor:
				return FloorToTileSetID(tileGrid, tileRow, tileCol);
			case Tile.TerrainType.Pit:
				int pitTilesAbove = tileGrid.CountTilesInDir(tileRow, tileCol, IsPit, MapOrdinalDirections.North, false, 40);
				int pitTilesBelow = tileGrid.CountTilesInDir(tileRow, tileCol, IsPit, MapOrdinalDirections.South, false, 40);
				return PitToTileSetIDSubFunction(tileGrid, tileRow, tileCol, pitTilesAbove, pitTilesBelow);
			case Tile.TerrainType.Wall:
				return WallToTileSetID(tileGrid, tileRow, tileCol);
			default:
				return blackTile;
		}
	}

	/// <summary>
	/// Path tiles take their path style's tile; other floors take an edge tile toward walls, then
	/// toward pits, else a plain floor (a variant at floorVarChance).
	/// </summary>
	int FloorToTileSetID(TileGrid tileGrid, int row, int col)
	{
		Tile tile = tileGrid[row, col];
		PathTileSet pathTileSet;
		if (tile != null && tile.path != Tile.FloorType.None && tile.pathTileSetID != null && pathTileSets.TryGetValue(tile.pathTileSetID, out pathTileSet))
		{
			return pathTileSet.GetTileSetID(tile.path);
		}

		MapOrdinalDirections walls = CheckAdjacentTiles(row, col, tileGrid, IsBlocked);
		bool n = walls.HasFlag(MapOrdinalDirections.North);
		bool s = walls.HasFlag(MapOrdinalDirections.South);
		bool e = walls.HasFlag(MapOrdinalDirections.East);
		bool w = walls.HasFlag(MapOrdinalDirections.West);
		if (n && w) return topLeftFloorTile;
		if (n && e) return topRightFloorTile;
		if (s && w) return botLeftFloorTile;
		if (s && e) return botRightFloorTile;
		if (n) return Pick(topFloorTiles);
		if (s) return Pick(botFloorTiles);
		if (w) return Pick(leftFloorTiles);
		if (e) return Pick(rightFloorTiles);
		if (walls.HasFlag(MapOrdinalDirections.NorthWest)) return topLeftCornerFloorTile;
		if (walls.HasFlag(MapOrdinalDirections.NorthEast)) return topRightCornerFloorTile;
		if (walls.HasFlag(MapOrdinalDirections.SouthWest)) return botLeftCornerFloorTile;
		if (walls.HasFlag(MapOrdinalDirections.SouthEast)) return botRightCornerFloorTile;

		MapOrdinalDirections pits = CheckAdjacentTiles(row, col, tileGrid, IsPit, false);
		n = pits.HasFlag(MapOrdinalDirections.North);
		s = pits.HasFlag(MapOrdinalDirections.South);
		e = pits.HasFlag(MapOrdinalDirections.East);
		w = pits.HasFlag(MapOrdinalDirections.West);
		if (n && w) return platformTopLeftTile;
		if (n && e) return platformTopRightTile;
		if (s && w) return platformBotLeftTile;
		if (s && e) return platformBotRightTile;
		if (n) return Pick(platformTopTiles);
		if (s) return Pick(platformBotTiles);
		if (w) return Pick(platformLeftTiles);
		if (e) return Pick(platformRightTiles);
		if (pits.HasFlag(MapOrdinalDirections.NorthWest)) return topLeftPlatformFloorTile;
		if (pits.HasFlag(MapOrdinalDirections.NorthEast)) return topRightPlatformFloorTile;
		if (pits.HasFlag(MapOrdinalDirections.SouthWest)) return botLeftPlatformFloorTile;
		if (pits.HasFlag(MapOrdinalDirections.SouthEast)) return botRightPlatformFloorTile;

		return (floorVarChance > 0f && Random.value < floorVarChance) ? Pick(floorVarTiles) : Pick(floorTiles);
	}

	/// <summary>
	/// North walls take lower, mid and top rows by their height above the ground; other walls take
	/// the bottom, side or corner tile facing the ground next to them; walls far from the ground
	/// are black.
	/// </summary>
	int WallToTileSetID(TileGrid tileGrid, int row, int col)
	{
		int level = NorthWallLevel(tileGrid, row, col);
		if (level == WallGenerator.wallHeight) return blackTile;
		if (level >= 0)
		{
			if (level == 0) return Pick(lowerWallTiles);
			if (level == WallGenerator.wallHeight - 1) return Pick(topWallTiles);
			return Pick(midWallTiles);
		}

		MapOrdinalDirections ground = CheckAdjacentTiles(row, col, tileGrid, IsOpen, false);
		if (ground.HasFlag(MapOrdinalDirections.North)) return Pick(botWallTiles);
		if (ground.HasFlag(MapOrdinalDirections.East)) return Pick(leftWallTiles);
		if (ground.HasFlag(MapOrdinalDirections.West)) return Pick(rightWallTiles);
		if (ground.HasFlag(MapOrdinalDirections.NorthEast)) return bottomLeftCornerTile;
		if (ground.HasFlag(MapOrdinalDirections.NorthWest)) return bottomRightCornerTile;

		int eastLevel = NorthWallLevel(tileGrid, row, col + 1);
		if (eastLevel >= 0) return eastLevel == WallGenerator.wallHeight ? topLeftCornerTile : Pick(leftWallTiles);
		int westLevel = NorthWallLevel(tileGrid, row, col - 1);
		if (westLevel >= 0) return westLevel == WallGenerator.wallHeight ? topRightCornerTile : Pick(rightWallTiles);
		return blackTile;
	}

	public virtual int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, Tile[,] tileMap = null)
	{
		switch (overlay)
		{
			case Tile.OverlayType.TopWall:
				return Pick(topWallOverlayTiles);
			case Tile.OverlayType.BottomLeftWall:
				return bottomLeftWallTile;
			case Tile.OverlayType.BottomRightWall:
				return bottomRightWallTile;
			default:
				return transparentTile;
		}
	}

	/// <summary>
	/// A pit shows the cliff face of the ground above it in its first three rows (top, mid,
	/// lower, with side pieces next to walls) and plain pit below that.
	/// </summary>
	public virtual int PitToTileSetIDSubFunction(TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove = 0, int pitTilesBelow = 0)
	{
		MapOrdinalDirections walls = CheckAdjacentTiles(tileRow, tileCol, tileGrid, IsBlocked);
		bool wallWest = walls.HasFlag(MapOrdinalDirections.West);
		bool wallEast = walls.HasFlag(MapOrdinalDirections.East);
		switch (pitTilesAbove)
		{
			case 0:
				if (walls.HasFlag(MapOrdinalDirections.North) && platformWallTransitionTiles != null) return Pick(platformWallTransitionTiles);
				if (wallWest) return leftPlatformNorthWallTile;
				if (wallEast) return rightPlatformNorthWallTile;
				return Pick(platformTopWallTiles);
			case 1:
				if (wallWest) return platformWestWallTile;
				if (wallEast) return platformEastWallTile;
				return Pick(platformMidWallTiles);
			case 2:
				if (wallWest) return leftPlatformWallTile;
				if (wallEast) return rightPlatformWallTile;
				return Pick(platformLowerWallTiles);
			default:
				return Pick(pitTiles);
		}
	}

	#endregion

	#region Sheet positions

	/// <summary>
	/// Sheet column (x) and row from the top (y) of the tile drawn on the named layer. With
	/// useLayerID the layer's stored ID is used when it has one; otherwise the ID is worked out
	/// afresh from the tile's terrain or overlay.
	/// </summary>
	public Vector2 GetTilePositionInGrid(Tile tile, string layerName, int row, int col, TileGrid tileGrid, bool useLayerID)
	{
		int id = 0;
		Tile.Layer layer;
		if (useLayerID && tile.layers.TryGetValue(layerName, out layer))
		{
			id = layer.tileSetID;
		}
		if (id == 0)
		{
			switch (layerName)
			{
				case "Overlay":
					id = OverlayTypeToTileSetID(tile.overlay, row, col, tileGrid.TileMap);
					break;
				case "Pit":
					id = TerrainTypeToTileSetID(Tile.TerrainType.Pit, row, col, tileGrid);
					break;
				case "Floor":
					id = TerrainTypeToTileSetID(Tile.TerrainType.Floor, row, col, tileGrid);
					break;
				default:
					id = TerrainTypeToTileSetID(tile.terrain, row, col, tileGrid);
					break;
			}
		}
		return new Vector2((id - 1) % sheetWidth, (id - 1) / sheetWidth);
	}

	/// <summary>
	/// The four UVs of a sheet position, in the vertex order of a tile quad: top right, bottom
	/// right, top left, bottom left.
	/// </summary>
	public Vector2[] GetUVFromTilePosition(Vector2 tilePosition)
	{
		float size = 1f / sheetWidth;
		float left = tilePosition.x * size;
		float right = left + size;
		float top = 1f - tilePosition.y * size;
		float bottom = top - size;
		return new Vector2[]
		{
			new Vector2(right, top),
			new Vector2(right, bottom),
			new Vector2(left, top),
			new Vector2(left, bottom)
		};
	}

	#endregion
}
