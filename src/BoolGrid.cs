/// <summary>
/// A Grid of bool cells, sized by row and column counts.
/// </summary>
[System.Serializable]
public class BoolGrid : Grid<bool>
{
	public BoolGrid(int row, int col) : base(row, col)
	{
	}

	public BoolGrid(bool[,] newGrid) : this(newGrid.GetLength(0), newGrid.GetLength(1))
	{
	}
}
