/*
 * Locks players into a room until its enemy factories are cleared, then hands over to the next
 * room in a chain. The SurvivalRooms under one Room are sorted by order, and only the order-0 room
 * listens for player contact. Each cleared room activates the one with the next order and passes
 * on its gates, retractable walls and hazard list, so the gates stay up until the last room
 * clears. Update polls for cleared factories and for a full party wipe, which resets the whole
 * chain. TriggerEvent is the name, tag and layer filter used for that contact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class SurvivalRoom : MonoBehaviour
{
    /// <summary>
    /// Loads the prefab from the asset bundle on first access and caches it in the static field
    /// below.
    /// </summary>
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/SurvivalRoom.prefab")); } }
    private static GameObject prefab;
    public EnemyFactory[] enemyFactories;
    private RetractableWall[] retractableWalls;
    public bool roomCleared;
    public bool triggered;
    public bool spawnTreasureChest;
    public string treasureChestLootID = "TreasureChestSmall";

    /// <summary>
    /// Tile-count limits for the camera lock: a room of at most 22 columns and 14 rows gets it.
    /// cameraLerpTime is the camera move time passed on every lock and unlock.
    /// </summary>
    private const float maxRowCountForVertLock = 14, maxColCountForHoriLock = 22, cameraLerpTime = 0.75f;
    private int intervalStopwatchID = -1;
    private Room roomScript;
    private Vector3 roomPos;
    private static GameObject horGatePrefab, vertGatePrefab;
    private GameObject northGate, southGate, eastGate, westGate;
    private bool gatesInstantiated;
    private float checkPlayerStatusInterval;
    private List<TriggerEvent> triggerEvents;
    private int targetPlayerID;
    private Player targetPlayer;
    /// <summary>
    /// Position in the room's chain: 0 starts on player contact, and each higher value is activated
    /// when the room before it clears.
    /// </summary>
    public int order;
    private SurvivalRoom[] survivalRooms;
    private Vector3 cameraLockPosition;
    private bool useCameraLock;
    private HazardRoom hazardRoom;
    [HideInInspector]
    public List<HazardRoom> hazardRoomList;
    private Transform checkpointTrans;

    #region Unity Functions

    void OnTriggerEnter2D(Collider2D col)
    {
        // Rooms with order above 0 have no trigger events, so they only start through
        // EnableNextRooms. A triggered room ignores further contacts.
        if (triggered || triggerEvents == null) return;
        foreach (TriggerEvent trigger in triggerEvents)
        {
            if (trigger.CheckCollision(col))
            {
                // Expects the matched collider to sit on a child of the player's object. The first
                // matching event wins.
                targetPlayer = col.transform.parent.GetComponent<Player>();
                targetPlayerID = targetPlayer.playerID;
                Activate();
                break;
            }
        }
    }

    public void Awake()
    {
        // Only the first room in the chain listens for contact. Both events accept a collider
        // tagged Player whose object carries one of the two names.
        if (order == 0)
        {
            triggerEvents = new List<TriggerEvent>();
            triggerEvents.Add(new TriggerEvent("AllyFloorContact", "Player", string.Empty)); //Player can set if trigger always after player lands and runs into it
            triggerEvents.Add(new TriggerEvent("IgnoreFloorContact", "Player", string.Empty)); //Player can set it to ignore floor max contacts to set off trigger
        }

        roomCleared = false;
        gatesInstantiated = false;
        checkPlayerStatusInterval = 1;

        if (horGatePrefab == null)
            horGatePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/HorGateUnit.prefab");

        if (vertGatePrefab == null)
            vertGatePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/VertGateUnit.prefab");

        // Optional. When present, Activate switches it on and adds it to the chain's hazard list,
        // which Disable shuts down.
        hazardRoom = GetComponent<HazardRoom>();
        checkpointTrans = transform.Find("Checkpoint");
    }

    public void Start()
    {
        Transform parent = transform;
        // Walks up from this object and searches each ancestor's subtree for a Room, so a survival
        // room nested anywhere under the Room's root finds it.
        while (roomScript == null)
        {
            if (parent == null)
                break;
            roomScript = parent.GetComponentInChildren<Room>();
            parent = parent.parent;
        }
        // Being triggered and cleared at once makes both OnTriggerEnter2D and Update return early,
        // so the room stays inert.
        if (roomScript == null)
        {
            // This is bad and should not happen if the prefabs are set up properly, but it does crash this script so we degrade gracefully here.
    		triggered = true;
    		roomCleared = true;
            return;
        }
        GameObject rootObject = roomScript.gameObject;
        roomPos = roomScript.transform.position;
        retractableWalls = rootObject.GetComponentsInChildren<RetractableWall>();
        
        //Get survival rooms order
        survivalRooms = rootObject.GetComponentsInChildren<SurvivalRoom>().OrderBy(x => x.order).ToArray();

        //Edge case for if there is only one survival rooms and printer rooms spawn enemies instead
        if (survivalRooms.Length <= 1)
        {
            enemyFactories = rootObject.GetComponentsInChildren<EnemyFactory>();
        }
        else
        {
            // In a chain, each room takes only the factories under its own object, so clearing one
            // stage does not wait on the other stages' enemies.
            enemyFactories = GetComponentsInChildren<EnemyFactory>();
        }

        // With no factories there is nothing to clear, so the room is marked done and never locks.
        if (enemyFactories.Length == 0)
        {
            triggered = true;
            roomCleared = true;
        }
    }

    #region Public Functions

    /// <summary>
    /// Builds one gate parent per side under this object and fills it with gate units on the Room's
    /// connection tiles. The gatesInstantiated guard keeps repeated activations from stacking
    /// duplicate gates.
    /// </summary>
    public void InstantiateWalls()
    {
        if (gatesInstantiated) return;
        roomScript.SetConnectionInfo();

        MapDirections[] cardinals = new MapDirections[] { MapDirections.North, MapDirections.South, MapDirections.East, MapDirections.West };

        //Initialize gate parent objects
        northGate = new GameObject();
        northGate.transform.SetParent(transform);
        northGate.name = "NorthGate";
        southGate = new GameObject();
        southGate.transform.SetParent(transform);
        southGate.name = "SouthGate";
        eastGate = new GameObject();
        eastGate.transform.SetParent(transform);
        eastGate.name = "EastGate";
        westGate = new GameObject();
        westGate.transform.SetParent(transform);
        westGate.name = "WestGate";

        foreach (MapDirections direction in cardinals)
        {
            List<Tile> connectionTiles = null;
            switch (direction)
            {
                case MapDirections.North:
                    connectionTiles = roomScript.topConnections;
                    break;
                case MapDirections.South:
                    connectionTiles = roomScript.bottomConnections;
                    break;
                case MapDirections.East:
                    connectionTiles = roomScript.rightConnections;
                    break;
                default:
                    connectionTiles = roomScript.leftConnections;
                    break;
            }

            if (connectionTiles == null) continue;

            for (int i = 0; i < connectionTiles.Count; i++)
            {
                //Don't instantiate in every tile
                Tile connectionTile = connectionTiles[i];

                Vector3 spawnPos = new Vector3(connectionTile.col, connectionTile.row, roomPos.z);

                GameObject obj = null;

                // With 10 top connections, units go at indices 0, 4 and 8. Side connections get a
                // unit on every tile.
                if (direction == MapDirections.North || direction == MapDirections.South)
                {
                    if (i % 4 != 0) // Only 1/4 of the top/bottom connections get walls. The thicc boiis can walk through the gaps!
                        continue;
                    obj = Instantiate(horGatePrefab, roomPos, Quaternion.identity);
                }
                else
                {
                    obj = Instantiate(vertGatePrefab, roomPos, Quaternion.identity);
                }

                GameObject gateCollider = null;

                //Finalize gate positioning
                switch (direction)
                {
                    case MapDirections.North:
                        obj.transform.SetParent(northGate.transform);
                        gateCollider = obj.transform.Find("NorthCollider").gameObject;
                        break;
                    case MapDirections.South:
                        obj.transform.SetParent(southGate.transform);
                        gateCollider = obj.transform.Find("SouthCollider").gameObject;
                        // South, east and west negate the row and add fixed shifts. A south tile
                        // at row 10 is offset by y = -13.5, and an east tile at column 5, row 3 is
                        // offset by (6, -4).
                        spawnPos.y = -spawnPos.y + -3.5f;
                        break;
                    case MapDirections.East:
                        obj.transform.SetParent(eastGate.transform);
                        gateCollider = obj.transform.Find("EastCollider").gameObject;
                        spawnPos.x += 1;
                        spawnPos.y = -spawnPos.y + -1;
                        break;
                    default:
                        obj.transform.SetParent(westGate.transform);
                        gateCollider = obj.transform.Find("WestCollider").gameObject;
                        spawnPos.y = -spawnPos.y + -1;
                        break;
                        
                }

                gateCollider.SetActive(true);

                obj.transform.position += spawnPos;

                // The first east or west unit is cloned upward into WallGenerator.wallHeight extra
                // units, each one tile higher. For example, a height of 3 adds units at +1, +2 and
                // +3.
                if (i == 0)
                {
                    if (direction == MapDirections.East || direction == MapDirections.West)
                    {
                        for (int j = 0; j < WallGenerator.wallHeight; j++)
                        {
                            // Clones come from the unit after it has been positioned, so they
                            // inherit its offset. Each clone joins the same gate parent with its
                            // side collider enabled.
                            GameObject wallSectionObj = Instantiate(obj, obj.transform.position, Quaternion.identity);
                            wallSectionObj.transform.position = new Vector3(wallSectionObj.transform.position.x, wallSectionObj.transform.position.y + j + 1f, wallSectionObj.transform.position.z);

                            if (direction == MapDirections.East)
                            {
                                wallSectionObj.transform.SetParent(eastGate.transform);
                                wallSectionObj.transform.Find("EastCollider").gameObject.SetActive(true);
                            } else
                            {
                                wallSectionObj.transform.SetParent(westGate.transform);
                                wallSectionObj.transform.Find("WestCollider").gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
        gatesInstantiated = true;
    }

    /// <summary>
    /// Locks the room once. When the previous room in the chain passes its gates and walls, they
    /// are reused and not rebuilt; otherwise the room builds its own. Also starts every factory
    /// and, for order 0 only, gathers players and sets checkpoints.
    /// </summary>
    public void Activate(GameObject[] gates = null, RetractableWall[] wallScripts = null)
    {
        if (triggered) return;
        triggered = true;
        int colCount = roomScript.tileGrid.ColCount, rowCount = roomScript.tileGrid.RowCount;
        // Centre of the tile grid, one unit up, with rows running downward. A 20x12 room at the
        // origin gives (10, -5, 0), and since 20 <= 22 and 12 <= 14 the camera locks there. A
        // 30-column room gets no lock.
        cameraLockPosition = roomScript.transform.position + new Vector3(colCount, -rowCount) * 0.5f + Vector3.up;
        useCameraLock = colCount <= maxColCountForHoriLock && rowCount <= maxRowCountForVertLock;
        if (useCameraLock) // Use omnidirectional camera lock if the room is smaller than the outter camera bounds
        {
            SetCameraLock(true, colCount <= maxColCountForHoriLock, rowCount <= maxRowCountForVertLock);
        }

        // Make sure all existing enemies that got lost in cross room aggro's are accounted for when room locks
        Enemy enemy;
        foreach (EnemyFactory factory in enemyFactories)
        {
            for (int i = 0; i < factory.spawnedEnemies.Count; i++)
            {
                enemy = factory.spawnedEnemies[i];
                // Keeps only enemies whose last tile belongs to a room with this room's name.
                // Stepping i back after RemoveAt keeps the enemy that shifts into slot i from
                // being skipped.
                if (roomScript.name != Level.tileGrid[enemy.lastTileRow, enemy.lastTileCol].roomStub.name)
                {
                    factory.spawnedEnemies.RemoveAt(i);
                    i--;
                }
            }
            factory.spawning = true;
        }

        if (gates != null && wallScripts != null) //if provided with gate and connetions lock job is already done!
        {
            northGate = gates[0];
            southGate = gates[1];
            eastGate = gates[2];
            westGate = gates[3];
            retractableWalls = wallScripts;
        }
        else if (roomScript != null) //will only spawn gates and check connections if script is at room level
        {
            InstantiateWalls();
            ToggleGates(true);
            //Activate directional gates
            foreach (RetractableWall retractableWall in retractableWalls)
            {
                // A wall rises when every direction flag in its wallType is among the Room's
                // allowed connections, or when it is typed Everything or 0. For example, a
                // North|East wall rises only if both North and East are allowed.
                if ((retractableWall.wallType & roomScript.AllowedConnections) == retractableWall.wallType ||
                    retractableWall.wallType == MapDirections.Everything || retractableWall.wallType == 0)
                    retractableWall.Activate(false);
            }
        }

        //Activate hazard rooms if any exist
        if (hazardRoom != null)
        {
            hazardRoom.HazardTriggered(true);
            // This may be the previous room's list, handed over in EnableNextRooms, so hazards
            // accumulate across the chain and are shut down together.
            if (hazardRoomList == null)
            {
                hazardRoomList = new List<HazardRoom>();
            }
            hazardRoomList.Add(hazardRoom);
        }

        //Only send to checkpoint and play sound on first activation
        if (order > 0) return;
        foreach (Player player in GameController.activePlayers)
        {
            //Move all other players to the triggering player
            if (player.playerID != targetPlayerID)
            {
                player.RequestTeleportMoveToLocation(targetPlayer.transform.position);
            }
            //Set checkpoint loc and fall raycast internal record to start position to avoid room transition skip back death zone
            if (checkpointTrans != null)
            {
                player.lastCheckpoint = checkpointTrans.position;
                player.fall.preFallPos = checkpointTrans.position;
            }
        }
        Player.OnSurvivalRoomEnter();
        SoundManager.PlayAudio("RoomLock");
    }

    /// <summary>
    /// Locking moves the camera to cameraLockPosition with the requested axis flags. Unlocking
    /// calls the same method with the fourth argument set to true and without the axis arguments.
    /// </summary>
    private void SetCameraLock(bool status, bool horiLock = false, bool vertLock = false)
    {
        if (status)
        {
            GameController.cameraController.OverrideAndMoveCameraToLocation(null, cameraLockPosition
                , cameraLerpTime, false, true, vertLock, horiLock);
        } else
        {
            GameController.cameraController.OverrideAndMoveCameraToLocation(null, cameraLockPosition
                , cameraLerpTime, true, true);
        }
    }

    /// <summary>
    /// Ends the lock. roomStatus false marks a failed run: a rumble plays in place of the win
    /// sound, and no chest spawns. skipGateLogic leaves gates, walls, camera and hazards as they
    /// are.
    /// </summary>
    public void Disable(bool roomStatus = true, bool skipGateLogic = false)
    {
        roomCleared = roomStatus;
        if (!skipGateLogic)
        {
            //Lower gates
            foreach (RetractableWall retractableWall in retractableWalls)
            {
                retractableWall.Disable();
            }

            ToggleGates(false);
            if (roomCleared)
            {
                StartCoroutine(PlayWinFX());
            } else
            {
                SoundManager.PlayAudio("Rumble");
            }

            //Disable camera lock
            if (useCameraLock)
            {
                SetCameraLock(false);
            }

            //Disable hazards in current room
            if (hazardRoomList != null)
            {
                foreach (HazardRoom hazard in hazardRoomList)
                {
                    if (hazard != null)
                    {
                        hazard.ForceShutdown();
                    }
                }
            }
        }
        //Spawn reward treasure chest
        if (spawnTreasureChest && roomCleared && GameController.GetAlivePlayerCount() > 0)
        {
            var loot = Globals.ChaosInst<TreasureChest>(TreasureChest.Prefab, transform.parent, transform.position);
            loot.lootTableName = treasureChestLootID;
            loot.preventElemental = true;
        }
    }

    public IEnumerator PlayWinFX()
    {
        yield return Globals.waitForHalf;
        SoundManager.PlayAudio("RoomVictoryUnlock");
    }

    /// <summary>
    /// All four gate fields must already be set, either by InstantiateWalls or by the handover in
    /// Activate.
    /// </summary>
    public void ToggleGates(bool enable = true)
    {
        northGate.SetActive(enable);
        southGate.SetActive(enable);
        eastGate.SetActive(enable);
        westGate.SetActive(enable);
    }

    public void Update()
    {
        if (!triggered || roomCleared) return;

        // Every checkPlayerStatusInterval (1, set in Awake), the stopwatch restarts and the party
        // is checked. A full wipe resets the chain.
        if (ChaosStopwatch.Check(intervalStopwatchID))
        {
            intervalStopwatchID = ChaosStopwatch.Begin(checkPlayerStatusInterval); // reset the stopwatch
            if (!CheckPlayers())
            {
                ResetSurvivalRooms(); //incase the player glitched through the bounds
            }
        }

        if (CheckSpawners())
        {
            // Gates drop only when this room's order equals the room count minus one, which is the
            // last room in a chain numbered from 0.
            bool skipGateLogic = !(order == survivalRooms.Length - 1);
            Disable(true, skipGateLogic);
            EnableNextRooms();
        }
    }
    #endregion

    /// <summary>
    /// Activates each room whose order is exactly one higher and passes it this room's gates, walls
    /// and hazard list. If no room has the next order, nothing is activated.
    /// </summary>
    public void EnableNextRooms()
    {
        for (int i = 0; i < survivalRooms.Length; i++)
        {
            if (survivalRooms[i].order == order + 1)
            {
                survivalRooms[i].hazardRoomList = hazardRoomList;
                survivalRooms[i].Activate(new GameObject[] { northGate, southGate, eastGate, westGate }, retractableWalls);
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one non-null player is not in the Dead state, and false for an empty
    /// or fully dead list.
    /// </summary>
    public bool CheckPlayers()
    {
        foreach (Player player in GameController.playerScripts)
        {
            if (player != null && player.currentStateName != "Dead")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the calling room runs the gate logic; the other rooms just have their cleared flag set
    /// to false. Every room is then untriggered and its factories are reset, so the chain can start
    /// over from order 0.
    /// </summary>
    private void ResetSurvivalRooms()
    {
        foreach (SurvivalRoom sRoom in survivalRooms)
        {
            sRoom.Disable(false, sRoom != this);
            sRoom.triggered = false;

            foreach (EnemyFactory factory in sRoom.enemyFactories)
            {
                factory.ResetFactory();
            }
        }
    }

    /// <summary>
    /// Returns true when each factory reports all its enemies cleared, and also for an empty array.
    /// </summary>
    public bool CheckSpawners()
    {
        foreach (EnemyFactory factory in enemyFactories)
        {
            if (!factory.AllEnemiesCleared())
            {
                return false;
            }
        }
        return true;
    }
    #endregion
}

/// <summary>
/// Matches a collider against optional name, tag and layer filters. An empty name or tag, or a
/// layer of -1, skips that check.
/// </summary>
public class TriggerEvent
{
    public string targetName;
    public string targetTag;
    public string targetLayerName;
    private int targetLayer = -1;//-1 disables layer check by default

    #region Constructors
    public TriggerEvent(string newTargetName = "", string newTargetTag = "", string newTargetLayer = "")
    {
        targetName = newTargetName;
        targetTag = newTargetTag;
        targetLayerName = newTargetLayer;
        if (targetLayerName != string.Empty)
        {
            // NameToLayer returns -1 for an unknown layer name, which also turns the layer check
            // off.
            targetLayer = LayerMask.NameToLayer(targetLayerName);
        }
    }
    #endregion

    #region Public Functions
    public bool CheckCollision(Collider2D col)
    {
        if (col == null) return false;
        if (targetName == string.Empty || col.gameObject.name == targetName) //if the name is provided, component must match the provided name
        {
            if (targetTag == string.Empty || col.CompareTag(targetTag)) //if tag is provided, component must contain it's tag
            {
                if (targetLayer == -1 || col.gameObject.layer == targetLayer) // if layer is specified the component must be in the given layer
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
