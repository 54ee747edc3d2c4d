using System;

/// <summary>
/// A window onto part of another grid: cell (r, c) of the section is cell (r + rowOffset,
/// c + colOffset) of the parent, so reads and writes go straight to the parent's tiles.
/// </summary>
[Serializable]
public class TileGridSection : TileGrid
{
	public TileGrid parent;
	public int rowOffset;
	public int colOffset;
	int rowCount;
	int colCount;

	public TileGridSection(TileGrid parent, int rowOffset, int colOffset, int rowCount, int colCount)
	{
		this.parent = parent;
		this.rowOffset = rowOffset;
		this.colOffset = colOffset;
		this.rowCount = rowCount;
		this.colCount = colCount;
	}

	public override int RowCount { get { return rowCount; } }
	public override int ColCount { get { return colCount; } }

	public override Tile this[int row, int col]
	{
		get { return InBounds(row, col) ? parent[row + rowOffset, col + colOffset] : null; }
		set { parent[row + rowOffset, col + colOffset] = value; }
	}

	/// <summary>
	/// A new array holding the parent's tiles of this section, indexed from the section's corner.
	/// </summary>
	public override Tile[,] TileMap
	{
		get
		{
			Tile[,] map = new Tile[rowCount, colCount];
			for (int r = 0; r < rowCount; r++)
			{
				for (int c = 0; c < colCount; c++)
				{
					map[r, c] = this[r, c];
				}
			}
			return map;
		}
	}
}
