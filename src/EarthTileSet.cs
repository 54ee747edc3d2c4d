/*
 * Supplies one tile set's id tables to the shared castle tile-set logic and adjusts two of its
 * lookups. InitTileSetMappings runs the base setup first, then overwrites the floor, wall, pit,
 * platform and transition id arrays and registers one dirt path set. The two overrides read these
 * arrays, so the mappings must be initialised before any ids are resolved.
 * PitToTileSetIDSubFunction swaps in a lower transition tile under a wall. TerrainTypeToTileSetID,
 * while resolving a lower wall, can also rewrite the floor layer of the cell below it.
 */
using System.Linq;
using Chaos.ArrayExtensions;

public class EarthTileSet : CastleBaseTileSet
{
	/// <summary>
	/// InitTileSetMappings fills this with ids 585 to 589, and only PitToTileSetIDSubFunction reads
	/// it; it stays null until the mappings have been initialised.
	/// </summary>
	public int[] platformWallLowerTransitionTiles;

	public EarthTileSet(string tileSetMaterialName) : base(tileSetMaterialName)
    {
    }

    public override void InitTileSetMappings()
    {
        // The base call runs first, so every assignment below replaces the base value instead of
        // being overwritten by it.
        base.InitTileSetMappings();
		floorVarChance = 0f;
		// Range(start, count) yields count consecutive ids, so this joins 163–167, 195–199 and
		// 227–231 into one 15-entry array.
		floorTiles = Enumerable.Range(163,5).Concat(Enumerable.Range(195,5)).Concat(Enumerable.Range(227,5)).ToArray();
		topFloorTiles = Enumerable.Range(131,5).ToArray();
		// This assigns the same array reference, not a copy, so changing an element through either
		// field changes both; midWallTiles shares wallTiles' array the same way.
		botFloorTiles = floorTiles;
		leftFloorTiles = new int[]{162, 194, 226};
		rightFloorTiles = new int[]{171, 203, 235};
		floorVarTiles = Enumerable.Range(195,4).Concat(Enumerable.Range(227,5)).ToArray();

		topLeftFloorTile = 130;
        topRightFloorTile = 139;
        botLeftFloorTile = 322;
        botRightFloorTile = 331;
        topLeftCornerFloorTile = 648;
        topRightCornerFloorTile = 647;
        botLeftCornerFloorTile = 616;
        botRightCornerFloorTile = 615;

		wallTiles = Enumerable.Range(66,6).ToArray();
		// These are ids 99–103; TerrainTypeToTileSetID tests membership in this array before it
		// rewrites the floor below a wall.
		lowerWallTiles = Enumerable.Range(99,5).ToArray();
		midWallTiles = wallTiles;
        topWallTiles = Enumerable.Range(34,6).ToArray();
		topWallOverlayTiles = Enumerable.Range(2,6).ToArray();
        botWallTiles = Enumerable.Range(354,6).ToArray();
        rightWallTiles = new int[]{44, 76, 108, 140, 172};
		leftWallTiles = new int[]{33, 65, 97, 129, 161};
		topLeftWallTile = 302;
        topRightWallTile = 303;
        bottomLeftWallTile = 334;
        bottomRightWallTile = 335;
        topLeftCornerTile = 1;
        topRightCornerTile = 12;
        bottomLeftCornerTile = 353;
        bottomRightCornerTile = 364;
		transparentTile = 1024;
		blackTile = 993;

		pitTiles = System.Linq.Enumerable.Range(609, 5).ToArray();
		overlayTiles = new int[]{blackTile};

		platformTopTiles = System.Linq.Enumerable.Range(418, 3).ToArray();
        platformBotTiles = System.Linq.Enumerable.Range(514, 3).ToArray();
		platformRightTiles = new int[]{453,485};
        platformLeftTiles = new int[]{449,481};
		platformTopLeftTile = 417;
        platformTopRightTile = 421;
        platformBotLeftTile = 513;
        platformBotRightTile = 517;

        platformTopWallTiles = Enumerable.Range(545,5).ToArray();
        platformMidWallTiles = Enumerable.Range(577,5).ToArray();
        platformLowerWallTiles = Enumerable.Range(609,5).ToArray();

		topLeftPlatformFloorTile = 423;
        topRightPlatformFloorTile = 424;
        botLeftPlatformFloorTile = 455;
        botRightPlatformFloorTile = 456;

        leftPlatformNorthWallTile = 453;
        rightPlatformNorthWallTile = 449;
        platformEastWallTile = 514;
        platformWestWallTile = 515;

        leftPlatformWallTile = 453;
        rightPlatformWallTile = 449;

        platformWallTransitionTiles = System.Linq.Enumerable.Range(553, 5).ToArray();
		platformWallLowerTransitionTiles = System.Linq.Enumerable.Range(585, 5).ToArray();

		// The path set gets all its tables and limits before it is stored in pathTileSets under
		// its name.
		PathTileSet dirtPathTiles = new PathTileSet(10, "dirt", Tile.TerrainMaterial.None);
		dirtPathTiles.maxTileCount = 50;
		dirtPathTiles.minTileCount = 6;
		dirtPathTiles.newPathSpawnChance = .01f;
		dirtPathTiles.minPathDist = 10;

		dirtPathTiles.pathTiles = System.Linq.Enumerable.Range(913, 3)
									.Concat(Enumerable.Range(945, 3))
									.Concat(Enumerable.Range(977, 3))
									.ToArray();

		dirtPathTiles.topPathTiles = System.Linq.Enumerable.Range(881, 3).ToArray();
		dirtPathTiles.botPathTiles = System.Linq.Enumerable.Range(1009, 3).ToArray();
		dirtPathTiles.leftPathTiles = new int[]{912, 944, 976};
		dirtPathTiles.rightPathTiles = new int[]{916, 948, 980};
		dirtPathTiles.botRightPathTile = new int[]{1012};
		dirtPathTiles.botLeftPathTile = new int[]{1008};
		dirtPathTiles.topRightPathTile = new int[]{884};
		dirtPathTiles.topLeftPathTile = new int[]{880};

		dirtPathTiles.botRightCornerPathTile = 974;
		dirtPathTiles.botLeftCornerPathTile = 975;
		dirtPathTiles.topRightCornerPathTile = 1006;
		dirtPathTiles.topLeftCornerPathTile = 1007;

		// The set is stored by its name as key, so assigning here replaces any set the base setup
		// stored under the same name.
		pathTileSets[dirtPathTiles.name] = dirtPathTiles;
    }

