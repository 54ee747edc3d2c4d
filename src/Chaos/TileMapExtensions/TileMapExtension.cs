namespace Chaos.TileMapExtensions
{
	/// <summary>
	/// Bounds checks on plain tile arrays, indexed [row, col].
	/// </summary>
	public static class TileMapExtension
	{
		public static bool IsValidTile(this Tile[,] tileMap, int row, int col)
		{
			return row >= 0 && col >= 0 && row < tileMap.GetLength(0) && col < tileMap.GetLength(1);
		}
	}
}
