/*
 * Holds one room or hallway as a MonoBehaviour: its tile grid loaded from an XML tile map, its
 * connection tiles, its enemy and interactable lists, and flags that choose which generation steps
 * run. Generate pads the grid, builds the overlay, shifts child objects by the padding, runs the
 * decorators and then builds layers, walls, meshes, pits and checkpoints as the flags allow. Reset
 * reloads the grid and shifts children back. RoomConnectionInfo gathers connection tiles per side
 * for SetConnectionInfo. RoomStub keeps a small summary of a room and is read from a single
 * delimited JSON text asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Chaos;
using Chaos.TransformExtensions;

/// <summary>
/// Represents any single room or hallway
/// </summary>
[Serializable]
public class Room : MonoBehaviour, ISerializationCallbackReceiver
{
	/// <summary>
	/// Generate passes x, y, z, w to TileGrid.Padd in that order. OffsetChildren then moves
	/// children right by y and down by x, and GetWorldOrigin recognises a width difference of y + w
	/// = 16.
	/// </summary>
	public static Vector4 levelPadding		= new Vector4(8 + WallGenerator.wallHeight + 1, 8, 8, 8);
	public static Vector4 roomPadding		= new Vector4(4, 2, 4, 2);
	/// <summary>
	/// Load appends the room name and ".prefab" to this folder.
	/// </summary>
	public static string prefabPath			= "Assets/Data/Rooms/Prefabs/";
	public static string JSONPath			= "Assets/Data/Rooms/JSON/";

	[HideInInspector]
	public string name;
	public RoomType type;
	public ElementType element;

	[HideInInspector]
	public TileGrid tileGrid;

	/// <summary>
	/// When left empty, Generate uses "CastleBaseTileSet" for decoration. The raw value is still
	/// passed to InitLayerVertices and GenerateMeshes.
	/// </summary>
	[HideInInspector] public string forceTileSet = string.Empty;

	/// <summary>
	/// Reset reloads from this path only when it is not empty. LoadTMXFile adds ".xml" if the path
	/// lacks it.
	/// </summary>
	[HideInInspector] public string tmxPath;

	[HideInInspector] public List<Enemy> enemies;
	[HideInInspector] public List<EnemyFactory> enemyFactories;
	/// <summary>
	/// Counts placed enemies plus every enemy the factories can spawn, so it is usually larger than
	/// enemies.Count.
	/// </summary>
	[HideInInspector] public int totalEnemyCount;

	[HideInInspector] public List<GameObject> interactables;

	[HideInInspector] public MapDirections allowedExitMask = MapDirections.Everything;
	[HideInInspector] public MapDirections requiredExitMask;
	[HideInInspector] public MapDirections optionalConnections;
	[HideInInspector] public MapDirections requiredConnections;

	/// <summary>
	/// Unity serialization skips these lists, so they stay null until SetConnectionInfo fills them.
	/// </summary>
	[NonSerialized] public List<Tile> topConnections;
	[NonSerialized] public List<Tile> bottomConnections;
	[NonSerialized] public List<Tile> rightConnections;
	[NonSerialized] public List<Tile> leftConnections;

	[NonSerialized] public List<Tile> allConnections;

	[HideInInspector] public bool generateMeshes;
	[HideInInspector] public bool generateWalls;
	[HideInInspector] public bool generatePits;
	[HideInInspector] public bool generateOverlay;
	[HideInInspector] public bool generatePadding;
	[HideInInspector] public bool generateCheckpoints;

	[HideInInspector] public bool runDecorator;
	[HideInInspector] public bool generateNodeMap;
	[HideInInspector] public bool randomEnemies;
	[HideInInspector] public bool randomInteractables;
	[HideInInspector] public bool randomPits;

	public Transform enemiesTrans;
	public Transform interactablesTrans;

	/// <summary>
	/// Both read the current tileGrid. After Generate pads the grid, they include the padding; a
	/// null tileGrid throws here.
	/// </summary>
	public int Width { get { return tileGrid.ColCount; } }
	public int Height { get { return tileGrid.RowCount; } }

	public MapDirections AllowedConnections { get { return optionalConnections | requiredConnections; } }

	/// <summary>
	/// Finds the "Enemies" child on first use. Unity's overloaded == also treats a destroyed cached
	/// transform as null, so the lookup repeats.
	/// </summary>
	public Transform EnemiesTrans
	{
		get
		{
			if (enemiesTrans == null)
			{
				enemiesTrans = transform.Find("Enemies");
			}
			return enemiesTrans;
		}
	}

	public Transform InteractablesTrans
	{
		get
		{
			if (interactablesTrans == null)
			{
				interactablesTrans = transform.Find("Interactables");
			}
			return interactablesTrans;
		}
	}
	
	#region SETUP

	public void Start()
	{
		InitEntityLists();
	}

	/// <summary>
	/// Expects "Enemies" and "Interactables" children; Find returns null for a missing one, and the
	/// next use throws. Lists are cleared before refilling, so repeated calls do not duplicate
	/// entries.
	/// </summary>
	public void InitEntityLists()
	{
		enemiesTrans = transform.Find("Enemies");
		if (enemies == null) { enemies = new List<Enemy>(); }
		if (enemyFactories == null) { enemyFactories = new List<EnemyFactory>(); }

		// populate enemies lists
		enemies.Clear();
		enemies.AddRange(enemiesTrans.GetComponentsInChildren<Enemy>());
		enemyFactories.Clear();
		enemyFactories.AddRange(enemiesTrans.GetComponentsInChildren<EnemyFactory>());

		// get the true enemy count by looping through the number of enemies each factory will spawn
		totalEnemyCount = enemies.Count;
		foreach (EnemyFactory factory in enemyFactories)
		{
			// For example, 3 placed enemies plus one factory with 2 cycles of 4 enemies gives 3 +
			// 2 × 4 = 11.
			totalEnemyCount += factory.maxSpawnCycles * factory.enemiesPerCycle;
		}

		// Adds to a shared static total, so calling this twice for one room counts its enemies
		// twice.
		Level.totalEnemyCount += totalEnemyCount;

		// populate entity lists
		interactablesTrans = transform.Find("Interactables");
		if (interactables == null) { interactables = new List<GameObject>(); }
		interactables.Clear();

		// Iterating a Transform visits only direct children, so nested objects are not listed
		// separately.
		foreach (Transform child in interactablesTrans)
		{
			interactables.Add(child.gameObject);
		}
	}

	#endregion SETUP

	/// <summary>
	/// Generates textures and meshes based on this object's tileMap
	/// </summary>
	public void Generate()
	{
		// apply padding if walls or meshes will be generated
		Vector4 branchedPadding = Vector4.zero;
		if (generateWalls || generateOverlay)
		{
			branchedPadding = levelPadding;
			// Padd returns the grid that replaces the field, so Width and Height grow by the
			// padding from here on.
			tileGrid = tileGrid.Padd((int)levelPadding.x, (int)levelPadding.y, (int)levelPadding.z, (int)levelPadding.w);
			tileGrid.FinalizeTerrain();

			if (generateOverlay)
			{
				StartCoroutine(OverlayGenerator.GenerateOverlay(tileGrid));
				// Blocks until OverlayGenerator clears its static in-progress flag, so the steps
				// below see a finished overlay.
				while (OverlayGenerator.overlayGenerationInProgress) { /* wait until coroutine's done */ }
			}
		}

		// decorators move entities around, so child position fixups need to be applied beforehand
		if (branchedPadding != Vector4.zero)
		{
			// branchedPadding is non-zero only when walls or overlay were requested, so an
			// unpadded grid leaves children where they are.
			OffsetChildren(transform, branchedPadding);
		}

		DecorationApplier.ApplyAllDecorations(transform, tileGrid, this);

		string tileSetName = forceTileSet == string.Empty ? "CastleBaseTileSet" : forceTileSet;
		OrganicPathGenerator.GenerateOrganicPaths(tileGrid, TileSet.Factory(tileSetName));

		// The global decorator runs in two passes around the room or hallway decoration, with the
		// last argument choosing the pass.
		Decorator.DecorateByTileSet(tileSetName, tileGrid, DecorationMode.Global, this, 0);
		global::LevelGenerator.EnemyDecorator.InitializeDecorator();

		// after global decorator
		if (type != RoomType.Hallway)
		{
			if (randomEnemies)
			{
				LevelGenerator.EnemyDecorator.Decorate(tileGrid, this);
			}

			if (randomInteractables)
			{
				Decorator.DecorateByTileSet(tileSetName, tileGrid, DecorationMode.Room, this, 0);
			}
		}
		else
		{
			var sections = new List<Tuple<TileGridSection, Room>>();
			// Treats the whole hallway grid, from (0, 0) over every row and column, as a single
			// section.
			var section = new TileGridSection(tileGrid, 0, 0, tileGrid.RowCount, tileGrid.ColCount);
			var tuple = new Tuple<TileGridSection, Room>(section, this);
			sections.Add(tuple);
			HallwayDecorator.DecorateByTileSet(tileSetName, sections);
		}

		Decorator.DecorateByTileSet(tileSetName, tileGrid, DecorationMode.Global, this, 1);
		// Cleared after the second global pass so the next room starts without recorded decoration
		// positions.
		Decoration.ClearGlobalPositions();

		// only initialize layers if meshes are to be built
		if (generateMeshes || generateWalls || generatePits)
		{
			// Layer vertices must exist before walls, meshes or pits are built. Checkpoints alone
			// do not trigger this step.
			tileGrid.InitLayerVertices(true, forceTileSet);
		}

		if (generateWalls)
		{
			WallGenerator.GenerateWalls(tileGrid, transform, true);
		}

		if (generateMeshes)
		{
			MeshGenerator.GenerateMeshes(tileGrid, transform, forceTileSet, true);
		}

		if (generatePits)
		{
			PitGenerator.GeneratePits(tileGrid, transform);
		}

		if (generateCheckpoints)
		{
			CheckpointGenerator.GenerateCheckpoints(tileGrid, transform);
		}
	}
	
	/// <summary>
	/// Resets child positions, destroys generated objects and reloads the tmx file
	/// </summary>
	public void Reset()
	{
		foreach (Transform child in transform)
		{
			// Sets each direct child's world position to the origin before removing generated
			// objects and shifting grandchildren.
			child.transform.position = Vector3.zero;
		}
		
		transform.Find("Meshes").DestroyChildren();
		transform.Find("Colliders").DestroyChildren();
		DestroyGeneratedObjects();

		// Taken before reloading, so these are the padded sizes if Generate ran.
		int prevRowCount = tileGrid.RowCount;
		int prevColCount = tileGrid.ColCount;

		if (tmxPath != string.Empty)
		{
			LoadTMXFile(tmxPath);
		}

		if (prevRowCount != tileGrid.RowCount || prevColCount != tileGrid.ColCount)
		{
			// take away vertical padding amount from both above and below
			float vPadding = prevRowCount - tileGrid.RowCount;
			// Undoes Generate's padding. With h = wallHeight, rows shrink by (8 + h + 1) + 8 = 17
			// + h, giving top = (17 + h − h − 1) / 2 = 8 and bottom = 9 + h, which equals
			// levelPadding.x. Columns shrink by 16, giving 8 per side. Children then move left 8
			// and up 9 + h.
			float newVPaddingTop = (vPadding - WallGenerator.wallHeight - 1) / 2;
			float newVPaddingBottom = vPadding - newVPaddingTop;

			// take away horizontal padding amount throughout
			float newHPadding = ((prevColCount - tileGrid.ColCount) / 2f);

			Room.OffsetChildren(transform, new Vector4(-newVPaddingBottom, -newHPadding, -newVPaddingTop, -newHPadding));
		}
	}

	public void DestroyGeneratedObjects()
	{
		List<GameObject> destroyList = new List<GameObject>();

		// GetComponentsInChildren includes this room's own transform but skips inactive objects by
		// default. Matches are collected first and destroyed afterwards, so the hierarchy is not
		// changed while it is being read.
		Transform[] allChildren = this.GetComponentsInChildren<Transform>();
		foreach (Transform objTransform in allChildren)
		{
			if (objTransform.gameObject.name.Contains(Globals.generatedPostfix))
			{
				destroyList.Add(objTransform.gameObject);
			}
		}
		destroyList.ForEach(delegate(GameObject child) { DestroyImmediate(child); });
	}

	#region SERIALIZATION

	/// <summary>
	/// Rebuilds both lists from the hierarchy each time Unity serializes. A missing "Enemies" or
	/// "Interactables" child just leaves the matching list empty.
	/// </summary>
	public void OnBeforeSerialize()
	{
		if (enemies == null) { enemies = new List<Enemy>(); }
		enemies.Clear();
		Transform enemiesObject = transform.Find("Enemies");
		if (enemiesObject != null)
		{
			Enemy[] enemiesFound = enemiesObject.GetComponentsInChildren<Enemy>();
			if (enemiesFound != null && enemiesFound.Length > 0)
			{
				enemies.AddRange(enemiesFound);
			}
		}

		if (interactables == null) { interactables = new List<GameObject>(); }
		interactables.Clear();
		Transform entitiesObject = transform.Find("Interactables");
		if (entitiesObject == null) { return; }
		foreach (Transform child in entitiesObject)
		{
			interactables.Add(child.gameObject);
		}
	}

	public void OnAfterDeserialize()
	{
	}

	public void LoadTMXFile(string newTMXPath)
	{
		if (!newTMXPath.EndsWith(".xml"))
		{
			newTMXPath += ".xml";
		}

		TMXFile t = new TMXFile(newTMXPath);
		// If parsing fails, the old tileGrid and connection data stay in place.
		if (t.ParseData())
		{
			tileGrid = new TileGrid(t.tileMap);
			SetConnectionInfo();
		}
	}
	#endregion SERIALIZATION

	/// <summary>
	/// Moves only grandchildren, skipping the "Meshes" and "Colliders" branches and any object
	/// whose name contains "(!)". Offset y shifts right and offset x shifts down, in world space.
	/// </summary>
	public static void OffsetChildren(Transform parentTrans, Vector4 paddingOffset)
	{
		foreach (Transform child in parentTrans)
		{
			if (child.gameObject.name == "Meshes" || child.gameObject.name == "Colliders") { continue; }

			foreach (Transform grandchild in child.transform)
			{
				if (grandchild == child || grandchild.gameObject.name.Contains("(!)")) { continue; }
				grandchild.transform.position += new Vector3(paddingOffset.y, -paddingOffset.x, 0);
			}
		}
	}

	public static Room Load(string name, bool instantiate = true, Transform parentTrans = null, Vector2? spawnPosition = null)
	{
		if (!instantiate)
		{
			// Returns the Room component of the bundled prefab without creating an instance.
			return ChaosBundle.GetWithComponent<Room>(prefabPath + name + ".prefab");
		}

		Room room;
		GameObject roomObject = ChaosBundle.Get(prefabPath + name + ".prefab");
		{
			// The instance is created with no parent and is then parented and positioned below. A
			// Vector2 spawn position gets z = 0.
			room = Globals.ChaosInst<Room>(roomObject, null);
		}

		if (parentTrans != null)
		{
			room.transform.SetParent(parentTrans);
		}

		if (spawnPosition != null)
		{
			room.transform.position = spawnPosition.Value;
		}

		return room;
	}

	public void SetConnectionInfo()
	{
		// With no grid the method returns early, leaving any earlier connection data as it was.
		if (tileGrid == null) { return; }

		RoomConnectionInfo connectionInfo = GetConnectionInfo(tileGrid);

		// set member access flags
		optionalConnections	= connectionInfo.optionalConnections;
		requiredConnections	= connectionInfo.requiredConnections;

		// set member tile lists
		topConnections		= connectionInfo.topConnections;
		bottomConnections	= connectionInfo.bottomConnections;
		rightConnections	= connectionInfo.rightConnections;
		leftConnections		= connectionInfo.leftConnections;
		allConnections		= connectionInfo.allConnections;
	}

	/// <summary>
	/// Scans rows then columns, so each list holds tiles in that order. Each matched tile goes into
	/// one side list and allConnections; a connection type outside these eight cases is only added
	/// to allConnections and sets no flag.
	/// </summary>
	public static RoomConnectionInfo GetConnectionInfo(TileGrid tileGrid)
	{
		RoomConnectionInfo connectionInfo = new RoomConnectionInfo();

		for (int row = 0; row < tileGrid.RowCount; row++)
		{
			for (int col = 0; col < tileGrid.ColCount; col++)
			{
				if (tileGrid[row, col] == null || tileGrid[row, col].connection == Tile.ConnectionType.NoConnection) { continue; }

				connectionInfo.allConnections.Add(tileGrid[row, col]);

				// configure inside vars
				switch (tileGrid[row, col].connection)
				{
					case Tile.ConnectionType.TopOptional:
						connectionInfo.optionalConnections |= MapDirections.North;
						connectionInfo.topConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.TopOptional;
						break;
					case Tile.ConnectionType.BottomOptional:
						connectionInfo.optionalConnections |= MapDirections.South;
						connectionInfo.bottomConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.BottomOptional;
						break;
					case Tile.ConnectionType.RightOptional:
						connectionInfo.optionalConnections |= MapDirections.East;
						connectionInfo.rightConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.RightOptional;
						break;
					case Tile.ConnectionType.LeftOptional:
						connectionInfo.optionalConnections |= MapDirections.West;
						connectionInfo.leftConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.LeftOptional;
						break;
					case Tile.ConnectionType.TopRequired:
						connectionInfo.requiredConnections |= MapDirections.North;
						connectionInfo.topConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.TopRequired;
						break;
					case Tile.ConnectionType.BottomRequired:
						connectionInfo.requiredConnections |= MapDirections.South;
						connectionInfo.bottomConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.BottomRequired;
						break;
					case Tile.ConnectionType.RightRequired:
						connectionInfo.requiredConnections |= MapDirections.East;
						connectionInfo.rightConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.RightRequired;
						break;
					case Tile.ConnectionType.LeftRequired:
						connectionInfo.requiredConnections |= MapDirections.West;
						connectionInfo.leftConnections.Add(tileGrid[row, col]);
						tileGrid[row, col].connection = Tile.ConnectionType.LeftRequired;
						break;
				}
			}
		}

		return connectionInfo;
	}

	#region LOADING ROOMS

	// return the origin in world terms, interactable trans is a good node
	public Vector2 GetWorldOrigin(TileGrid tileGrid)
	{
		// Only a difference of 0, 4 or the level padding width is handled. Any other value is logged and the
		// origin is not shifted.
		float padding = tileGrid.ColCount - Width;
		Vector2 vPadding = Vector2.zero;

		if (padding == 4) { vPadding = new Vector2(2, -4); }
		else if (padding == levelPadding.y + levelPadding.w)	{ vPadding = new Vector2(levelPadding.y, -levelPadding.x); }
		else if (padding != 0) { Debug.Log(name + " has unknown width padding: " + padding / 2 + ". decorator can't figure out how to place prefabs"); }

		return (Vector2) InteractablesTrans.position - vPadding;
	}
	#endregion LOADING ROOMS
}

