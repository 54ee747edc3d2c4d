using System.Collections.Generic;

/// <summary>
/// Tests a cell against every added test; it passes only when all of them pass.
/// </summary>
public class GridTestGroup<TGrid, TCell>
{
	public List<GridTest<TGrid, TCell>> tests = new List<GridTest<TGrid, TCell>>();

	public void Add(GridTest<TGrid, TCell> test)
	{
		tests.Add(test);
	}

	public bool Test(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
	{
		for (int i = 0; i < tests.Count; i++)
		{
			if (!tests[i].Test(grid, row, col, rowOffset, colOffset, rowCount, colCount))
			{
				return false;
			}
		}
		return true;
	}
}
