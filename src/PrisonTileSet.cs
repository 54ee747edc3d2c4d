/*
 * Fills the inherited TileSet tables with fixed tile IDs for one material, and overrides two ID
 * lookups so wall tiles are patched from their neighbours. InitTileSetMappings only assigns
 * inherited fields. The two overrides look at the tile at row+1 or row-1 and either derive an ID
 * from that neighbour's stored layer ID or fall back to the base TileSet lookup. They read IDs
 * already stored in the map's "Wall" and "Floor" layers, so the patches only take effect once
 * those neighbours have IDs.
 */
using System.Linq;
using Chaos;
using Chaos.ArrayExtensions;
using Chaos.TileMapExtensions;

public class PrisonTileSet : TileSet
{
	public PrisonTileSet(string tileSetMaterialName) : base(tileSetMaterialName) {}

	public override void InitTileSetMappings()
	{
		floorVarChance		= 0.33f;
		// 196 is listed twice, so a uniform pick from this array returns it half the time and 227
		// or 228 a quarter each.
		floorTiles			= new int[] { 196, 196, 227, 228 };
		topFloorTiles		= Enumerable.Range(131, 8).ToArray();
		botFloorTiles		= Enumerable.Range(323, 8).ToArray();
		leftFloorTiles		= new int[] { 162, 194, 226, 258, 290 };
		rightFloorTiles		= new int[] { 171, 203, 235, 267, 299 };
		floorVarTiles		= new int[] { 197, 198, 199, 229, 230, 231, 232 };
		// Appends 260–264, 292–296 and 163–170 to the seven listed IDs, giving 25 variation tiles
		// in all.
		floorVarTiles		= floorVarTiles
							 .ToList()
							 .Concat(Enumerable.Range(260, 5))
							 .Concat(Enumerable.Range(292, 5))
							 .Concat(Enumerable.Range(163, 8))
							 .ToArray();
		topLeftFloorTile	= 130;
		topRightFloorTile	= 139;
		botLeftFloorTile	= 322;
		botRightFloorTile	= 331;

		topLeftCornerFloorTile  = 648;
		topRightCornerFloorTile = 647;
		botLeftCornerFloorTile  = 616;
		botRightCornerFloorTile = 615;

		wallTiles			= Enumerable.Range(66, 10).ToArray();
		lowerWallTiles		= Enumerable.Range(98, 10).ToArray();
		// This assigns the same array object, not a copy, so writing an element through either
		// field changes both.
		midWallTiles		= wallTiles;
		topWallTiles		= Enumerable.Range(34, 6).ToArray();
		topWallOverlayTiles = Enumerable.Range(2, 6).ToArray();
		botWallTiles		= Enumerable.Range(354, 6).ToArray();
		rightWallTiles		= new int[] { 44, 76, 108, 140, 172 };
		leftWallTiles		= new int[] { 33, 65, 97, 129, 161 };
		topLeftWallTile		= 302;
		topRightWallTile	= 303;
		bottomLeftWallTile	= 334;
		bottomRightWallTile	= 335;

		topLeftCornerTile		= 1;
		topRightCornerTile		= 12;
		bottomLeftCornerTile	= 353;
		bottomRightCornerTile	= 364;

		// overlays
		transparentTile	= 1024;
		blackTile		= 993;

		pitTiles = new int[] { 609 };
		// blackTile must already be assigned above, because the array takes its value at this
		// point.
		overlayTiles = new int[] { blackTile };

		// platform tiles
		platformTopTiles		= Enumerable.Range(418, 3).ToArray();
		platformBotTiles		= Enumerable.Range(514, 3).ToArray();
		platformRightTiles		= new int[] { 453, 485 };
		platformLeftTiles		= new int[] { 449, 481 };
		platformTopLeftTile		= 417;
		platformTopRightTile	= 421;
		platformBotLeftTile		= 513;
		platformBotRightTile	= 517;

		platformTopWallTiles	= Enumerable.Range(545, 5).ToArray();
		platformMidWallTiles	= Enumerable.Range(577, 5).ToArray();
		platformLowerWallTiles	= Enumerable.Range(609, 5).ToArray();

		topLeftPlatformFloorTile	= 423;
		topRightPlatformFloorTile	= 424;
		botLeftPlatformFloorTile	= 455;
		botRightPlatformFloorTile	= 456;

		leftPlatformNorthWallTile	= 487;
		rightPlatformNorthWallTile	= 488;
		platformEastWallTile		= 551;
		platformWestWallTile		= 552;
		leftPlatformWallTile		= 519;
		rightPlatformWallTile		= 520;
	}

	/////////////////////////////
	// get material tile number
	public override int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, Tile[,] tileMap = null)
	{
		// wall violates overlay rule. change overlay to be underneath the wall above
		if (overlay == Tile.OverlayType.TopWall && tileMap.IsValidTile(tileRow + 1, tileCol) && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Wall && topWallTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID))
		{
			// Derives the overlay from the wall ID stored at row+1. For example, wall ID 36 gives
			// 4; the whole topWallTiles range 34–39 maps onto 2–7, the same IDs as
			// topWallOverlayTiles.
			return tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID - 32;
		}

		return base.OverlayTypeToTileSetID(overlay, tileRow, tileCol, tileMap);
	}

	/////////////////////////////
	/// Get material tile number
	///
	public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, Tile[,] tileMap)
	{
		// Zero acts as "no fix applied". Neither fix can produce zero, because the results fall
		// within 99–106 or 66–75.
		int tileSetID = 0;

		// 2nd pass: fix top wall tiles
		if (terrain == Tile.TerrainType.Wall)
		{
			// pits can force invalid top wall tiles to be chosen during generation. fix them here
			if (tileMap.IsValidTile(tileRow + 1, tileCol) && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor && topFloorTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID))
			{
				// Derives the wall ID from the floor ID stored at row+1. For example,
				// topFloorTiles 131–138 map onto 99–106, all inside lowerWallTiles (98–107).
				tileSetID = tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID - 32;
			}
			// fix lower-most wall section below bottom corner wall overlays
			else if ( tileMap.IsValidTile(tileRow - 1, tileCol) && ( tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomLeftWall || tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomRightWall ) )
			{
				// Picks one of the ten mid wall IDs (66–75) at random, so repeated calls can
				// return different tiles.
				tileSetID = midWallTiles.GetRandomValue();
			}
		}

		// 1st pass - if previous work doesn't apply, get tile set id by tile terrain
		if (tileSetID == 0)
		{
			// This branch covers non-wall terrain and any wall tile that neither neighbour check
			// matched.
			tileSetID = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileMap);
		}

		return tileSetID;
	}
}
