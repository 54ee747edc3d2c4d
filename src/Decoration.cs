using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Something placed on a block of RowCount by ColCount tiles: a prop from a prefab, or (for
/// enemies) just a reserved spot. Every tile of the block must pass cellTest and not be taken
/// by an earlier decoration; Place reserves the block.
/// </summary>
public class Decoration
{
	public string name;
	protected int rowCount;
	protected int colCount;
	public DecorationMode mode;
	/// <summary>
	/// Global pass 0 runs before the room and hallway decorators, pass 1 after them.
	/// </summary>
	public int pass;
	/// <summary>
	/// Chance that a free spot gets this decoration.
	/// </summary>
	public float chance;
	/// <summary>
	/// Least world distance between two of this decoration, across the passes of one level.
	/// </summary>
	public float minDistance;
	/// <summary>
	/// The placed block stops walking, paths and pathfinding (a prop).
	/// </summary>
	public bool blocksTiles;
	public Func<Tile, bool> cellTest = IsFreeFloor;
	/// <summary>
	/// Extra test of the block's top-left tile, when set.
	/// </summary>
	public Func<TileGrid, int, int, bool> spotTest;
	public Func<GameObject> prefab;
	/// <summary>
	/// World offset of the spawned prefab from the block's top-left corner.
	/// </summary>
	public Vector2 spawnOffset;
	public List<IntVec2> spawnPositions = new List<IntVec2>();

	static Dictionary<Decoration, List<Vector2>> globalPositions = new Dictionary<Decoration, List<Vector2>>();

	public Decoration(string name, int rowCount, int colCount)
	{
		this.name = name;
		this.rowCount = rowCount;
		this.colCount = colCount;
		spawnOffset = new Vector2(colCount * 0.5f, -rowCount * 0.5f);
	}

	public int RowCount { get { return rowCount; } }
	public int ColCount { get { return colCount; } }

	public static bool IsFreeFloor(Tile tile)
	{
		return tile.terrain == Tile.TerrainType.Floor && !tile.obstacle
			&& (tile.connection == Tile.ConnectionType.None || tile.connection == Tile.ConnectionType.NoConnection);
	}

	/// <summary>
	/// Forgets where decorations went, so the next level spaces them afresh.
	/// </summary>
	public static void ClearGlobalPositions()
	{
		globalPositions.Clear();
	}

	public virtual bool CanPlace(TileGrid tileGrid, int row, int col)
	{
		for (int r = row; r < row + rowCount; r++)
		{
			for (int c = col; c < col + colCount; c++)
			{
				Tile tile = tileGrid[r, c];
				if (tile == null || tile.decorated || !cellTest(tile))
				{
					return false;
				}
			}
		}
		return spotTest == null || spotTest(tileGrid, row, col);
	}

	public virtual void Place(TileGrid tileGrid, int row, int col)
	{
		for (int r = row; r < row + rowCount; r++)
		{
			for (int c = col; c < col + colCount; c++)
			{
				tileGrid[r, c].decorated = true;
				if (blocksTiles)
				{
					tileGrid[r, c].obstacle = true;
				}
			}
		}
		spawnPositions.Add(new IntVec2(row, col));
	}

	/// <summary>
	/// Tries every free spot of the grid at this decoration's chance, keeping minDistance from
	/// the ones already placed; spawns the prefab under parent at origin + (column, -row).
	/// </summary>
	public void Decorate(TileGrid tileGrid, Vector2 origin, Transform parent)
	{
		List<Vector2> placed;
		if (!globalPositions.TryGetValue(this, out placed))
		{
			placed = new List<Vector2>();
			globalPositions[this] = placed;
		}

		for (int r = 0; r < tileGrid.RowCount; r++)
		{
			for (int c = 0; c < tileGrid.ColCount; c++)
			{
				if (UnityEngine.Random.value >= chance || !CanPlace(tileGrid, r, c)) continue;
				Vector2 position = origin + new Vector2(c, -r) + spawnOffset;
				if (placed.Exists(p => Vector2.Distance(p, position) < minDistance)) continue;

				Place(tileGrid, r, c);
				placed.Add(position);
				if (prefab != null)
				{
					GameObject spawned = (GameObject)Object.Instantiate(prefab(), position, Quaternion.identity, parent);
					spawned.name = spawned.name + Globals.generatedPostfix;
				}
			}
		}
	}
}
