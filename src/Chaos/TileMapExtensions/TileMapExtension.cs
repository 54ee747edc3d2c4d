namespace Chaos.TileMapExtensions
{
	/// <summary>
	/// Whether a cell of a plain tile array, indexed [row, col], is inside it and holds a tile.
	/// </summary>
	public static class TileMapExtension
	{
		public static bool IsValidTile(this Tile[,] tileMap, int row, int col)
		{
			return row >= 0 && col >= 0 && row < tileMap.GetLength(0) && col < tileMap.GetLength(1) && tileMap[row, col] != null;
		}
	}
}
