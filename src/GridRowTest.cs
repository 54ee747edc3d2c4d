/// <summary>
/// Passes when the cell's row compares to the given row as asked: its row inside the tested
/// span with useOffset (a negative row then counts from the span's last row), else its row in
/// the grid.
/// </summary>
public class GridRowTest<TGrid, TCell> : GridTest<TGrid, TCell>
{
	public int row;
	public bool useOffset;
	public IntComparisonType comparisonType;

	public GridRowTest(int row, bool useOffset = true, IntComparisonType comparisonType = IntComparisonType.Equals)
	{
		this.row = row;
		this.useOffset = useOffset;
		this.comparisonType = comparisonType;
	}

	public override bool InternalTest(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
	{
		int value = useOffset ? rowOffset : row;
		int target = (useOffset && this.row < 0) ? rowCount + this.row : this.row;
		switch (comparisonType)
		{
			case IntComparisonType.Equals:
				return value == target;
			case IntComparisonType.NotEquals:
				return value != target;
			case IntComparisonType.LessThan:
				return value < target;
			case IntComparisonType.LessThanEquals:
				return value <= target;
			case IntComparisonType.GreaterThan:
				return value > target;
			case IntComparisonType.GreaterThanEquals:
				return value >= target;
			default:
				return false;
		}
	}

	public override string ToString()
	{
		return "GridRowTest: " + comparisonType + " " + row + (useOffset ? " (in span)" : string.Empty);
	}
}
