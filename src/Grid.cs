using System;

/// <summary>
/// Rows by columns of values, indexed [row, col].
/// </summary>
[Serializable]
public class Grid<T>
{
	protected T[,] grid;

	public Grid(int row, int col)
	{
		grid = new T[row, col];
	}

	/// <summary>
	/// Wraps the given array without copying it.
	/// </summary>
	public Grid(T[,] newGrid)
	{
		grid = newGrid;
	}

	public int RowCount { get { return grid.GetLength(0); } }

	public int ColCount { get { return grid.GetLength(1); } }

	public T this[int row, int col]
	{
		get { return grid[row, col]; }
		set { grid[row, col] = value; }
	}
}
