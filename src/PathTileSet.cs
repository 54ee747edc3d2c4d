using System;

/// <summary>
/// One style of organic path: its tiles by shape and how OrganicPathGenerator grows it. The
/// weight decides how often the style is picked against the tile set's other styles.
/// </summary>
[Serializable]
public class PathTileSet : WeightedItem
{
	public Tile.TerrainMaterial terrainMaterial;

	/// <summary>
	/// Chance that a free floor tile is tried as the seed of a new path.
	/// </summary>
	public float newPathSpawnChance = 0.01f;
	/// <summary>
	/// A finished path shorter than this is undone (0 keeps every path).
	/// </summary>
	public int minTileCount;
	public int maxTileCount = 40;
	/// <summary>
	/// Seeds closer than this to a kept path are refused (0 turns the check off).
	/// </summary>
	public int minPathDist;
	/// <summary>
	/// Growth stops this many tiles from the seed.
	/// </summary>
	public float maxDistFromSeed = 12f;

	public int[] pathTiles;
	public int[] topPathTiles;
	public int[] botPathTiles;
	public int[] leftPathTiles;
	public int[] rightPathTiles;
	public int[] topLeftPathTile;
	public int[] topRightPathTile;
	public int[] botLeftPathTile;
	public int[] botRightPathTile;
	public int topLeftCornerPathTile;
	public int topRightCornerPathTile;
	public int botLeftCornerPathTile;
	public int botRightCornerPathTile;

	public PathTileSet(int weight, string name, Tile.TerrainMaterial terrainMaterial) : base(weight, name)
	{
		this.terrainMaterial = terrainMaterial;
	}

	/// <summary>
	/// The tile for a path tile of the given shape (see TileSet.GetFloorType).
	/// </summary>
	public int GetTileSetID(Tile.FloorType floorType)
	{
		switch (floorType)
		{
			case Tile.FloorType.Top: return Pick(topPathTiles);
			case Tile.FloorType.Bottom: return Pick(botPathTiles);
			case Tile.FloorType.Left: return Pick(leftPathTiles);
			case Tile.FloorType.Right: return Pick(rightPathTiles);
			case Tile.FloorType.TopLeft: return Pick(topLeftPathTile);
			case Tile.FloorType.TopRight: return Pick(topRightPathTile);
			case Tile.FloorType.BottomLeft: return Pick(botLeftPathTile);
			case Tile.FloorType.BottomRight: return Pick(botRightPathTile);
			case Tile.FloorType.TopLeftCorner: return topLeftCornerPathTile;
			case Tile.FloorType.TopRightCorner: return topRightCornerPathTile;
			case Tile.FloorType.BottomLeftCorner: return botLeftCornerPathTile;
			case Tile.FloorType.BottomRightCorner: return botRightCornerPathTile;
			default: return Pick(pathTiles);
		}
	}

	static int Pick(int[] ids)
	{
		return ids[UnityEngine.Random.Range(0, ids.Length)];
	}
}