public class RoomConnectionInfo
{
	public MapDirections optionalConnections;
	public MapDirections requiredConnections;

	public List<Tile> topConnections;
	public List<Tile> bottomConnections;
	public List<Tile> rightConnections;
	public List<Tile> leftConnections;

	public List<Tile> allConnections;

	/// <summary>
	/// Creates the lists empty so GetConnectionInfo can add to them at once. Both direction masks
	/// start at their default zero value.
	/// </summary>
	public RoomConnectionInfo()
	{
		topConnections		= new List<Tile>();
		bottomConnections	= new List<Tile>();
		rightConnections	= new List<Tile>();
		leftConnections		= new List<Tile>();

		allConnections		= new List<Tile>();
	}
}

/// <summary>
/// stores a subset of common room parameters 
/// </summary>
public class RoomStub
{
	public string name;
	public RoomType type;

	public int width;
	public int height;

	public ElementType element;

	public MapDirections optionalConnections;
	public MapDirections requiredConnections;

	/// <summary>
	/// One shared instance is reused for every yield in the coroutine LoadAll.
	/// </summary>
	static WaitForFixedUpdate fixedWait = new WaitForFixedUpdate();

	public RoomStub(RoomType newType) { type = newType; }
	public RoomStub(RoomStub stub)
	{
		this.name = stub.name;
		this.type = stub.type;
		this.width = stub.width;
		this.height = stub.height;

		this.element = stub.element;
		this.optionalConnections = stub.optionalConnections;
		this.requiredConnections = stub.requiredConnections;
	}

