/*
 * Builds a level layout by stamping room and hallway tile grids into one shared TileGrid, starting
 * from a start room at the map centre and growing outward through open connection points.
 * StartGenerator runs two coroutines on a supplied MonoBehaviour: one loads and sorts room stubs,
 * the other waits for that load and then drives placement in fixed phases: ordinary rooms, the two
 * stores, one misc or cursed store, the exit, dead ends, gap filling and connection pruning. All
 * state is static and shared. Each placement appends new connection points to per-direction lists,
 * and a StartArchitect coroutine consumes them by picking one, placing a room or hallway there and
 * removing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Chaos;

public class LayoutGenerator
{
    #region Variables
    /// <summary>
    /// Checked by GenerateLayout and StartArchitect on each loop pass; setting it true makes both
    /// coroutines stop. GenerateLayout resets it to false when it starts.
    /// </summary>
    public static bool forceQuitGenerate = false;
    public static bool isGenerating = false;
    /// <summary>
    /// Loading runs at most once: roomDataLoading makes a concurrent LoadRoomData wait, and
    /// roomDataLoaded then makes it return without loading again.
    /// </summary>
    static bool roomDataLoaded = false;
    static bool roomDataLoading = false;

    /// <summary>
    /// One instance reused by every fixed-update yield in this class.
    /// </summary>
    static WaitForFixedUpdate fixedWait = new WaitForFixedUpdate();

    static TileGrid currentTileGrid = null;
    static MonoBehaviour currentMonobehaviour = null;

    static string sceneName;
    /// <summary>
    /// Keyed by scene name. When the loaded scene has an entry, GetAvailableRoom keeps only rooms
    /// whose names contain that prefix or "_ge_"; scenes without an entry get no filtering.
    /// </summary>
    static Dictionary<string, string> tierPrefixDict = new Dictionary<string, string>()
    {
        {"Ice", "_pr_" },
        {"Earth", "_fr_" },
        {"Fire", "_bl_" },
    };

    /// <summary>
    /// Stub pools filled by LoadRoomData. Each is keyed by direction and holds every stub with an
    /// optional or required connection on that side, so one stub can sit under several keys.
    /// </summary>
    static Dictionary<MapDirections, List<RoomStub>> mainRoomDict;
    static Dictionary<MapDirections, List<RoomStub>> mainFloorPlanDict;
    static Dictionary<MapDirections, List<RoomStub>> mainHallwayDict;
    static Dictionary<MapDirections, List<RoomStub>> mainEndRoomDict;
    /// <summary>
    /// Stubs already placed, which ordinary picks in GetAvailableRoom exclude. It is cleared only
    /// when Level.resetUsedRooms is set; SetGenerationVars removes just the five special rooms so
    /// they can be placed again.
    /// </summary>
    static List<RoomStub> createdRoomsList = new List<RoomStub>();
    /// <summary>
    /// Stubs StartArchitect must place next, taken in order from the front.
    /// </summary>
    static List<RoomStub> priorityRoomGenList = new List<RoomStub>();
    /// <summary>
    /// Open connection points in map coordinates, keyed by the side they face. connectionDict gets
    /// the start of every usable run. priorityConnDict gets a block-aligned point inside runs that
    /// are required or flagged to spawn. GetRandomConnection prefers priority points, and
    /// AddDeadEndRooms caps the ones left at the end.
    /// </summary>
    static Dictionary<MapDirections, List<IntVec2>> priorityConnDict = GetMapDirectionsDict<IntVec2>();
    static Dictionary<MapDirections, List<IntVec2>> connectionDict = GetMapDirectionsDict<IntVec2>();

    /// <summary>
    /// Set to the map centre; the start room is placed here, and the exit starts from the
    /// connection point furthest from it.
    /// </summary>
    public static IntVec2 mapStart = IntVec2.zero;
    public static IntVec2 mapSize = IntVec2.zero;
    public static IntVec2 mapSizePadded = IntVec2.zero;
    public static IntVec2 mapCenter = IntVec2.zero;

    static Transform roomContainer = null;
    static Transform hallContainer = null;

    static RoomStub startRoom = null;
    static RoomStub exitRoom = null;
    static RoomStub itemStoreRoom = null;
    static RoomStub skillStoreRoom = null;
    static RoomStub cursedStoreRoom = null;
    static RoomStub selectedMiscRoom = null;
    static List<RoomStub> mainMiscList = new List<RoomStub>();
    static List<RoomStub> availableMiscList = new List<RoomStub>();
    /// <summary>
    /// Once a Treasure room is stamped, GetAvailableRoom rejects further Treasure picks until
    /// SetGenerationVars resets this.
    /// </summary>
    static bool treasureRoomCreated = false;
    /// <summary>
    /// In GenerateLayout a roll at or below this value, or an empty misc pool, selects the cursed
    /// store instead of a misc room.
    /// </summary>
    static float cursedRoomChance = 0.4f;

    /// <summary>
    /// Scratch values overwritten by every PlaceRoom call.
    /// </summary>
    static RoomStub selectedPlaceRoom = null;
    static Room loadedPlaceRoom = null;
    static MapDirections incomingPlaceRoomDir = MapDirections.None;

    /// <summary>
    /// Connection runs must be at least floorBlockSize tiles long, and both priority points and gap
    /// filling use a floorBlockSize lattice. stagePadding is the margin FillMissedConnections
    /// leaves at the grid edges. The room paddings shift where loaded room objects sit.
    /// </summary>
    public const int floorBlockSize = 4;
    public const int stagePadding = 8;
    public const int roomVertPadding = 4;
    public const int roomHoriPadding = 2;

    static bool architectActive = false;
    /// <summary>
    /// Ordinary room quota: 10, or FloorToInt(10 * 1.2) = 12 in coop. Placing the start room also
    /// counts against it.
    /// </summary>
    const int maxRoomCount = 10;
    static int roomsRemaining;
    /// <summary>
    /// StartArchitect tries a room on 75% of passes, and such a try uses the floor-plan pool 25% of
    /// the time. For each placement the spawn chance starts at 1 and is multiplied by 0.75 after
    /// each side picked. GetRandomConnection looks at priority points first 75% of the time.
    /// </summary>
    const float placeRoomChance = 0.75f;
    const float randomRoomChance = 0.25f;
    const float connectionSpawnChance = 1f;
    const float connectionSpawnChanceDecrement = 0.25f;
    const float priorityConnectionChance = 0.75f;
    static float calcConnectionSpawnChance;

    /// <summary>
    /// Once true, placed rooms add no new connection points, but hallways still do. AddDeadEndRooms
    /// relies on this so priorityConnDict is not modified while it is being enumerated.
    /// </summary>
    static bool disableConnections = false;

    /// <summary>
    /// Scratch shared by PlaceTileGrid: the copied grid being placed, its connection tiles keyed by
    /// local coordinate, and the local coordinates already paved or absorbed into a run.
    /// </summary>
    static TileGrid placedGrid = null;

    static Dictionary<IntVec2, Tile> foundConnDict = new Dictionary<IntVec2, Tile>();
    static List<IntVec2> usedConnList = new List<IntVec2>();

    /// <summary>
    /// Map offset added to local grid coordinates when the placed grid is stamped.
    /// </summary>
    static IntVec2 roomConnOffset = IntVec2.zero;
    static bool queueLoadRoom = false;
    /// <summary>
    /// Indexed like the arrays below: 0 North/Top, 1 South/Bottom, 2 East/Right, 3 West/Left.
    /// </summary>
    static bool[] connQueueBuilds = new bool[4];
    static MapDirections[] connMapDirections = new MapDirections[]
    {
        MapDirections.North, MapDirections.South, MapDirections.East, MapDirections.West
    };
    /// <summary>
    /// One step outward from a connection tile, as (row, column): Top moves up one row, Right moves
    /// right one column.
    /// </summary>
    static IntVec2[] connDirOffsets = new IntVec2[]
    {
        new IntVec2(-1, 0), new IntVec2(1, 0), new IntVec2(0, 1), new IntVec2(0, -1)
    };
    /// <summary>
    /// Step along a connection run: Top and Bottom runs extend across columns, Right and Left runs
    /// extend down rows.
    /// </summary>
    static IntVec2[] connLengthOffsets = new IntVec2[]
    {
        new IntVec2(0, 1), new IntVec2(0, 1), new IntVec2(1, 0), new IntVec2(1, 0)
    };
    /// <summary>
    /// Scratch for the connection scan at the end of PlaceTileGrid.
    /// </summary>
    static MapDirections selectedConnDirection;
    static int connDirectionIndex;
    static string connTypeStr;
    static IntVec2 connBaseCoord;
    static IntVec2 connStartCoord;
    static MapDirections connDirection;
    static bool connIsRequired;
    static int connLength;
    static int connStartIndex;
    static int connPosCount;
    #endregion

    /// <summary>
    /// Returns true while room data is unloaded or the start room is unplaced, so callers see open
    /// connections before generation has begun. After that, it is true only if some connection list
    /// is non-empty.
    /// </summary>
    public static bool ConnectionsExist
    {
        get
        {
            if (!roomDataLoaded || !RoomPlaced(startRoom))
                return true;

            foreach (List<IntVec2> priorityConnList in priorityConnDict.Values)
                if (priorityConnList != null && priorityConnList.Count > 0) return true;

            foreach (List<IntVec2> connList in connectionDict.Values)
                if (connList != null && connList.Count > 0) return true;

            return false;
        }
    }
    /// <summary>
    /// Can drop below zero, because priority and dead-end rooms placed through PlaceRoom also
    /// decrement it.
    /// </summary>
    static bool AllRoomsCreated { get { return roomsRemaining <= 0; } }
    static bool RoomPlaced(RoomStub givenRoom) { return createdRoomsList.Contains(givenRoom); }

    /// <summary>
    /// Both coroutines start together, and GenerateLayout polls until roomDataLoaded is set, so the
    /// order holds on first and later calls. SetGenerationVars runs first because placement uses
    /// the containers and counters it resets.
    /// </summary>
    public static void StartGenerator(MonoBehaviour givenMono, TileGrid tileGrid)
    {
        isGenerating = true;

        currentMonobehaviour = givenMono;
        currentTileGrid = tileGrid;

        SetGenerationVars();

        currentMonobehaviour.StartCoroutine(LoadRoomData(currentMonobehaviour));
        currentMonobehaviour.StartCoroutine(GenerateLayout());
    }
    static void SetGenerationVars()
    {
        // x is rows and y is columns throughout. mapSizePadded is size - 8 + 4, so 100 rows gives
        // 96.
        mapSize = new IntVec2(currentTileGrid.RowCount, currentTileGrid.ColCount);
        mapSizePadded = new IntVec2(mapSize.x - stagePadding + floorBlockSize, mapSize.y - stagePadding + floorBlockSize);

        // An even 100 by 80 grid centres at row 50, column 40.
        mapCenter = mapSize * 0.5f;
        mapStart = mapCenter;

        roomsRemaining = GameController.coopOn ? Mathf.FloorToInt(maxRoomCount * 1.2f) : maxRoomCount;

        architectActive = false;

        sceneName = Application.loadedLevelName;

        // Fresh containers for each layout, parented to Level.levelContainer; PlaceTileGrid
        // refuses to place anything while either is null.
        roomContainer = new GameObject("RoomContainer").transform;
        roomContainer.transform.SetParent(Level.levelContainer);

        hallContainer = new GameObject("HallContainer").transform;
        hallContainer.transform.SetParent(Level.levelContainer);

        priorityRoomGenList.Clear();

        Level.CurrentRoomList.Clear();
        Level.GridRoomTupleList.Clear();
        Level.GridHallTupleList.Clear();

        // Only the lists are emptied, so every direction key stays present for later indexing.
        foreach (List<IntVec2> connList in connectionDict.Values)
            connList.Clear();
        foreach (List<IntVec2> priorityConnList in priorityConnDict.Values)
            priorityConnList.Clear();

        disableConnections = false;

        // Only the special rooms are forgotten. Ordinary rooms stay in createdRoomsList and are
        // not offered again in the next layout unless Level.resetUsedRooms is set.
        createdRoomsList.Remove(startRoom);
        createdRoomsList.Remove(exitRoom);
        createdRoomsList.Remove(skillStoreRoom);
        createdRoomsList.Remove(itemStoreRoom);
        createdRoomsList.Remove(cursedStoreRoom);

        treasureRoomCreated = false;
    }

    /// <summary>
    /// Waits out a load already in progress and returns at once if data is loaded. Otherwise it
    /// waits for RoomStub.LoadAll, then files each stub by type, yielding one fixed update per
    /// stub.
    /// </summary>
    public static IEnumerator LoadRoomData(MonoBehaviour givenMono)
    {
        while (roomDataLoading)
        {
            yield return null;
        }

        if (roomDataLoaded)
            yield break;

        roomDataLoading = true;

        mainRoomDict = GetMapDirectionsDict<RoomStub>();
        mainHallwayDict = GetMapDirectionsDict<RoomStub>();
        mainFloorPlanDict = GetMapDirectionsDict<RoomStub>();
        mainEndRoomDict = GetMapDirectionsDict<RoomStub>();

        List<RoomStub> roomStubList = new List<RoomStub>();
        yield return givenMono.StartCoroutine(RoomStub.LoadAll(roomStubList));

        foreach (RoomStub rs in roomStubList)
        {
            switch (rs.type)
            {
                case RoomType.Start:
                    startRoom = rs;
                    break;
                case RoomType.Exit:
                    exitRoom = rs;
                    break;
                case RoomType.ItemStore:
                    itemStoreRoom = rs;
                    break;
                case RoomType.SkillStore:
                    skillStoreRoom = rs;
                    break;
                // A Misc stub named "CursedStore" is kept apart as the fallback misc room; the
                // others form the pool copied into availableMiscList.
                case RoomType.Misc:
                    if (rs.name == "CursedStore")
                        cursedStoreRoom = rs;
                    else
                        mainMiscList.Add(rs);
                    break;
                case RoomType.FloorPlan:
                    AddToRoomDict(rs, ref mainFloorPlanDict);
                    break;
                case RoomType.Hallway:
                    AddToRoomDict(rs, ref mainHallwayDict);
                    break;
                case RoomType.End:
                    AddToRoomDict(rs, ref mainEndRoomDict);
                    break;
                // Every other type, Treasure included, goes into the ordinary room pool.
                default:
                    AddToRoomDict(rs, ref mainRoomDict);
                    break;
            }

            yield return fixedWait;
        }

        roomDataLoading = false;
        roomDataLoaded = true;
    }

    #region Generation
    /// <summary>
    /// Runs the phases in sequence. Each phase queues work for a StartArchitect coroutine and polls
    /// every frame until its goal is met. Every wait returns early when forceQuitGenerate is set.
    /// </summary>
    public static IEnumerator GenerateLayout()
    {
        forceQuitGenerate = false;

        while (!roomDataLoaded)
        {
            yield return null;
        }

        // Forgets previously used rooms and refills the misc pool from mainMiscList.
        if(Level.resetUsedRooms)
        {
            Level.resetUsedRooms = false;

            Level.CurrentRoomList.Clear();
            Level.CurrentHallList.Clear();
            createdRoomsList.Clear();

            availableMiscList = new List<RoomStub>(mainMiscList);
        }

        // World position maps column to x and negated row to y, plus a fixed offset.
        Level.startPosition = new Vector2(mapStart.y, -mapStart.x) + new Vector2(12f, -14f);
        // Direction None means the start room has no incoming side, so all four sides are eligible
        // for spawned connections.
        PlaceRoom(mapStart, MapDirections.None, startRoom);

        // The first architect runs from any open point until the ordinary room quota is used up.
        ConnectionInfo connInfo = GetRandomConnection();
        currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));

        while (!AllRoomsCreated || architectActive)
        {
            if (forceQuitGenerate) yield break;
            yield return null;
        }

        if (forceQuitGenerate) yield break;
        // From here placed rooms add no connection points, so the remaining special rooms must
        // hang off points that already exist or that hallways add.
        disableConnections = true;

        priorityRoomGenList.Add(itemStoreRoom);
        priorityRoomGenList.Add(skillStoreRoom);

        connInfo = GetRandomConnection();
        currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));

        while (architectActive || !RoomPlaced(itemStoreRoom) || !RoomPlaced(skillStoreRoom))
        {
            if (forceQuitGenerate) yield break;
            yield return null;
        }

        // If Random.value is above 0.4 and the pool is non-empty, a random misc room is picked;
        // otherwise the cursed store. The chosen room leaves availableMiscList until the next
        // reset.
        selectedMiscRoom = Random.value > cursedRoomChance && availableMiscList.Count > 0 ? availableMiscList[Random.Range(0, availableMiscList.Count)] : cursedStoreRoom;
        availableMiscList.Remove(selectedMiscRoom);
        priorityRoomGenList.Add(selectedMiscRoom);

        connInfo = GetRandomConnection();
        currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));

        while ((selectedMiscRoom != null && architectActive) || !RoomPlaced(selectedMiscRoom))
        {
            if (forceQuitGenerate) yield break;
            yield return null;
        }

        priorityRoomGenList.Add(exitRoom);

        // The exit starts from the open point furthest from mapStart at this moment.
        connInfo = GetFurthestConnectionInfo(mapStart);
        currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));

        while (architectActive || !RoomPlaced(exitRoom))
        {
            if (forceQuitGenerate) yield break;
            yield return null;
        }

        // Each priority point still in the dictionary gets a dead-end room when one fits.
        AddDeadEndRooms(priorityConnDict);

        FillMissedConnections();

        // Clears room connection tiles that lead to nothing, after gap filling so the new floor
        // counts.
        RemoveExtraConnectionsFromSectionList(Level.GridRoomTupleList, new IntVec2(4, 2));

        // Published only after every phase has finished.
        Level.tileGrid = currentTileGrid;

        isGenerating = false;
    }

    /// <summary>
    /// Each pass takes the next priority stub if none is held, maybe places a room, tries a
    /// hallway, then picks the next point. It ends when the quota is met and no stub is queued or
    /// held, when a pick returns direction None, or on force quit.
    /// </summary>
    static IEnumerator StartArchitect(IntVec2 startPosition, MapDirections startDirection)
    {
        architectActive = true;

        RoomStub architectStub = null;
        IntVec2 position = startPosition;
        MapDirections direction = startDirection;

        yield return null;

        while (!AllRoomsCreated || priorityRoomGenList.Count > 0 || architectStub != null)
        {
            if (forceQuitGenerate || direction == MapDirections.None) break;

            // A stub stays in architectStub until placed: a failed placement keeps it for the next
            // point, and while it is held the room roll is always taken.
            if (priorityRoomGenList.Count > 0 && architectStub == null)
            {
                architectStub = priorityRoomGenList[0];
                priorityRoomGenList.RemoveAt(0);
            }

            if (Random.value < placeRoomChance || architectStub != null)
            {
                // Remove only takes out an exact coordinate match, so a point present in just one
                // of the two dictionaries leaves the other unchanged.
                if(PlaceRoom(position, direction, architectStub, Random.value < randomRoomChance))
                {
                    if (architectStub != null)
                    {
                        architectStub = null;
                    }

                    priorityConnDict[direction].Remove(position);
                    connectionDict[direction].Remove(position);

                    yield return fixedWait;
                }
            }

            // A hallway is tried at the same point on every pass, whether or not a room was just
            // placed there.
            if (PlaceHallway(position, direction))
            {
                priorityConnDict[direction].Remove(position);
                connectionDict[direction].Remove(position);

                yield return fixedWait;
            }

            // The next point comes from the shared dictionaries, which the placements above may
            // have just extended.
            ConnectionInfo connInfo = GetRandomConnection();
            direction = connInfo.direction;
            position = connInfo.position;

            yield return fixedWait;
        }

        architectActive = false;
    }
    /// <summary>
    /// The new room must connect back through the side opposite the point's facing: a point on a
    /// North side needs a room with a South connection. A given stub is used as is. Otherwise a
    /// room is drawn from the chosen pool, with a floor plan as fallback. Success records the stub,
    /// adds the Room to Level.CurrentRoomList and decrements roomsRemaining.
    /// </summary>
    static bool PlaceRoom(IntVec2 startPosition, MapDirections givenDirection, RoomStub givenRoom = null, bool isRandom = false)
    {
        incomingPlaceRoomDir = GetOppositeDirection(givenDirection);

        selectedPlaceRoom = givenRoom == null ? GetAvailableRoom(startPosition, incomingPlaceRoomDir, isRandom) : givenRoom;

        if(selectedPlaceRoom == null)
            selectedPlaceRoom = GetAvailableRoom(startPosition, incomingPlaceRoomDir, true);

        if (selectedPlaceRoom == null)
        {
            Debug.Log("Error with available room list!! Catastrophic disaster!!");
            return false;
        }

        loadedPlaceRoom = GetRoomFromLevelDict(selectedPlaceRoom.name);

        // A failed fit returns false with nothing recorded, so the caller can try another point.
        if (!PlaceTileGrid(startPosition, incomingPlaceRoomDir, selectedPlaceRoom, loadedPlaceRoom.tileGrid, true))
        {
            return false;
        }

        createdRoomsList.Add(selectedPlaceRoom);
        Level.CurrentRoomList.Add(loadedPlaceRoom);

        roomsRemaining--;

        return true;
    }
    /// <summary>
    /// Picks a random hallway stub connecting on the opposite side and stamps it with isRoom false.
    /// Hallways therefore register new connection points even after disableConnections. The loaded
    /// Room is set to spawn no random enemies or interactables.
    /// </summary>
    static bool PlaceHallway(IntVec2 startPosition, MapDirections givenDirection)
    {
        MapDirections hallDirection = GetOppositeDirection(givenDirection);
        List<RoomStub> availableHallwayList = mainHallwayDict[hallDirection];
        RoomStub selectedHallRoom = availableHallwayList[Random.Range(0, availableHallwayList.Count)];

        if (selectedHallRoom == null)
        {
            Debug.Log("Error with hallway dictionary!! Catastrophic disaster!!");
            return false;
        }

        Room loadedHallRoom = GetRoomFromLevelDict(selectedHallRoom.name);

        if (!PlaceTileGrid(startPosition, hallDirection, selectedHallRoom, loadedHallRoom.tileGrid, false))
        {
            return false;
        }

        loadedHallRoom.randomEnemies = false;
        loadedHallRoom.randomInteractables = false;

        Level.CurrentHallList.Add(loadedHallRoom);

        return true;
    }
    /// <summary>
    /// Copies the template grid and lets the helper adjust it and collect its connection tiles. The
    /// connection facing givenDirection is paved, and the copy is aligned to the point and checked
    /// for fit. A Room is queued, the tiles are stamped into the map, and the unused connection
    /// runs become new open points.
    /// </summary>
    static bool PlaceTileGrid(IntVec2 startPosition, MapDirections givenDirection, RoomStub givenStub, TileGrid givenGrid, bool isRoom)
    {
        if (roomContainer == null || hallContainer == null) return false;

        placedGrid = new TileGrid(givenGrid);

        foundConnDict.Clear();
        usedConnList.Clear();

        LayoutGeneratorHelper.GetAdjustedTileGrid(ref placedGrid, givenStub, ref foundConnDict, isRoom);
        LayoutGeneratorHelper.PaveConnectionPaths(ref placedGrid, givenDirection, foundConnDict, ref usedConnList);

        if (usedConnList.Count == 0 && givenStub.type != RoomType.Start)
        {
            Debug.LogError(givenStub.name + " doesn't have connections!! " + startPosition.y + " | " + startPosition.x + " || " + foundConnDict.Count);
        }

        queueLoadRoom = true;
        // The offset makes the first paved connection tile land on startPosition: a point at (40,
        // 30) with a used tile at local (0, 5) gives offset (40, 25). With no used tile, the
        // grid's corner goes at startPosition.
        roomConnOffset = startPosition - (usedConnList.Count > 0 ? usedConnList[0] : IntVec2.zero);

        // Result 2 rejects the placement. Result 1 stamps the tiles but queues no Room object. Any
        // other result queues one.
        switch (LayoutGeneratorHelper.CanPlaceGrid(placedGrid, currentTileGrid, roomConnOffset))
        {
            case 1:
                queueLoadRoom = false;
                break;
            case 2:
                return false;
        }

        if (queueLoadRoom)
        {
            // Room sections cover exactly the placed grid. Hallway sections start 4 rows and 2
            // columns earlier and are 8 rows and 4 columns larger. Loaded objects use column as x
            // and negated row as y, and rooms are shifted by the room paddings.
            if(isRoom)
                Level.GridRoomTupleList.Add(new Tuple<TileGridSection, Room>(new TileGridSection(Level.tileGrid, roomConnOffset.x, roomConnOffset.y, placedGrid.RowCount, placedGrid.ColCount), Room.Load(givenStub.name, true, roomContainer, new Vector2(roomConnOffset.y + roomHoriPadding, -roomConnOffset.x - roomVertPadding))));
            else
                Level.GridHallTupleList.Add(new Tuple<TileGridSection, Room>(new TileGridSection(Level.tileGrid, roomConnOffset.x - roomVertPadding, roomConnOffset.y - roomHoriPadding, placedGrid.RowCount + stagePadding, placedGrid.ColCount + roomVertPadding), Room.Load(givenStub.name, true, hallContainer, new Vector2(roomConnOffset.y, -roomConnOffset.x))));
        }

        // Only non-null tiles are written, so empty cells of the placed grid leave existing map
        // tiles as they are.
        for (int i = 0; i < placedGrid.RowCount; i++)
            for (int j = 0; j < placedGrid.ColCount; j++)
                if (placedGrid[i, j] != null)
                    currentTileGrid[roomConnOffset.x + i, roomConnOffset.y + j] = placedGrid[i, j];

        switch (givenStub.type)
        {
            case RoomType.Treasure:
                treasureRoomCreated = true;
                break;
        }

        // Rooms placed after disableConnections stop here; hallways continue.
        if (isRoom && disableConnections) return true;

        // The side facing back toward the source point is never flagged to spawn.
        List<MapDirections> availableDirections = GetMapDirectionsList();
        availableDirections.Remove(givenDirection);

        for (int i = 0; i < connQueueBuilds.Length; i++)
            connQueueBuilds[i] = false;

        calcConnectionSpawnChance = connectionSpawnChance;

        // With three sides: at i=0 the chance is 1, a side is flagged and removed, and the chance
        // becomes 0.75. At i=1 a passing roll flags one of two sides and the chance becomes
        // 0.5625. At i=2 the loop stops once one side is left, so at most two sides are flagged. A
        // failed roll flags nothing and removes no side.
        for (int i = 0; i < availableDirections.Count; i++)
        {
            if (Random.value > calcConnectionSpawnChance)
                continue;

            calcConnectionSpawnChance *= 1f - connectionSpawnChanceDecrement;

            selectedConnDirection = availableDirections[Random.Range(0, availableDirections.Count)];
            switch (selectedConnDirection)
            {
                case MapDirections.North:
                    connQueueBuilds[0] = true;
                    break;
                case MapDirections.South:
                    connQueueBuilds[1] = true;
                    break;
                case MapDirections.East:
                    connQueueBuilds[2] = true;
                    break;
                case MapDirections.West:
                    connQueueBuilds[3] = true;
                    break;
            }

            availableDirections.Remove(selectedConnDirection);
        }

        // Each connection tile not yet used starts a run; the run becomes one open point.
        foreach (KeyValuePair<IntVec2, Tile> pair in foundConnDict)
        {
            if (usedConnList.Contains(pair.Key)) continue;

            connBaseCoord = pair.Key;
            connStartCoord = pair.Key + roomConnOffset;
            // Side and required flag are read from the connection enum's name. Names containing
            // Top, Bottom, Right or Left map to indices 0 to 3; any other name is skipped.
            connTypeStr = pair.Value.connection.ToString();
            connIsRequired = connTypeStr.Contains("Required");
            connDirectionIndex = connTypeStr.Contains("Top") ? 0 : connTypeStr.Contains("Bottom") ? 1 :
                                     connTypeStr.Contains("Right") ? 2 : connTypeStr.Contains("Left") ? 3 : -1;
            if (connDirectionIndex == -1) continue;

            connDirection = connMapDirections[connDirectionIndex];
            // The start moves one tile outward, off the grid's own edge.
            connStartCoord += connDirOffsets[connDirectionIndex];

            connLength = 0;
            // The walk goes only forward along the run. Each tile is marked used, so later
            // iterations skip it, and the run length counts the tiles walked.
            while (foundConnDict.ContainsKey(connBaseCoord))
            {
                usedConnList.Add(connBaseCoord);
                connBaseCoord += connLengthOffsets[connDirectionIndex];
                connLength++;
            }

            // If there isn't enough room for at least 1 4x4 block of floor, ignore
            if (connLength < floorBlockSize) continue;

            // connectionDict gets the unshifted run start.
            connectionDict[connDirection].Add(connStartCoord);

            // One of floor(length / 4) block slots is picked. A 9-tile run has 2 slots, start
            // index 0 or 4, so the priority point sits 0 or 4 tiles along the run.
            connPosCount = Mathf.FloorToInt(connLength / floorBlockSize);
            connStartIndex = floorBlockSize * Random.Range(0, connPosCount);
            connStartCoord += connLengthOffsets[connDirectionIndex] * (float)connStartIndex;

            // Only required runs, or runs on sides flagged above, become priority points.
            if (connIsRequired || connQueueBuilds[connDirectionIndex])
                priorityConnDict[connDirection].Add(connStartCoord);
        }

        return true;
    }
    /// <summary>
    /// For each point, end-room stubs with a connection on the opposite side are tried in random
    /// order, each at most once, until one places. This needs disableConnections to be true:
    /// PlaceRoom then adds no points, so givenDict is not modified during the foreach. Points that
    /// receive a room stay in the dictionary.
    /// </summary>
    static void AddDeadEndRooms(Dictionary<MapDirections, List<IntVec2>> givenDict)
    {
        RoomStub selectedDeadEndRoom;
        foreach (KeyValuePair<MapDirections, List<IntVec2>> pair in givenDict)
        {
            MapDirections oppositeDirection = GetOppositeDirection(pair.Key);

            foreach (IntVec2 conn in pair.Value)
            {
                List<RoomStub> availableDeadRooms = new List<RoomStub>(mainEndRoomDict[oppositeDirection]);

                for (int i = 0, len = availableDeadRooms.Count; i < len; i++)
                {
                    selectedDeadEndRoom = availableDeadRooms[Random.Range(0, availableDeadRooms.Count)];

                    if (PlaceRoom(conn, pair.Key, selectedDeadEndRoom))
                        break;

                    availableDeadRooms.Remove(selectedDeadEndRoom);
                }

            }
        }
    }

    /// <summary>
    /// Scans empty lattice cells inside the padding and marks cells that would bridge floor on
    /// opposite sides, or close an L whose diagonal is not floor. A 4x4 floor block is then written
    /// at each marked cell whose 16 cells are all empty. Marking finishes before any filling, so
    /// new blocks do not change which cells are marked.
    /// </summary>
    static void FillMissedConnections()
    {
        int rowCount = currentTileGrid.RowCount - stagePadding;
        int colCount = currentTileGrid.ColCount - stagePadding;
        bool topIsFloor, botIsFloor, rightIsFloor, leftIsFloor;

        List<IntVec2> missedConnList = new List<IntVec2>();

        for (int i = stagePadding; i < rowCount; i += floorBlockSize)
        {
            for (int j = stagePadding + roomHoriPadding; j < colCount; j += floorBlockSize)
            {
                if (currentTileGrid[i, j] != null) continue;

                // Neighbours are sampled on the same lattice, 4 tiles away: cell (12, 14) checks
                // (8, 14), (16, 14), (12, 18) and (12, 10).
                topIsFloor = IsFloorTile(currentTileGrid[i - floorBlockSize, j]);
                botIsFloor = IsFloorTile(currentTileGrid[i + floorBlockSize, j]);
                rightIsFloor = IsFloorTile(currentTileGrid[i, j + floorBlockSize]);
                leftIsFloor = IsFloorTile(currentTileGrid[i, j - floorBlockSize]);

                if ((topIsFloor && botIsFloor && !rightIsFloor && !leftIsFloor) ||
                    (rightIsFloor && leftIsFloor && !topIsFloor && !botIsFloor) ||
                    (topIsFloor && rightIsFloor && (!IsFloorTile(currentTileGrid[i - floorBlockSize, j + floorBlockSize]))) ||
                    (topIsFloor && leftIsFloor && (!IsFloorTile(currentTileGrid[i - floorBlockSize, j - floorBlockSize]))) ||
                    (botIsFloor && rightIsFloor && (!IsFloorTile(currentTileGrid[i + floorBlockSize, j + floorBlockSize]))) ||
                    (botIsFloor && leftIsFloor && (!IsFloorTile(currentTileGrid[i + floorBlockSize, j - floorBlockSize]))))
                {
                    missedConnList.Add(new IntVec2(i, j));
                }
            }
        }

        // All filled tiles share one new Hallway stub.
        RoomStub stubHallway = new RoomStub(RoomType.Hallway);

        for (int i = 0, len = missedConnList.Count; i < len; i++)
        {
            IntVec2 conn = missedConnList[i];
            bool canPlaceFloor = true;

            for (int r = 0; r < floorBlockSize; r++)
            {
                for (int c = 0; c < floorBlockSize; c++)
                {
                    if (currentTileGrid[conn.x + r, conn.y + c] != null)
                        canPlaceFloor = false;
                }
            }

            if (canPlaceFloor)
            {
                for (int r = 0; r < floorBlockSize; r++)
                {
                    for (int c = 0; c < floorBlockSize; c++)
                    {
                        currentTileGrid[conn.x + r, conn.y + c] = new Tile(Tile.TerrainType.Floor, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
                        currentTileGrid[conn.x + r, conn.y + c].roomStub = stubHallway;
                    }
                }
            }
        }
    }
    /// <summary>
    /// A null tile counts as not floor.
    /// </summary>
    static bool IsFloorTile(Tile givenTile)
    {
        return givenTile != null && givenTile.terrain == Tile.TerrainType.Floor;
    }
    /// <summary>
    /// For each placed room, its connection info is rebuilt and each connection tile is mapped to
    /// map coordinates: section offset plus givenOffset. The coordinate then steps one tile outward
    /// by the connection type stored in the map at that spot. The room tile's connection is cleared
    /// when that outside tile is empty or is neither Floor nor Pit. GenerateLayout passes (4, 2),
    /// equal to roomVertPadding and roomHoriPadding.
    /// </summary>
    static void RemoveExtraConnectionsFromSectionList(List<Tuple<TileGridSection, Room>> givenList, IntVec2 givenOffset)
    {
        IntVec2 raceOffset = new IntVec2(givenOffset.x, givenOffset.y);
        IntVec2 finalTileCoord;

        foreach (Tuple<TileGridSection, Room> tuple in givenList)
        {
            IntVec2 finalOffset = raceOffset + new IntVec2(tuple.First.rowOffset, tuple.First.colOffset);

            tuple.Second.SetConnectionInfo();

            foreach (Tile connTile in tuple.Second.allConnections)
            {
                finalTileCoord = finalOffset + new IntVec2(connTile.row, connTile.col);
                // Connection types not listed leave the coordinate where it is, so the tile is
                // tested against itself.
                switch (currentTileGrid[finalTileCoord.x, finalTileCoord.y].connection)
                {
                    case Tile.ConnectionType.TopOptional:
                        finalTileCoord.x -= 1;
                        break;
                    case Tile.ConnectionType.TopRequired:
                        finalTileCoord.x -= 1;
                        break;
                    case Tile.ConnectionType.BottomOptional:
                        finalTileCoord.x += 1;
                        break;
                    case Tile.ConnectionType.BottomRequired:
                        finalTileCoord.x += 1;
                        break;
                    case Tile.ConnectionType.LeftOptional:
                        finalTileCoord.y -= 1;
                        break;
                    case Tile.ConnectionType.LeftRequired:
                        finalTileCoord.y -= 1;
                        break;
                    case Tile.ConnectionType.RightOptional:
                        finalTileCoord.y += 1;
                        break;
                    case Tile.ConnectionType.RightRequired:
                        finalTileCoord.y += 1;
                        break;
                }

                if (currentTileGrid[finalTileCoord.x, finalTileCoord.y] == null || (currentTileGrid[finalTileCoord.x, finalTileCoord.y].terrain != Tile.TerrainType.Floor && currentTileGrid[finalTileCoord.x, finalTileCoord.y].terrain != Tile.TerrainType.Pit))
                    connTile.connection = Tile.ConnectionType.None;
            }
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Direction None with position zero means no connection point was found.
    /// </summary>
    public struct ConnectionInfo
    {
        public MapDirections direction;
        public IntVec2 position;

        public ConnectionInfo(MapDirections newDirection, IntVec2 newPosition)
        {
            this.direction = newDirection;
            this.position = newPosition;
        }
    }

    /// <summary>
    /// None, or any value other than the four sides, returns None.
    /// </summary>
    static MapDirections GetOppositeDirection(MapDirections dir)
    {
        switch (dir)
        {
            case MapDirections.North:
                return MapDirections.South;
            case MapDirections.South:
                return MapDirections.North;
            case MapDirections.East:
                return MapDirections.West;
            case MapDirections.West:
                return MapDirections.East;
        }

        return MapDirections.None;
    }
    /// <summary>
    /// With 75% chance the priority lists are tried first: directions are drawn in random order,
    /// each at most once, and a random point comes from the first non-empty list. Failing that,
    /// connectionDict is searched the same way. Returns None when both are empty, which ends
    /// StartArchitect's loop.
    /// </summary>
    static ConnectionInfo GetRandomConnection()
    {
        List<MapDirections> selectionList = GetMapDirectionsList();
        int tryCount = selectionList.Count;
        int selectionSize = 0;

        MapDirections selectedDirection;

        if (Random.value < priorityConnectionChance)
        {
            for (int i = 0; i < tryCount; i++)
            {
                selectedDirection = selectionList[Random.Range(0, selectionList.Count)];
                selectionSize = priorityConnDict[selectedDirection].Count;

                if (selectionSize > 0)
                    return new ConnectionInfo(selectedDirection, priorityConnDict[selectedDirection][Random.Range(0, selectionSize)]);

                selectionList.Remove(selectedDirection);
            }
        }

        selectionList = GetMapDirectionsList();
        tryCount = selectionList.Count;
        for (int i = 0; i < tryCount; i++)
        {
            selectedDirection = selectionList[Random.Range(0, selectionList.Count)];
            selectionSize = connectionDict[selectedDirection].Count;

            if (selectionSize > 0)
                return new ConnectionInfo(selectedDirection, connectionDict[selectedDirection][Random.Range(0, selectionSize)]);

            selectionList.Remove(selectedDirection);
        }

        return new ConnectionInfo(MapDirections.None, IntVec2.zero);
    }
    /// <summary>
    /// Priority points are compared before ordinary ones using a strict greater-than, so on a tie
    /// the earlier point wins. Returns None when no point lies at a positive distance.
    /// </summary>
    static ConnectionInfo GetFurthestConnectionInfo(IntVec2 givenPosition)
    {
        ConnectionInfo retVal = new ConnectionInfo(MapDirections.None, IntVec2.zero);
        float furthestDistance = 0f;

        List<IntVec2> tmpList;
        int tmpCount;
        float dist;

        foreach (KeyValuePair<MapDirections, List<IntVec2>> connPair in priorityConnDict)
        {
            tmpList = connPair.Value;
            tmpCount = tmpList.Count;
            for (int i = 0; i < tmpCount; i++)
            {
                dist = IntVec2.Distance(givenPosition, tmpList[i]);
                if (dist > furthestDistance)
                {
                    furthestDistance = dist;
                    retVal = new ConnectionInfo(connPair.Key, tmpList[i]);
                }
            }
        }

        foreach (KeyValuePair<MapDirections, List<IntVec2>> connPair in connectionDict)
        {
            tmpList = connPair.Value;
            tmpCount = tmpList.Count;
            for (int i = 0; i < tmpCount; i++)
            {
                dist = IntVec2.Distance(givenPosition, tmpList[i]);
                if (dist > furthestDistance)
                {
                    furthestDistance = dist;
                    retVal = new ConnectionInfo(connPair.Key, tmpList[i]);
                }
            }
        }

        return retVal;
    }
    /// <summary>
    /// All four direction keys exist from creation, so indexing by North, South, East or West never
    /// misses.
    /// </summary>
    static Dictionary<MapDirections, List<T>> GetMapDirectionsDict<T>()
    {
        Dictionary<MapDirections, List<T>> newDict = new Dictionary<MapDirections, List<T>>();

        newDict.Add(MapDirections.North, new List<T>());
        newDict.Add(MapDirections.South, new List<T>());
        newDict.Add(MapDirections.East, new List<T>());
        newDict.Add(MapDirections.West, new List<T>());

        return newDict;
    }
    /// <summary>
    /// A new list on each call, because callers remove entries from it.
    /// </summary>
    static List<MapDirections> GetMapDirectionsList()
    {
        List<MapDirections> retVal = new List<MapDirections>();

        retVal.Add(MapDirections.North);
        retVal.Add(MapDirections.South);
        retVal.Add(MapDirections.East);
        retVal.Add(MapDirections.West);

        return retVal;
    }
    /// <summary>
    /// The stub goes under each key set in either connection mask: North optional plus East
    /// required files it under North and East.
    /// </summary>
    static void AddToRoomDict(RoomStub givenRoom, ref Dictionary<MapDirections, List<RoomStub>> givenDict)
    {
        MapDirections givenConnections = givenRoom.optionalConnections | givenRoom.requiredConnections;

        foreach (MapDirections dirKey in givenDict.Keys)
        {
            if (givenConnections.HasFlag(dirKey))
                givenDict[dirKey].Add(givenRoom);
        }
    }
    /// <summary>
    /// isRandom draws from floor plans for that side, without excluding used ones; otherwise unused
    /// ordinary rooms are drawn. Both are then filtered by scene prefix. Picks are random, and
    /// Treasure picks are removed while a Treasure room already exists. Returns null only when the
    /// filtered list is empty or holds nothing but Treasure rooms.
    /// </summary>
    static RoomStub GetAvailableRoom(IntVec2 startPosition, MapDirections incomingDirection, bool isRandom)
    {
        RoomStub selectedRoom;
        List<RoomStub> availableRooms;

        if (isRandom)
            availableRooms = mainFloorPlanDict[incomingDirection];
        else
            availableRooms = mainRoomDict[incomingDirection].Except(createdRoomsList).ToList();

        if (tierPrefixDict.ContainsKey(sceneName))
            availableRooms = availableRooms.Where(p => p.name.Contains("_ge_") || p.name.Contains(tierPrefixDict[sceneName])).ToList();

        bool treasureValid;
        for (int i = 0, len = availableRooms.Count; i < len; i++)
        {
            treasureValid = false;
            selectedRoom = availableRooms[Random.Range(0, availableRooms.Count)];

            switch (selectedRoom.type)
            {
                case RoomType.Treasure:
                    treasureValid = treasureRoomCreated;
                    break;
            }

            if (treasureValid)
            {
                availableRooms.Remove(selectedRoom);
            }
            else
            {
                return selectedRoom;
            }
        }

        return null;
    }
    /// <summary>
    /// Rooms are looked up in Level.LoadedRoomDict by stub name; the returned Room supplies the
    /// tile grid that placement copies.
    /// </summary>
    static Room GetRoomFromLevelDict(string roomName)
    {
        if (!Level.LoadedRoomDict.ContainsKey(roomName) || Level.LoadedRoomDict[roomName] != null)
            Level.LoadedRoomDict[roomName] = Room.Load(roomName, false);

        return Level.LoadedRoomDict[roomName];
    }
    #endregion
}
