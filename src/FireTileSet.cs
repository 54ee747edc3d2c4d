/*
 * Maps the terrain pieces of a castle-style tileset to tile-sheet indices and chooses tile IDs for
 * pit edges. InitTileSetMappings calls the base setup first and then overwrites its arrays and
 * single-tile fields; it also registers one path set, "brokenPath". PitToTileSetIDSubFunction
 * picks a tile from the counts of pit tiles above and below, the pits diagonal to the cell and the
 * cells three rows up.
 */
using System;
using System.Linq;
using Chaos.ArrayExtensions;

public class FireTileSet : CastleBaseTileSet {
    int[] platformPitTransitionTiles;
    int[] pitLeftWallTiles;
    int[] pitRightWallTiles;
    int platformPitTopLeftCornerTile;
    int platformPitTopRightCornerTile;
    int platWallToPitBotLeftCornerTile;
    int platWallToPitBotRightCornerTile;

    public FireTileSet(string tileSetMaterialName) : base(tileSetMaterialName) {

    }

    public override void InitTileSetMappings() {
        base.InitTileSetMappings();
        // Enumerable.Range(start, count) yields consecutive indices; here 163 to 168.
        floorTiles = Enumerable.Range(163, 6).ToArray();
        topFloorTiles = Enumerable.Range(131, 5).ToArray();
        botFloorTiles = floorTiles;
        leftFloorTiles = new int[]{ 162, 194 };
        rightFloorTiles = new int[]{ 171, 203 };
        floorVarChance = 0.02f;
        // Indices 195 to 201 plus three extra variation tiles, used at the 2% chance set on the
        // line above.
        floorVarTiles = Enumerable.Range(195, 7).Concat(new int[]{588,589,621}).ToArray();
        topLeftFloorTile = 130;
        topRightFloorTile = 139;
        botLeftFloorTile = 163;
        botRightFloorTile = 163;
        topLeftCornerFloorTile = 207;
        topRightCornerFloorTile = 206;
        botLeftCornerFloorTile = 175;
        botRightCornerFloorTile = 174;
        wallTiles = Enumerable.Range(67, 4).ToArray();
        lowerWallTiles = Enumerable.Range(99, 4).ToArray();
        midWallTiles = wallTiles;
        topWallTiles = Enumerable.Range(35, 4).ToArray();
        topWallOverlayTiles = Enumerable.Range(2, 5).ToArray();
        // 355 to 359 followed by 355 and 356 again, so those two appear twice in the array.
        botWallTiles = Enumerable.Range(355, 5).Concat(Enumerable.Range(355, 2)).ToArray();
        // The right and left wall lists repeat their first two indices in the same way, giving 6
        // entries each.
        rightWallTiles = new int[]{ 108, 108, 140, 140, 172, 204 };
        leftWallTiles = new int[]{ 97, 97, 129, 129, 161, 193 };
        blackTile = 993;
        pitTiles = new int[]{ 705 };
        platformTopTiles = Enumerable.Range(418, 3).ToArray();
        platformBotTiles = Enumerable.Range(514, 3).ToArray();
        platformRightTiles = new int[]{ 453, 485 };
        platformLeftTiles = new int[]{ 449, 481 };
        platformTopLeftTile = 417;
        platformTopRightTile = 421;
        platformBotLeftTile = 513;
        platformBotRightTile = 517;
        platformTopWallTiles = Enumerable.Range(546, 3).ToArray();
        platformMidWallTiles = Enumerable.Range(578, 3).ToArray();
        platformLowerWallTiles = Enumerable.Range(610, 3).ToArray();

        topLeftPlatformFloorTile = 423;
        topRightPlatformFloorTile = 424;
        botLeftPlatformFloorTile = 455;
        botRightPlatformFloorTile = 456;
        leftPlatformNorthWallTile = 487;
        rightPlatformNorthWallTile = 488;
        platformEastWallTile = 551;
        platformWestWallTile = 552;
        leftPlatformWallTile = 519;
        rightPlatformWallTile = 520;

        // This is the same array object as platformTopWallTiles, so changing an element changes
        // both.
        platformWallTransitionTiles = platformTopWallTiles;
        platformPitTransitionTiles = Enumerable.Range(642, 3).ToArray();

        pitLeftWallTiles = new int[]{ 550, 582, 614 };
        pitRightWallTiles = new int[]{ 422, 454, 486 };
        platformPitTopLeftCornerTile = 674;
        platformPitTopRightCornerTile = 675;
        platWallToPitBotLeftCornerTile = 708;
        platWallToPitBotRightCornerTile = 709;
        
        PathTileSet path;
        path = new PathTileSet(10, "brokenPath", Tile.TerrainMaterial.None);
        path.maxTileCount = 40;
        path.minTileCount = 6;
        path.newPathSpawnChance = 0.01f;
        path.minPathDist = 8;
        // 430 to 432, 462 to 464 and 494 to 496, plus 462 three more times; index 462 makes up 4
        // of the 12 entries.
        path.pathTiles = Enumerable.Range(430, 3).Concat(Enumerable.Range(462, 3).Concat(Enumerable.Range(494, 3))).Concat(new int[]{ 462,462,462 }).ToArray();
        path.topPathTiles = Enumerable.Range(398, 3).ToArray();
        path.botPathTiles = Enumerable.Range(526, 3).ToArray();
        path.leftPathTiles = new int[]{ 429, 461, 493 };
        path.rightPathTiles = new int[]{ 433, 465, 497 };
        path.botRightPathTile = new int[]{ 529 };
        path.botLeftPathTile = new int[]{ 525 };
        path.topRightPathTile = new int[]{ 401 };
        path.topLeftPathTile = new int[]{ 397 };
        path.botRightCornerPathTile = 491;
        path.botLeftCornerPathTile = 492;
        path.topRightCornerPathTile = 523;
        path.topLeftCornerPathTile = 524;
        // Stored under its name, which replaces any entry with the same name left by the base
        // mappings.
        pathTileSets[path.name] = path;
    }