	/// <summary>
	/// Reads Width and Height, so the room must already have a tileGrid.
	/// </summary>
	public RoomStub(Room room)
	{
		this.name = room.name;
		this.type = room.type;
		this.width = room.Width;
		this.height = room.Height;

		this.element = room.element;
		this.optionalConnections = room.optionalConnections;
		this.requiredConnections = room.requiredConnections;
	}

	public MapDirections AllowedConnections { get { return optionalConnections | requiredConnections; } }	

	public static List<RoomStub> LoadAll()
	{
		List<RoomStub> fullList = new List<RoomStub>();
		string filePath = "Assets/Data/Rooms/RoomDB.json";
		string roomDB = ChaosBundle.Get<TextAsset>(filePath).text;

		int prevIndex = 0;
		// Records are separated by the five-character marker "!=-=!", hence the +5 skip. Text
		// after the last marker is ignored, and a file with no marker gives an empty list.
		int curIndex = roomDB.IndexOf("!=-=!");
		while (curIndex >= 0)
		{
			RoomStub stub = JsonUtility.FromJson<RoomStub>(roomDB.Substring(prevIndex, curIndex - prevIndex));
			fullList.Add(stub);
			prevIndex = curIndex + 5;
			curIndex = roomDB.IndexOf("!=-=!", prevIndex);
		}

		return fullList;
	}

	/// <summary>
	/// Appends to the given list without clearing it, one record per fixed update. Callers see the
	/// list grow across frames.
	/// </summary>
	public static IEnumerator LoadAll(List<RoomStub> givenList)
	{
		string filePath = "Assets/Data/Rooms/RoomDB.json";
		string roomDB = ChaosBundle.Get<TextAsset>(filePath).text;
		string endIndexStr = "!=-=!";

		int startIndex = 0;
		int curIndex = roomDB.IndexOf(endIndexStr);
		while (curIndex >= 0)
		{
			RoomStub stub = JsonUtility.FromJson<RoomStub>(roomDB.Substring(startIndex, curIndex - startIndex));
			givenList.Add(stub);
			startIndex = curIndex + 5;
			curIndex = roomDB.IndexOf(endIndexStr, startIndex);
			yield return fixedWait;
		}
	}
}