    public override int PitToTileSetIDSubFunction(TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove=0, int pitTilesBelow=0)
    {
        // This set picks its own id only when pitTilesAbove is exactly 1 and the wall test at
        // north offset 1 passes. Every other case falls through to the base mapping with the
        // arguments unchanged.
        if(pitTilesAbove == 1 && AdjTileTest.WallNorthOffset1.Test(tileGrid, tileRow, tileCol))
        {
            return platformWallLowerTransitionTiles.GetRandomValue();
        }

		return base.PitToTileSetIDSubFunction(tileGrid, tileRow, tileCol, pitTilesAbove, pitTilesBelow);
    }

    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, TileGrid tileGrid)
    {
        // The base rules resolve the id first. The rest only inspects that result and may edit the
        // tile below; the returned id is never changed.
        int returnTileSetID = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileGrid);
		// extenstion to clean up tiles that need to become floors if there is a pit beyond the wall
		if(lowerWallTiles.Contains(returnTileSetID))
		{
			// Without a row below there is no floor to rewrite, so an edge wall keeps its id and
			// nothing else changes.
			if(tileGrid.IsValidTile(tileRow + 1, tileCol))
			{
				Tile tileBelow = tileGrid[tileRow + 1, tileCol];
				// If either diagonal neighbour below is a pit, the floor below is left alone and
				// the wall id is returned at once.
				if((tileGrid.IsValidTile(tileRow+1, tileCol+1) && tileGrid[tileRow + 1, tileCol + 1].terrain == Tile.TerrainType.Pit) || 
				(tileGrid.IsValidTile(tileRow+1, tileCol-1) && tileGrid[tileRow + 1, tileCol - 1].terrain == Tile.TerrainType.Pit))
				{
					return returnTileSetID;
				}
				int tileID = 0;
				// Each lower wall id maps to the id 32 higher, so 101 becomes 133. Ids 99–103 from
				// lowerWallTiles give 131–135, the same values as topFloorTiles.
				switch(returnTileSetID)
				{
					case 98:
						tileID = 130;
						break;
					case 99:
						tileID = 131;
						break;
					case 100:
						tileID = 132;
						break;
					case 101:
						tileID = 133;
						break;
					case 102:
						tileID = 134;
						break;
					case 103:
						tileID = 135;
						break;
				}
				// This writes into the tile below rather than the current one, and copies the
				// current tile's Wall-layer flipX so the new floor is mirrored the same way as the
				// wall above.
				tileBelow.layers["Floor"].tileSetID = tileID;
				tileBelow.layers["Floor"].flipX = tileGrid[tileRow, tileCol].layers["Wall"].flipX;
			}
		}
		return returnTileSetID;
    }
}