    public override int PitToTileSetIDSubFunction(TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove = 0, int pitTilesBelow = 0) {
        // A cell with no pit tiles above or below gets a plain platform top-wall tile.
        if(pitTilesAbove == 0 && pitTilesBelow == 0) {
            return platformTopWallTiles.GetRandomValue();
        }
        // Flags marking which neighbors of this cell are pits; used below to rule out corner
        // tiles.
        MapOrdinalDirections teraDiagDirections = TileSet.CheckAdjacentTiles(tileRow, tileCol, tileGrid, t => t.terrain == Tile.TerrainType.Pit);
        // A count of 0, 1 or 2 pits above picks the top, mid or lower wall band. Counts of 3 and
        // above, and any other value, fall to the default branch.
        switch(pitTilesAbove) {
            case 0:
                if(AdjTileTest.WallNorth.Test(tileGrid, tileRow, tileCol)) {
                    return platformWallTransitionTiles.GetRandomValue();
                } else {
                    return platformTopWallTiles.GetRandomValue();
                }
            case 1:
                return platformMidWallTiles.GetRandomValue();
            case 2:
                return platformLowerWallTiles.GetRandomValue();
            default: {}
                MapOrdinalDirections northPitTestDirections = MapOrdinalDirections.None;
                if(tileGrid.IsValidTile(tileRow - 1, tileCol)) {
                    northPitTestDirections = TileSet.CheckAdjacentTiles(tileRow - 1, tileCol, tileGrid, t => t.terrain == Tile.TerrainType.Pit);
                }
                // Each flag is true when the cell above has no pit on that side or on that side's
                // northern diagonal.
                bool northIsAdjacent = !northPitTestDirections.HasFlag(MapOrdinalDirections.East) &&
                                        !northPitTestDirections.HasFlag(MapOrdinalDirections.NorthEast);
                bool northWestIsAdjacent = !northPitTestDirections.HasFlag(MapOrdinalDirections.West) && 
                                            !northPitTestDirections.HasFlag(MapOrdinalDirections.NorthWest);

                // Exactly 3 pits above is the first pit row beneath the wall. It becomes a top
                // corner when that side is free of pits both above and beside the cell.
                if(pitTilesAbove == 3) {
                    if(northIsAdjacent && !teraDiagDirections.HasFlag(MapOrdinalDirections.East)) {
                        return platformPitTopRightCornerTile;
                    } else if(northWestIsAdjacent && !teraDiagDirections.HasFlag(MapOrdinalDirections.West)) {
                        return platformPitTopLeftCornerTile;
                    } else {
                        return platformPitTransitionTiles.GetRandomValue();
                    }
                } else {
                    // Each side counts as solid when the diagonal cell three rows up is floor or
                    // carries any overlay; the west side is checked first.
                    bool eastFloorTest = tileGrid.IsValidTile(tileRow - 3, tileCol + 1) && (tileGrid[tileRow - 3, tileCol + 1].terrain == Tile.TerrainType.Floor || tileGrid[tileRow - 3, tileCol + 1].overlay != Tile.OverlayType.None);
                    bool westFloorTest = tileGrid.IsValidTile(tileRow - 3, tileCol - 1) && (tileGrid[tileRow - 3, tileCol - 1].terrain == Tile.TerrainType.Floor || tileGrid[tileRow - 3, tileCol - 1].overlay != Tile.OverlayType.None);

                    if(westFloorTest) {
                        return pitLeftWallTiles.GetRandomValue();
                    } else if(eastFloorTest) {
                        return pitRightWallTiles.GetRandomValue();
                    } else {
                        // CountTilesInDir counts pit tiles going north in each neighboring column.
                        int pitTilesToLeft = tileGrid.CountTilesInDir(tileRow, tileCol - 1, (t) => t.terrain == Tile.TerrainType.Pit, MapOrdinalDirections.North, includeOrigTile: false, countDownTo:40);
                        int pitTilesToRight = tileGrid.CountTilesInDir(tileRow, tileCol + 1, (t) => t.terrain == Tile.TerrainType.Pit, MapOrdinalDirections.North, includeOrigTile: false, countDownTo:40);

                        // For example, 5 pits above and a count of 4 to the right gives the
                        // bottom-left corner. The right-hand test runs first, so a count of 4 on
                        // both sides also gives the left corner.
                        if(pitTilesAbove > 3 && pitTilesToRight == 4) {
                            return platWallToPitBotLeftCornerTile;
                        } else if(pitTilesAbove > 3 && pitTilesToLeft == 4) {
                            return platWallToPitBotRightCornerTile;
                        } else {
                            return pitTiles.GetRandomValue();
                        }
                    }
                }
        }
    }
}
