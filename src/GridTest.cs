/// <summary>
/// A test of one grid cell. It can be limited to one row or column of a tested span (a block of
/// rowCount by colCount cells, the cell sitting at rowOffset, colOffset inside it): 0 is the
/// first row or column, -1 the last, -2 the one before it. Outside its row or column the test
/// passes.
/// </summary>
public abstract class GridTest<TGrid, TCell>
{
	public const int Unconditional = int.MinValue;

	public int conditionalRow = Unconditional;
	public int conditionalCol = Unconditional;

	/// <summary>
	/// True when the test is tied to a row counted from the end, so it needs the span's row
	/// count.
	/// </summary>
	public virtual bool HasLastConditionalRow
	{
		get { return conditionalRow != Unconditional && conditionalRow < 0; }
	}

	public virtual bool HasLastConditionalCol
	{
		get { return conditionalCol != Unconditional && conditionalCol < 0; }
	}

	public bool Test(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
	{
		if (!Applies(conditionalRow, rowOffset, rowCount) || !Applies(conditionalCol, colOffset, colCount))
		{
			return true;
		}
		return InternalTest(grid, row, col, rowOffset, colOffset, rowCount, colCount);
	}

	static bool Applies(int conditional, int offset, int count)
	{
		if (conditional == Unconditional) return true;
		return offset == (conditional >= 0 ? conditional : count + conditional);
	}

	public abstract bool InternalTest(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0);
}
