/*
 * Supplies the castle tile set's ID tables and two placement overrides. InitTileSetMappings fills
 * the base class's arrays with IDs from this sheet. The two override methods look at the tile at
 * row+1 and, when its ID falls in one of these tables, pick an ID 32 lower or a random mid wall;
 * otherwise they defer to the base class.
 */
using UnityEngine;
using Chaos;
using Chaos.ArrayExtensions;
using Chaos.TileMapExtensions;
using System.Linq;

public class CastleBaseTileSet : TileSet
{
    public CastleBaseTileSet(string tileSetMaterialName) : base(tileSetMaterialName)
    { }

    public override void InitTileSetMappings()
    {
        base.InitTileSetMappings();

        this.floorVarChance = 0.33f;
        // 196 is listed twice, so a uniform pick from this array returns it half the time.
        this.floorTiles = new int[] { 196, 196, 227, 228 };
        // Enumerable.Range(start, count) yields count consecutive IDs, here 131 to 138.
        this.topFloorTiles = Enumerable.Range(131, 8).ToArray();
        this.botFloorTiles = Enumerable.Range(323, 8).ToArray();
        this.leftFloorTiles = new int[] { 162, 194, 226, 258, 290 };
        this.rightFloorTiles = new int[] {171, 203, 235, 267, 299};
        this.floorVarTiles = new int[] { 197, 198, 199, 229, 230, 231, 232 };
        // Appends 260–264, 292–296 and 163–170 to the seven listed IDs, for 25 variation tiles.
        this.floorVarTiles = this.floorVarTiles.ToList().Concat(Enumerable.Range(260, 5)).Concat(Enumerable.Range(292, 5)).Concat(Enumerable.Range(163, 8)).ToArray();
        
        this.topLeftFloorTile = 130;

        this.topRightFloorTile = 139;
        this.botLeftFloorTile = 322;
        this.botRightFloorTile = 331;

        this.topLeftCornerFloorTile = 648;
        this.topRightCornerFloorTile = 647;
        this.botLeftCornerFloorTile = 616;
        this.botRightCornerFloorTile = 615;

        this.wallTiles = Enumerable.Range(66, 10).ToArray();
        this.lowerWallTiles = Enumerable.Range(98, 10).ToArray();
        // Same array instance as wallTiles, so a change to one shows in the other.
        this.midWallTiles = this.wallTiles;
        this.topWallTiles = Enumerable.Range(34, 6).ToArray();
        // Each ID 2–7 is 32 below the matching top wall tile 34–39, the offset
        // OverlayTypeToTileSetID applies.
        this.topWallOverlayTiles = Enumerable.Range(2, 6).ToArray();
        this.botWallTiles = Enumerable.Range(354, 6).ToArray();
        this.rightWallTiles = new int[]{44, 76, 108, 140, 172};
        this.leftWallTiles = new int[]{33, 65, 97, 129, 161};

        this.topLeftWallTile = 302;
        this.topRightWallTile = 303;
        this.bottomLeftWallTile = 334;
        this.bottomRightWallTile = 335;

        this.topLeftCornerTile = 1;
        this.topRightCornerTile = 12;
        this.bottomLeftCornerTile = 353;
        this.bottomRightCornerTile = 364;

        this.transparentTile = 1024;
        this.blackTile = 993;

        this.pitTiles = new int[] { 609 };

        // Must come after the blackTile assignment, since the value is copied into the array here.
        this.overlayTiles = new int[] {this.blackTile};

        this.platformTopTiles = Enumerable.Range(418, 3).ToArray();
        this.platformBotTiles = Enumerable.Range(514, 3).ToArray();
        this.platformRightTiles = new int[]{453, 485};
        this.platformLeftTiles = new int[]{449, 481};
        this.platformTopLeftTile = 417;
        this.platformTopRightTile = 421;
        this.platformBotLeftTile = 513;
        this.platformBotRightTile = 517;
        this.platformTopWallTiles = Enumerable.Range(545, 5).ToArray();
        this.platformMidWallTiles = Enumerable.Range(577, 5).ToArray();
        this.platformLowerWallTiles = Enumerable.Range(609, 5).ToArray();
        this.topLeftPlatformFloorTile = 423;
        this.topRightPlatformFloorTile = 424;
        this.botLeftPlatformFloorTile = 455;
        this.botRightPlatformFloorTile = 456;
        this.leftPlatformNorthWallTile = 487;
        this.rightPlatformNorthWallTile = 488;
        this.platformEastWallTile = 551;
        this.platformWestWallTile = 552;
        this.leftPlatformWallTile = 519;
        this.rightPlatformWallTile = 520;
    }

    public override int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, Tile[,] tileMap = null)
    {
        // When the tile below is a wall using a top wall ID, the overlay takes the ID 32 lower,
        // e.g. wall 36 below gives overlay 4; a tile below outside the map or any other case uses
        // the base mapping.
        if (overlay == Tile.OverlayType.TopWall && tileMap.IsValidTile(tileRow + 1, tileCol) && 
            tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Wall &&
            this.topWallTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID))
        {
            return tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID - 32;
        }
        else
        {
            return base.OverlayTypeToTileSetID(overlay, tileRow, tileCol, tileMap);
        }
    }

    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, Tile[,] tileMap)
    {
        // 0 means no castle rule matched; every ID chosen here is at least 66, so a match is never
        // mistaken for the fallback.
        int id = 0;
        if (terrain == Tile.TerrainType.Wall)
        {
            // A wall above a top floor tile takes the floor ID minus 32: floor 133 below gives
            // 101, inside lowerWallTiles 98–107.
            if (tileMap.IsValidTile(tileRow + 1, tileCol) && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor
                && this.topFloorTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID))
            {
                id = tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID - 32;
            }
            else if (tileMap.IsValidTile(tileRow - 1, tileCol) && 
                (tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomLeftWall || tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomRightWall))
            {
                // A wall whose row-1 neighbour carries a bottom-left or bottom-right wall overlay
                // gets a random mid wall tile.
                id = this.midWallTiles.GetRandomValue();
            }
        }
        if (id == 0)
        {
            id = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileMap);
        }
        return id;
    }

}
