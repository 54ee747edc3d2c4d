/*
 * Grows floor paths two tiles wide across a TileGrid, changing its tiles in place.
 * GenerateOrganicPaths scans every tile row by row and draws a weighted PathTileSet for each
 * candidate. A candidate needs a clear 2x2 seed square; that square is painted and its top-left
 * corner is handed to CarveNewPath. CarveNewPath recursively adds pairs of tiles, each pair
 * closing a 2x2 block with the current tile and one existing path neighbour. Paths under the set's
 * minTileCount are painted back out, and the kept ones go once, after the scan, to SetFloorTypes.
 * Grid positions are (row, col), stored in Vector2.x and Vector2.y.
 */
using Chaos;
using Chaos.ArrayExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrganicPathGenerator
{
    /// <summary>
    /// Offsets are (row delta, col delta), so North lowers the row, East raises the column and None
    /// maps to zero. CarveNewPath adds them to (row, col) to find neighbour tiles.
    /// </summary>
    public static Dictionary<MapOrdinalDirections, Vector2> dirToOffset = new Dictionary<MapOrdinalDirections, Vector2>
    {
        { MapOrdinalDirections.None, new Vector2(0, 0) },
        { MapOrdinalDirections.North, new Vector2(-1, 0) },
        { MapOrdinalDirections.NorthWest, new Vector2(-1, -1) },
        { MapOrdinalDirections.NorthEast, new Vector2(-1, 1) },
        { MapOrdinalDirections.West, new Vector2(0, -1) },
        { MapOrdinalDirections.East, new Vector2(0, 1) },
        { MapOrdinalDirections.South, new Vector2(1, 0) },
        { MapOrdinalDirections.SouthWest, new Vector2(1, -1) },
        { MapOrdinalDirections.SouthEast, new Vector2(1, 1) },
    };
    /// <summary>
    /// The eight single directions without None, used to test flags one at a time and to count
    /// neighbour bits.
    /// </summary>
    public static MapOrdinalDirections[] allOrdinalDirs = new MapOrdinalDirections[] { MapOrdinalDirections.North, MapOrdinalDirections.NorthWest, MapOrdinalDirections.NorthEast, MapOrdinalDirections.West, MapOrdinalDirections.East, MapOrdinalDirections.South, MapOrdinalDirections.SouthWest, MapOrdinalDirections.SouthEast };
    /// <summary>
    /// Created on the first GenerateOrganicPaths call and emptied at the start of every later one.
    /// </summary>
    public static List<Vector2> visitedNodes;
    public static int floorTileID = 808;
    public static int overlayTileID = 993;

    /// <summary>
    /// Entry point that changes the grid's tiles and returns nothing. It does nothing when the tile
    /// set has no path tile sets.
    /// </summary>
    public static void GenerateOrganicPaths(TileGrid tileGrid, TileSet tileSet)
    {
        // Reused buffer for the path being grown. It is cleared before each seed, so kept paths
        // are copied out with ToArray.
        List<Vector2> path = new List<Vector2>();
        // Tiles of every path kept so far, used both for the minPathDist spacing test and for the
        // final SetFloorTypes pass. Paths that are painted back out never enter it.
        List<Vector2[]> currentPaths = new List<Vector2[]>();

        if (tileSet.pathTileSets == null || tileSet.pathTileSets.Keys.Count == 0)
            return;

        // Each candidate tile draws its own PathTileSet from this, so seeds near each other can
        // use different sets.
        WeightedRandomizer pathTileSetRandomizer = new WeightedRandomizer();

        foreach (PathTileSet pts in tileSet.pathTileSets.Values)
        {
            pathTileSetRandomizer.Add(pts);
        }

        if (visitedNodes == null)
            visitedNodes = new List<Vector2>();
        else
            visitedNodes.Clear();

        int numRows = tileGrid.RowCount;
        int numCols = tileGrid.ColCount;
        for (int row = 0; row < numRows; row++)
        {
            for (int col = 0; col < numCols; col++)
            {
                Tile tile = tileGrid[row, col];
                // The top-left tile of a seed must be plain floor: not null, not already path, no
                // obstacle and nothing in any of the three floor doodad layers.
                if (tile == null)
                    continue;
                if (tile.terrain != Tile.TerrainType.Floor)
                    continue;
                if (tile.path != Tile.FloorType.None)
                    continue;
                if (tile.obstacle)
                    continue;
                if (tile.layers["FloorDoodad"].hasDoodad || tile.layers["FloorDoodad2"].hasDoodad || tile.layers["FloorDoodad3"].hasDoodad)
                    continue;

                // The set is drawn before the spawn roll, so the drawn set's newPathSpawnChance
                // decides. With Random.value in [0,1], a chance of 0.05 lets about one eligible
                // tile in twenty go on.
                PathTileSet curPathTileSet = (PathTileSet)pathTileSetRandomizer.weightedItems[pathTileSetRandomizer.GetRandomGroupID()];
                if (UnityEngine.Random.value > curPathTileSet.newPathSpawnChance)
                    continue;

                bool adjTooCloseToExistingPath = false;
                // Uses Euclidean distance in tiles from this seed to every tile of every kept
                // path. For example, with minPathDist 6, a seed at (10,10) is skipped if a kept
                // tile lies at (14,13), which is 5 away.
                if (curPathTileSet.minPathDist > 0)
                {
                    for (int i = 0; i < currentPaths.Count; i++)
                    {
                        for (int j = 0; j < currentPaths[i].Length; j++)
                        {
                            if (Vector2.Distance(new Vector2(row, col), currentPaths[i][j]) < curPathTileSet.minPathDist)
                            {
                                adjTooCloseToExistingPath = true;
                                break;
                            }
                        }
                        if (adjTooCloseToExistingPath)
                            break;
                    }
                }
                if (adjTooCloseToExistingPath)
                    continue;

                // Checks the 2x2 square (row,col), (row,col+1), (row+1,col), (row+1,col+1). Any
                // failed test on any of the four tiles rejects the seed.
                bool squareNotClear = false;

                for (int squareNum = 0; squareNum < 2; squareNum++)
                {
                    // Carries the inner loop's break out of the outer loop.
                    if (squareNotClear)
                        break;
                    for (int squareNumVertical = 0; squareNumVertical < 2; squareNumVertical++)
                    {
                        Tile sampleTile = tileGrid[row + squareNum, col + squareNumVertical];

                        if (sampleTile.obstacle || sampleTile.terrain != Tile.TerrainType.Floor || sampleTile.path != Tile.FloorType.None)
                        {
                            squareNotClear = true;
                            break;
                        }
                        if (sampleTile.layers["FloorDoodad"].hasDoodad || sampleTile.layers["FloorDoodad2"].hasDoodad || sampleTile.layers["FloorDoodad3"].hasDoodad)
                        {
                            squareNotClear = true;
                            break;
                        }
                        // A doodad on any of the eight neighbours of a square tile rejects it,
                        // which keeps a one-tile margin around doodads.
                        MapOrdinalDirections sample_dirWithAdjDoodad = TileSet.CheckAdjacentTiles(row + squareNum, col + squareNumVertical, tileGrid, t => t.layers["FloorDoodad"].hasDoodad || t.layers["FloorDoodad2"].hasDoodad || t.layers["FloorDoodad3"].hasDoodad, false);
                        if (sample_dirWithAdjDoodad != MapOrdinalDirections.None)
                        {
                            squareNotClear = true;
                            break;
                        }

                        MapOrdinalDirections sample_terrainDir = TileSet.GetAdjacentTerrainDirs(row + squareNum, col + squareNumVertical, tileGrid, Tile.TerrainType.Floor);
                        MapOrdinalDirections sample_dirsWithPath =
                        TileSet.CheckAdjacentTiles(row + squareNum, col + squareNumVertical, tileGrid
                            , t => t.path != Tile.FloorType.None
                            , false);
                        // Neighbouring path tiles of the same set are allowed, but touching a path
                        // of a different set rejects the seed.
                        MapOrdinalDirections sample_dirsWithDifferentPath = TileSet.CheckAdjacentTiles(row + squareNum, col + squareNumVertical, tileGrid, t => t.path != Tile.FloorType.None && t.pathTileSetID != curPathTileSet.name, false);
                        if (sample_dirsWithDifferentPath != MapOrdinalDirections.None)
                        {
                            squareNotClear = true;
                            break;
                        }
                        MapOrdinalDirections sample_dirsClearOfObstacles = TileSet.CheckAdjacentTiles(row + squareNum, col + squareNumVertical, tileGrid, t => !t.obstacle && t.terrain != Tile.TerrainType.Pit, false);
                        // Every neighbour must have no obstacle and no Pit terrain; anything short
                        // of the full Everything mask rejects the seed.
                        if (sample_dirsClearOfObstacles != MapOrdinalDirections.Everything)
                        {
                            squareNotClear = true;
                            break;
                        }

                        // The same NoPitSurround2 test that CarveNewPath later applies to each
                        // candidate neighbour.
                        if (!AdjTileTest.NoPitSurround2.Test(tileGrid, row + squareNum, col + squareNumVertical, 0, 0, 0, 0))
                        {
                            squareNotClear = true;
                            break;
                        }
                        // On the top-left tile, existing path must cover North and NorthEast
                        // together or neither, and likewise West and SouthWest. A path touching
                        // only one tile of either pair rejects the seed.
                        if (squareNum == 0 && squareNumVertical == 0)
                        {
                            if (sample_dirsWithPath.HasFlag(MapOrdinalDirections.North) ^ sample_dirsWithPath.HasFlag(MapOrdinalDirections.NorthEast) || sample_dirsWithPath.HasFlag(MapOrdinalDirections.West) ^ sample_dirsWithPath.HasFlag(MapOrdinalDirections.SouthWest))
                            {
                                squareNotClear = true;
                                break;
                            }
                        }
                        // On the bottom-right tile, the same together-or-neither rule applies to
                        // South with SouthWest and to East with NorthEast.
                        if (squareNum == 1 && squareNumVertical == 1)
                        {
                            if (sample_dirsWithPath.HasFlag(MapOrdinalDirections.South) ^ sample_dirsWithPath.HasFlag(MapOrdinalDirections.SouthWest) || sample_dirsWithPath.HasFlag(MapOrdinalDirections.East) ^ sample_dirsWithPath.HasFlag(MapOrdinalDirections.NorthEast))
                            {
                                squareNotClear = true;
                                break;
                            }
                        }
                    }
                }
                if (squareNotClear)
                    continue;


                // From here on the seed is accepted. It is painted before carving because
                // CarveNewPath only grows from tiles whose path is already set.
                path.Clear();

                for (int squareNum = 0; squareNum < 2; squareNum++)
                {
                    for (int squareNumVertical = 0; squareNumVertical < 2; squareNumVertical++)
                    {
                        Tile seedTile = tileGrid[row + squareNum, col + squareNumVertical];
                        seedTile.path = Tile.FloorType.Center;
                        seedTile.terrainMaterial = curPathTileSet.terrainMaterial;
                        seedTile.pathTileSetID = curPathTileSet.name;
                        // Seed tiles count toward minTileCount and maxTileCount, so every path
                        // starts at 4 tiles.
                        path.Add(new Vector2(row + squareNum, col + squareNumVertical));
                    }
                }


                Vector2 seedLocation = new Vector2(row, col);
                // Carving starts at the top-left seed tile. seedLocation stays fixed through the
                // recursion as the centre used for maxDistFromSeed.
                CarveNewPath(tileGrid, row, col, path, curPathTileSet, seedLocation);

                // A minTileCount of 0 turns the minimum off. For example, with minTileCount 10, a
                // path that carved only two pairs has 4 + 4 = 8 tiles and is painted back out.
                if (curPathTileSet.minTileCount == 0 || path.Count >= curPathTileSet.minTileCount)
                {
                    // ToArray takes a copy because path is cleared and refilled for the next seed.
                    currentPaths.Add(path.ToArray());
                }
                else
                {
                    // Each tile is reset to no path, Stone material and an empty set ID, whatever
                    // it held before painting, so later seeds may use these tiles again.
                    for (int i = 0; i < path.Count; i++)
                    {
                        int pathX = (int)path[i].x;
                        int pathY = (int)path[i].y;
                        tileGrid[pathX, pathY].path = Tile.FloorType.None;
                        tileGrid[pathX, pathY].terrainMaterial = Tile.TerrainMaterial.Stone;
                        tileGrid[pathX, pathY].pathTileSetID = "";
                    }
                }

            }
        }

        // Runs once after the scan, so floor types are chosen with all kept paths in place.
        SetFloorTypes(tileGrid, tileSet, currentPaths);
    }

    /// <summary>
    /// Extends the path around (row, col) by one pair of tiles per call, appending to pathTileList,
    /// which the caller and every nested call share. Each call that adds a pair recurses into all
    /// eight neighbours of (row, col). Calls on non-path tiles return at once, so growth spreads
    /// only through painted tiles.
    /// </summary>
    public static void CarveNewPath(TileGrid tileGrid, int row, int col, List<Vector2> pathTileList, PathTileSet curPathTileSet, Vector2 seedLocation)
    {
        // The cap is checked before adding, and tiles are added in pairs, so a list at
        // maxTileCount - 1 can end at maxTileCount + 1. Recursion only follows a successful add,
        // so the cap also bounds its depth.
        if (pathTileList.Count >= curPathTileSet.maxTileCount)
            return;
        if (tileGrid[row, col] == null)
            return;
        Tile seedTile = tileGrid[row, col];

        if (seedTile.terrain != Tile.TerrainType.Floor)
            return;
        // Growth only proceeds from tiles already painted as path, such as the seed square or a
        // pair added by an outer call.
        if (seedTile.path == Tile.FloorType.None)
            return;
        if (seedTile.obstacle)
            return;
        if (seedTile.layers["FloorDoodad"].hasDoodad || seedTile.layers["FloorDoodad2"].hasDoodad || seedTile.layers["FloorDoodad3"].hasDoodad)
            return;
        MapOrdinalDirections dirWithAdjDoodad = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.layers["FloorDoodad"].hasDoodad || t.layers["FloorDoodad2"].hasDoodad || t.layers["FloorDoodad3"].hasDoodad, false);
        if (dirWithAdjDoodad != MapOrdinalDirections.None)
            return;

        // The current tile must have floor in all eight directions.
        MapOrdinalDirections dirWithFloor = TileSet.GetAdjacentTerrainDirs(row, col, tileGrid, Tile.TerrainType.Floor);
        if (dirWithFloor != MapOrdinalDirections.Everything)
            return;

        // A tile at or beyond maxDistFromSeed from the seed's top-left corner stops growth. For
        // example, with 5, (row+3, col+4) is exactly 5 away and stops.
        if (Vector2.Distance(new Vector2(row, col), seedLocation) >= curPathTileSet.maxDistFromSeed)
            return;
        // Starts from every direction and removes those that already hold a path or an obstacle,
        // leaving candidate directions for new tiles.
        MapOrdinalDirections dirWithoutPath = MapOrdinalDirections.Everything;
        // dirWithPath is also kept for the pair filter below, which needs to know which cardinal
        // neighbours are already path.
        MapOrdinalDirections dirWithPath = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.path != Tile.FloorType.None, false);
        dirWithoutPath &= ~dirWithPath;

        MapOrdinalDirections dirWithObstacle = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.obstacle, false);
        dirWithoutPath &= ~dirWithObstacle;

        // A candidate neighbour is also dropped if it does not have floor on all sides itself or
        // if it fails NoPitSurround2.
        foreach (MapOrdinalDirections ordinalDir in allOrdinalDirs)
        {
            if (dirWithoutPath.HasFlag(ordinalDir))
            {
                Vector2 offset = dirToOffset[ordinalDir];
                int xIndex = (int)(row + offset.x);
                int yIndex = (int)(col + offset.y);

                dirWithFloor = TileSet.GetAdjacentTerrainDirs(xIndex, yIndex, tileGrid, Tile.TerrainType.Floor);
                if (dirWithFloor != MapOrdinalDirections.Everything)
                {
                    dirWithoutPath &= ~ordinalDir;
                    continue;
                }

                bool noRoom = !AdjTileTest.NoPitSurround2.Test(tileGrid, xIndex, yIndex, 0, 0, 0, 0);
                if (noRoom)
                {
                    dirWithoutPath &= ~ordinalDir;
                    continue;
                }
            }
        }


        // Each pair is a cardinal direction plus a diagonal beside it, both still free. There are
        // at most eight pairs: North or South with either diagonal on its side, and East or West
        // likewise.
        List<Tuple<MapOrdinalDirections, MapOrdinalDirections>> dirPairSetList = new List<Tuple<MapOrdinalDirections, MapOrdinalDirections>>();

        if (dirWithoutPath.HasFlag(MapOrdinalDirections.North))
        {
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.NorthWest))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.North, MapOrdinalDirections.NorthWest));
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.NorthEast))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.North, MapOrdinalDirections.NorthEast));
        }
        if (dirWithoutPath.HasFlag(MapOrdinalDirections.South))
        {
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.SouthWest))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.South, MapOrdinalDirections.SouthWest));
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.SouthEast))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.South, MapOrdinalDirections.SouthEast));
        }
        if (dirWithoutPath.HasFlag(MapOrdinalDirections.East))
        {
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.NorthEast))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.East, MapOrdinalDirections.NorthEast));
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.SouthEast))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.East, MapOrdinalDirections.SouthEast));
        }
        if (dirWithoutPath.HasFlag(MapOrdinalDirections.West))
        {
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.NorthWest))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.West, MapOrdinalDirections.NorthWest));
            if (dirWithoutPath.HasFlag(MapOrdinalDirections.SouthWest))
                dirPairSetList.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.West, MapOrdinalDirections.SouthWest));
        }


        // A pair is kept only when the cardinal neighbour on the diagonal's side is already path,
        // so the new pair closes a 2x2 block. For example, (North, NorthEast) needs East as path:
        // current (r,c) and (r,c+1) plus new (r-1,c) and (r-1,c+1) form a square.
        List<Tuple<MapOrdinalDirections, MapOrdinalDirections>> dirPairSetListToRemove = new List<Tuple<MapOrdinalDirections, MapOrdinalDirections>>();
        foreach (Tuple<MapOrdinalDirections, MapOrdinalDirections> dirPairSet in dirPairSetList)
        {
            if (dirPairSet.First == MapOrdinalDirections.North || dirPairSet.First == MapOrdinalDirections.South)
            {
                if (((dirPairSet.Second == MapOrdinalDirections.NorthEast || dirPairSet.Second == MapOrdinalDirections.SouthEast) && !dirWithPath.HasFlag(MapOrdinalDirections.East))
                    || ((dirPairSet.Second == MapOrdinalDirections.NorthWest || dirPairSet.Second == MapOrdinalDirections.SouthWest) && !dirWithPath.HasFlag(MapOrdinalDirections.West)))
                {
                    dirPairSetListToRemove.Add(dirPairSet);
                    continue;
                }
            }
            else if (dirPairSet.First == MapOrdinalDirections.East || dirPairSet.First == MapOrdinalDirections.West)
            {
                if (((dirPairSet.Second == MapOrdinalDirections.NorthEast || dirPairSet.Second == MapOrdinalDirections.NorthWest) && !dirWithPath.HasFlag(MapOrdinalDirections.North))
                    || ((dirPairSet.Second == MapOrdinalDirections.SouthEast || dirPairSet.Second == MapOrdinalDirections.SouthWest) && !dirWithPath.HasFlag(MapOrdinalDirections.South)))
                {
                    dirPairSetListToRemove.Add(dirPairSet);
                    continue;
                }
            }
        }

        // Removal waits until after the loop because a List cannot be changed while it is being
        // enumerated.
        foreach (Tuple<MapOrdinalDirections, MapOrdinalDirections> tupleToRemove in dirPairSetListToRemove)
        {
            dirPairSetList.Remove(tupleToRemove);
        }

        // With no free pair that has a path partner, this tile cannot grow.
        if (dirPairSetList.Count == 0)
            return;

        // GetRandomValue from Chaos.ArrayExtensions picks one of the remaining pairs from an array
        // copy.
        Tuple<MapOrdinalDirections, MapOrdinalDirections> dirPairSelected = dirPairSetList.ToArray().GetRandomValue();

        // Index 1 is the cardinal tile and index 2 the diagonal one.
        int xIndex1 = (int)(row + dirToOffset[dirPairSelected.First].x);
        int yIndex1 = (int)(col + dirToOffset[dirPairSelected.First].y);
        int xIndex2 = (int)(row + dirToOffset[dirPairSelected.Second].x);
        int yIndex2 = (int)(col + dirToOffset[dirPairSelected.Second].y);

        // The path neighbours of each new tile, read before either tile is painted.
        MapOrdinalDirections pathAtDir1 = TileSet.CheckAdjacentTiles(xIndex1, yIndex1, tileGrid, t => t.path != Tile.FloorType.None, false);
        MapOrdinalDirections pathAtDir2 = TileSet.CheckAdjacentTiles(xIndex2, yIndex2, tileGrid, t => t.path != Tile.FloorType.None, false);

        // Sums path neighbours over both new tiles, from 0 to 16. For example, growing North from
        // the top-left of a lone 2x2 seed gives 2 + 2 = 4, since each new tile touches the current
        // tile and its East partner.
        int numOfAdjPaths = 0;

        foreach (MapOrdinalDirections ordinalDir in allOrdinalDirs)
        {
            if (pathAtDir1.HasFlag(ordinalDir))
                numOfAdjPaths++;
        }
        foreach (MapOrdinalDirections ordinalDir in allOrdinalDirs)
        {
            if (pathAtDir2.HasFlag(ordinalDir))
                numOfAdjPaths++;
        }


        // Taken before the checks below; these tiles are painted only if every check and the
        // random roll pass.
        Tile[] newTileList = new Tile[2] { tileGrid[xIndex1, yIndex1], tileGrid[xIndex2, yIndex2] };

        // A pair touching any path of another set is refused, so sets stay apart.
        MapOrdinalDirections dirWithDifferentPath1 = TileSet.CheckAdjacentTiles(xIndex1, yIndex1, tileGrid, t => t.path != Tile.FloorType.None && t.pathTileSetID != curPathTileSet.name, false);
        if (dirWithDifferentPath1 != MapOrdinalDirections.None)
            return;

        MapOrdinalDirections dirWithDifferentPath2 = TileSet.CheckAdjacentTiles(xIndex2, yIndex2, tileGrid, t => t.path != Tile.FloorType.None && t.pathTileSetID != curPathTileSet.name, false);
        if (dirWithDifferentPath2 != MapOrdinalDirections.None)
            return;
        //Allowing for clean corners
        if (dirPairSelected.First == MapOrdinalDirections.North)
        {
            // For a North pair both new tiles sit in the row above. If exactly one of them has
            // path directly North, the pair is refused, so a path above is met along its full
            // width or not at all.
            if (pathAtDir1.HasFlag(MapOrdinalDirections.North) ^ pathAtDir2.HasFlag(MapOrdinalDirections.North))
                return;
            // toCheck1 becomes the western tile (smaller column) and toCheck2 the eastern one,
            // whichever of them is the cardinal tile.
            MapOrdinalDirections toCheck1 = pathAtDir1;
            MapOrdinalDirections toCheck2 = pathAtDir2;
            if (yIndex2 < yIndex1)
            {
                toCheck1 = pathAtDir2;
                toCheck2 = pathAtDir1;
            }
            // A side path must also cover the tile toward the current row. West without SouthWest
            // on the western tile, or East without SouthEast on the eastern tile, refuses the
            // pair.
            if ((toCheck1.HasFlag(MapOrdinalDirections.West) && !toCheck1.HasFlag(MapOrdinalDirections.SouthWest)) || (toCheck2.HasFlag(MapOrdinalDirections.East) && !toCheck2.HasFlag(MapOrdinalDirections.SouthEast)))
                return;
        }
        else if (dirPairSelected.First == MapOrdinalDirections.South)
        {
            // Mirror of the North case for the row below, checking NorthWest and NorthEast
            // instead.
            if (pathAtDir1.HasFlag(MapOrdinalDirections.South) ^ pathAtDir2.HasFlag(MapOrdinalDirections.South))
                return;
            MapOrdinalDirections toCheck1 = pathAtDir1;
            MapOrdinalDirections toCheck2 = pathAtDir2;
            if (yIndex2 < yIndex1)
            {
                toCheck1 = pathAtDir2;
                toCheck2 = pathAtDir1;
            }
            if ((toCheck1.HasFlag(MapOrdinalDirections.West) && !toCheck1.HasFlag(MapOrdinalDirections.NorthWest)) || (toCheck2.HasFlag(MapOrdinalDirections.East) && !toCheck2.HasFlag(MapOrdinalDirections.NorthEast)))
                return;
        }
        else if (dirPairSelected.First == MapOrdinalDirections.East)
        {
            // For an East pair both new tiles sit in the column to the right, one above the other.
            if (pathAtDir1.HasFlag(MapOrdinalDirections.East) ^ pathAtDir2.HasFlag(MapOrdinalDirections.East))
                return;

            MapOrdinalDirections toCheck1 = pathAtDir1;
            MapOrdinalDirections toCheck2 = pathAtDir2;
            // toCheck1 becomes the northern tile (smaller row) and toCheck2 the southern one.
            if (xIndex2 < xIndex1)
            {
                toCheck1 = pathAtDir2;
                toCheck2 = pathAtDir1;
            }
            // Path North of the top tile must come with NorthWest, and path South of the bottom
            // tile with SouthWest, meaning toward the current column.
            if ((toCheck1.HasFlag(MapOrdinalDirections.North) && !toCheck1.HasFlag(MapOrdinalDirections.NorthWest)) || (toCheck2.HasFlag(MapOrdinalDirections.South) && !toCheck2.HasFlag(MapOrdinalDirections.SouthWest)))
                return;
        }
        else if (dirPairSelected.First == MapOrdinalDirections.West)
        {
            // Mirror of the East case for the column to the left, requiring NorthEast and
            // SouthEast.
            if (pathAtDir1.HasFlag(MapOrdinalDirections.West) ^ pathAtDir2.HasFlag(MapOrdinalDirections.West))
                return;
            MapOrdinalDirections toCheck1 = pathAtDir1;
            MapOrdinalDirections toCheck2 = pathAtDir2;
            if (xIndex2 < xIndex1)
            {
                toCheck1 = pathAtDir2;
                toCheck2 = pathAtDir1;
            }
            if ((toCheck1.HasFlag(MapOrdinalDirections.North) && !toCheck1.HasFlag(MapOrdinalDirections.NorthEast)) || (toCheck2.HasFlag(MapOrdinalDirections.South) && !toCheck2.HasFlag(MapOrdinalDirections.SouthEast)))
                return;
        }

        // Rejection chance depends on the neighbour count. A count of 0 or 1 rejects unless
        // Random.value returns exactly 1; 4 to 6 reject 10%, 7 rejects 30%, 8 rejects 40%, and any
        // other count (2, 3, or 9 and up) rejects 20%. For example, the count of 4 from a lone
        // seed is refused one time in ten.
        float chanceToReject = 1f;

        switch (numOfAdjPaths)
        {
            case 0: chanceToReject = 1f; break;
            case 1: chanceToReject = 1f; break;
            case 4: chanceToReject = 0.10f; break;
            case 5: chanceToReject = 0.10f; break;
            case 6: chanceToReject = 0.10f; break;
            case 7: chanceToReject = 0.30f; break;
            case 8: chanceToReject = 0.40f; break;
            default: chanceToReject = 0.20f; break;
        }


        if (UnityEngine.Random.value < chanceToReject)
            return;


        // Painted before recursing so nested calls see these tiles as path, both to grow from them
        // and to leave them out as candidates.
        foreach (Tile t in newTileList)
        {
            t.path = Tile.FloorType.Center;
            t.terrainMaterial = curPathTileSet.terrainMaterial;
            t.pathTileSetID = curPathTileSet.name;
        }

        pathTileList.Add(new Vector2(xIndex1, yIndex1));
        pathTileList.Add(new Vector2(xIndex2, yIndex2));

        // Recurses into all eight neighbours of the current tile in the order NW, N, NE, W, E, SW,
        // S, SE, which includes both new tiles. The order is depth-first, so early branches can
        // use up much of maxTileCount before later ones run.
        CarveNewPath(tileGrid, row - 1, col - 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row - 1, col, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row - 1, col + 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row, col - 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row, col + 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row + 1, col - 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row + 1, col, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row + 1, col + 1, pathTileList, curPathTileSet, seedLocation);

    }

    /// <summary>
    /// Gives every tile of each kept path its final FloorType from TileSet.GetFloorType. The
    /// predicate passed to it treats any tile whose path is not None as path. Tiles painted back
    /// out are not in paths and keep None.
    /// </summary>
    public static void SetFloorTypes(TileGrid tileGrid, TileSet tileSet, List<Vector2[]> paths)
    {

        for (int ca = 0; ca < paths.Count; ca++)
        {
            Vector2[] curPath = paths[ca];
            for (int cb = 0; cb < curPath.Length; cb++)
            {
                int curRow = (int)curPath[cb].x;
                int curCol = (int)curPath[cb].y;
                // Tiles are updated in place, in list order.
                tileGrid[curRow, curCol].path = TileSet.GetFloorType(tileGrid, curRow, curCol, t => (t.path != Tile.FloorType.None));
            }
        }
    }
}
