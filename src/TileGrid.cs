using System;
using UnityEngine;

/// <summary>
/// Rows by columns of Tiles; an empty cell is null. Row 0 is the top and rows grow downward, so
/// cell (r, c) covers the world square from (c, -r) to (c + 1, -r - 1) relative to the grid's
/// origin.
/// </summary>
[Serializable]
public class TileGrid : ISerializationCallbackReceiver
{
	protected Tile[,] tiles;
	// The engine serializes no two-dimensional array: a copy (a room prefab's instance) gets the
	// tiles row by row.
	[SerializeField] private Tile[] serializedTiles;
	[SerializeField] private int serializedColCount;

	public void OnBeforeSerialize()
	{
		if (tiles == null) return;
		serializedColCount = tiles.GetLength(1);
		serializedTiles = new Tile[tiles.Length];
		for (int r = 0; r < tiles.GetLength(0); r++)
			for (int c = 0; c < serializedColCount; c++)
				serializedTiles[r * serializedColCount + c] = tiles[r, c];
	}

	public void OnAfterDeserialize()
	{
		if (serializedTiles == null || serializedColCount == 0) return;
		tiles = new Tile[serializedTiles.Length / serializedColCount, serializedColCount];
		for (int i = 0; i < serializedTiles.Length; i++)
			tiles[i / serializedColCount, i % serializedColCount] = serializedTiles[i];
	}

	protected TileGrid()
	{
	}

	public TileGrid(int row, int col)
	{
		tiles = new Tile[row, col];
	}

	/// <summary>
	/// Deep copy: every tile is copied, so changing the new grid leaves the given one alone.
	/// </summary>
	public TileGrid(TileGrid other)
	{
		tiles = new Tile[other.RowCount, other.ColCount];
		for (int r = 0; r < other.RowCount; r++)
		{
			for (int c = 0; c < other.ColCount; c++)
			{
				if (other[r, c] != null)
				{
					tiles[r, c] = new Tile(other[r, c]);
				}
			}
		}
	}

	/// <summary>
	/// Wraps the given array without copying it.
	/// </summary>
	public TileGrid(Tile[,] tileMap)
	{
		tiles = tileMap;
	}

	public virtual int RowCount { get { return tiles.GetLength(0); } }
	public virtual int ColCount { get { return tiles.GetLength(1); } }

	/// <summary>
	/// Reading outside the grid gives null, the same as an empty cell.
	/// </summary>
	public virtual Tile this[int row, int col]
	{
		get { return InBounds(row, col) ? tiles[row, col] : null; }
		set { tiles[row, col] = value; }
	}

	/// <summary>
	/// The grid's tiles as a plain array (the same tile objects), indexed like this grid.
	/// </summary>
	public virtual Tile[,] TileMap { get { return tiles; } }

	public bool InBounds(int row, int col)
	{
		return row >= 0 && col >= 0 && row < RowCount && col < ColCount;
	}

	/// <summary>
	/// True for a cell inside the grid that holds a tile (callers use the tile right after).
	/// </summary>
	public bool IsValidTile(int row, int col)
	{
		return InBounds(row, col) && this[row, col] != null;
	}

	/// <summary>
	/// Row and column step of one move in the given direction (North is row - 1).
	/// </summary>
	public static IntVec2 DirectionOffset(MapOrdinalDirections dir)
	{
		int dr = 0;
		int dc = 0;
		if ((dir & (MapOrdinalDirections.North | MapOrdinalDirections.NorthEast | MapOrdinalDirections.NorthWest)) != 0) dr = -1;
		if ((dir & (MapOrdinalDirections.South | MapOrdinalDirections.SouthEast | MapOrdinalDirections.SouthWest)) != 0) dr = 1;
		if ((dir & (MapOrdinalDirections.East | MapOrdinalDirections.NorthEast | MapOrdinalDirections.SouthEast)) != 0) dc = 1;
		if ((dir & (MapOrdinalDirections.West | MapOrdinalDirections.NorthWest | MapOrdinalDirections.SouthWest)) != 0) dc = -1;
		return new IntVec2(dr, dc);
	}

	/// <summary>
	/// Counts the unbroken run of tiles passing the test, going from (row, col) in one direction.
	/// The start tile itself is counted only with includeOrigTile; counting stops at countDownTo.
	/// </summary>
	public int CountTilesInDir(int row, int col, Func<Tile, bool> test, MapOrdinalDirections dir, bool includeOrigTile = true, int countDownTo = int.MaxValue)
	{
		IntVec2 step = DirectionOffset(dir);
		int count = 0;
		int r = row;
		int c = col;
		if (!includeOrigTile)
		{
			r += step.x;
			c += step.y;
		}
		while (count < countDownTo && this[r, c] != null && test(this[r, c]))
		{
			count++;
			r += step.x;
			c += step.y;
		}
		return count;
	}

