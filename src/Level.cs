/*
 * Holds the static state of the current floor, shared between generation and play.
 * LevelGenerator.Generate rebuilds tileGrid, zeroes the enemy counters and copies element into
 * prevElement. SetMinMaxPositions fills the tile bounds, SetExitAndStorePositions clears the found
 * flags and fills the exit and portal positions from GridRoomTupleList, and SetStartPosition reads
 * startPosition. The list and dictionary properties create their backing collections on first
 * access, so reading them never yields null.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Level
{
	public static Transform levelContainer;
	
	public static Vector2 startPosition = Vector2.zero;
	public static Vector2 exitPosition = Vector2.zero;
	public static Vector2 itemStorePortalOutPosition = Vector2.zero;
	public static Vector2 itemStorePortalInPosition = Vector2.zero;
	public static Vector2 skillStorePortalOutPosition = Vector2.zero;
	public static Vector2 skillStorePortalInPosition = Vector2.zero;
	public static Vector2 miscRoomPortalOutPosition = Vector2.zero;
	public static Vector2 miscRoomPortalInPosition = Vector2.zero;
	
	public static bool exitFound = false;
	public static bool itemStoreFound = false;
	public static bool skillStoreFound = false;
	public static bool miscRoomFound = false;
	
	public static TileGrid tileGrid;

	/// <summary>
	/// World-space bounds stored as (column, -row), so minTileGridPosition.y is the top edge and is
	/// greater than maxTileGridPosition.y.
	/// </summary>
	public static Vector2 minTileGridPosition;
	public static Vector2 maxTileGridPosition;	
	
	/// <summary>
	/// Midpoint of the occupied bounds: with min (2,-5) and max (40,-30) this gives (21,-17.5).
	/// </summary>
	public static Vector2 AvgTileGridPosition { get { return 0.5f * (minTileGridPosition + maxTileGridPosition); } }
	
	public static string tileSetName;
	
	static Dictionary<string, Room> loadedRoomDict;
	public static Dictionary<string, Room> LoadedRoomDict { get { return (loadedRoomDict == null) ? (loadedRoomDict = new Dictionary<string, Room>()) : loadedRoomDict; } }
	
	static List<Tuple<TileGridSection, Room>> gridRoomTupleList;
	public static List<Tuple<TileGridSection, Room>> GridRoomTupleList { get { return (gridRoomTupleList == null) ? (gridRoomTupleList = new List<Tuple<TileGridSection, Room>>()) : gridRoomTupleList; } }
	
	static List<Tuple<TileGridSection, Room>> gridHallTupleList;
	public static List<Tuple<TileGridSection, Room>> GridHallTupleList { get { return (gridHallTupleList == null) ? (gridHallTupleList = new List<Tuple<TileGridSection, Room>>()) : gridHallTupleList; } }
	
	static List<Room> currentRoomList;
	public static List<Room> CurrentRoomList { get { return (currentRoomList == null) ? (currentRoomList = new List<Room>()) : currentRoomList; } }
	
	static List<Room> currentHallList;
	public static List<Room> CurrentHallList { get { return (currentHallList == null) ? (currentHallList = new List<Room>()) : currentHallList; } }
	
	public static int totalEnemyCount = 0;
	public static int enemiesDefeatedCount = 0;
	/// <summary>
	/// A floor with no counted enemies reads as fully cleared (1). Otherwise 3 of 4 defeated gives
	/// 0.75, and the clamp holds the result at 1 if defeats ever outrun the total.
	/// </summary>
	public static float EnemyDefeatedPercentage { get { return (totalEnemyCount == 0) ? 1f : Mathf.Clamp01((float)enemiesDefeatedCount / (float)totalEnemyCount); } }
	
	public static ElementType element = ElementType.Neutral;
	public static ElementType prevElement = ElementType.Neutral;
	
	public static bool resetUsedRooms = true;
}