	/// <summary>
	/// A copy of this grid with empty rows and columns added on each side. The copied tiles take
	/// their new positions as row and col.
	/// </summary>
	public TileGrid Padd(int top, int left, int bottom, int right)
	{
		TileGrid padded = new TileGrid(RowCount + top + bottom, ColCount + left + right);
		for (int r = 0; r < RowCount; r++)
		{
			for (int c = 0; c < ColCount; c++)
			{
				if (this[r, c] == null) continue;
				Tile copy = new Tile(this[r, c]);
				copy.row = r + top;
				copy.col = c + left;
				padded[r + top, c + left] = copy;
			}
		}
		return padded;
	}

	/// <summary>
	/// Closes the open ground (floor and pit) in with walls: every empty or impassable cell
	/// around it becomes wall, and above ground that faces north the wall rises
	/// WallGenerator.wallHeight tiles plus one row for its top.
	/// </summary>
	public void FinalizeTerrain()
	{
		int rows = RowCount;
		int cols = ColCount;
		bool[,] open = new bool[rows, cols];
		for (int r = 0; r < rows; r++)
		{
			for (int c = 0; c < cols; c++)
			{
				open[r, c] = this[r, c] != null && this[r, c].IsOpen;
			}
		}

		for (int r = 0; r < rows; r++)
		{
			for (int c = 0; c < cols; c++)
			{
				if (!open[r, c]) continue;
				Tile source = this[r, c];
				for (int dr = -1; dr <= 1; dr++)
				{
					for (int dc = -1; dc <= 1; dc++)
					{
						MakeWall(r + dr, c + dc, source);
					}
				}
				for (int k = 1; k <= WallGenerator.wallHeight + 1; k++)
				{
					if (!InBounds(r - k, c) || open[r - k, c]) break;
					for (int dc = -1; dc <= 1; dc++)
					{
						MakeWall(r - k, c + dc, source);
					}
				}
			}
		}
	}

	void MakeWall(int row, int col, Tile source)
	{
		if (!InBounds(row, col)) return;
		Tile tile = this[row, col];
		if (tile == null)
		{
			tile = new Tile(Tile.TerrainType.Wall, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
			tile.row = row;
			tile.col = col;
			tile.roomStub = source.roomStub;
			this[row, col] = tile;
		}
		else if (tile.terrain == Tile.TerrainType.Impassable)
		{
			tile.terrain = Tile.TerrainType.Wall;
		}
	}

	/// <summary>
	/// Prepares every tile's layers for the mesh, wall and pit generators: with assignTileSetIDs
	/// the tile set picks each layer's tile (floors and pits first, then walls, which read the
	/// floor below them, then overlays); then each drawn layer gets its quad. An empty
	/// tileSetName means the level's tile set, or "CastleBaseTileSet".
	/// </summary>
	public void InitLayerVertices(bool assignTileSetIDs, string tileSetName = "")
	{
		if (assignTileSetIDs)
		{
			TileSet tileSet = TileSet.Factory(tileSetName);
			int rows = RowCount;
			int cols = ColCount;
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					Tile tile = this[r, c];
					if (tile == null || !tile.IsOpen) continue;
					foreach (string layerName in new string[] { "Floor", "Pit", "Wall", "Overlay" })
					{
						tile.layers[layerName].tileSetID = 0;
					}
					tile.layers[Tile.TerrainLayerName(tile.terrain)].tileSetID = tileSet.TerrainTypeToTileSetID(tile.terrain, r, c, this);
				}
			}
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					Tile tile = this[r, c];
					if (tile == null || tile.IsOpen) continue;
					tile.layers["Floor"].tileSetID = 0;
					tile.layers["Pit"].tileSetID = 0;
					tile.layers["Wall"].tileSetID = tileSet.TerrainTypeToTileSetID(tile.terrain, r, c, this);
				}
			}
			Tile[,] tileMap = TileMap;
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					Tile tile = this[r, c];
					if (tile == null) continue;
					tile.layers["Overlay"].tileSetID = tile.overlay == Tile.OverlayType.None ? 0 : tileSet.OverlayTypeToTileSetID(tile.overlay, r, c, tileMap);
				}
			}
		}

		for (int r = 0; r < RowCount; r++)
		{
			for (int c = 0; c < ColCount; c++)
			{
				Tile tile = this[r, c];
				if (tile == null) continue;
				foreach (Tile.Layer layer in tile.layers.Values)
				{
					layer.vertices = layer.tileSetID == 0 ? null : new Vector3[]
					{
						new Vector3(c + 1, -r),
						new Vector3(c + 1, -r - 1),
						new Vector3(c, -r),
						new Vector3(c, -r - 1)
					};
				}
			}
		}
	}
}
