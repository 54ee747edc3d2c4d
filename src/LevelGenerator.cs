/*
 * Builds a whole floor as a coroutine, yielding a frame between stages so the loading screen can
 * redraw its progress list. The layout stage starts LayoutGenerator and polls it each frame,
 * throwing the attempt away and retrying when it reports no connections or overruns a time budget
 * that adapts to past load times. After that the steps run in a fixed order on Level.tileGrid:
 * terrain and overlay, decorations, then walls, meshes, pits and checkpoints, then bounds,
 * minimap, node map and player placement. Listeners on levelGeneratedEventHandlers run last, after
 * the loading screen fades and the timer resumes.
 */
using System.Collections;
using UnityEngine;

public class LevelGenerator
{
	static EnemyDecorator _enemyDecorator;
	public static EnemyDecorator EnemyDecorator
	{
		get
		{
			if (_enemyDecorator == null)
			{
				_enemyDecorator = new EnemyDecorator();
			}
			return _enemyDecorator;
		}
	}

	/// <summary>
	/// lastLoadTime holds an attempt's start time until UpdateLastLoadTime turns it into elapsed
	/// seconds; failsafeTime is the running average that sets the layout time budget.
	/// </summary>
	static float lastLoadTime = 0f;
	static float failsafeTime = 10f; //this updates as rooms are loaded

	public delegate void LevelGeneratedEventHandler();
	public static LevelGeneratedEventHandler levelGeneratedEventHandlers;

	/// <summary>
	/// Converts the start time stored when the layout attempt began into elapsed seconds and blends
	/// it into failsafeTime at a 0.2 weight. Example: failsafeTime 10 and a 5-second attempt give
	/// 10*0.8 + 5*0.2 = 9, so the next budget at 1.75 times is 15.75 seconds.
	/// </summary>
	public static void UpdateLastLoadTime()
	{
		lastLoadTime = Time.time - lastLoadTime;
		failsafeTime = failsafeTime * 0.8f + lastLoadTime * 0.2f;
	}

	/// <summary>
	/// Progress text state: finished stage lines accumulate after the opening color tag, and the
	/// current stage line follows the closing tag in the default color.
	/// </summary>
	static string loadingScreenMsgBase = "<color=#333333>";
	static string loadingScreenMsgInactive = string.Empty;
	static string loadingScreenMsgActive = string.Empty;
	static int loadingScreenMsgIndex = 0;

	/// <summary>
	/// Must be run through StartCoroutine; inst also hosts the overlay and node map coroutines.
	/// </summary>
	public static IEnumerator Generate(MonoBehaviour inst, int width = 512, int height = 512)
	{
		// This grid is replaced by a fresh one at each layout attempt below.
		Level.tileGrid = new TileGrid(width, height);
		Level.totalEnemyCount = 0;
		Level.enemiesDefeatedCount = 0;
		EnemyDecorator.InitializeDecorator();
		
		Level.prevElement = Level.element;

		bool layoutGeneratorStarted = false;
		bool layoutGeneratorComplete = false;

		GameController.loadingScreen.SetPromptText(string.Empty);
		// Stays paused until the floor is ready.
		GameController.pauseTimer = true;

		loadingScreenMsgInactive = loadingScreenMsgBase;
		loadingScreenMsgActive = string.Empty;
		loadingScreenMsgIndex = 0;
		
		//Create floor layout
		UpdateLoadingScreenMessage();
		yield return null;
		int levelStopwatchID = -1;
		// Each frame takes one step: start an attempt, mark it complete once LayoutGenerator stops
		// generating, or abort it when no connections exist or the stopwatch, set to 1.75 times
		// failsafeTime (17.5 seconds from the initial 10), runs out.
		while (!layoutGeneratorComplete)
		{
			if (LayoutGenerator.forceQuitGenerate)
			{
				// Waits only a single frame for a still-running generator before clearing the
				// flag.
				if (LayoutGenerator.isGenerating)
				{
					yield return null;
				}
				LayoutGenerator.forceQuitGenerate = false;
				Debug.Log("Error creating floor. Retrying...");

				// After the DestroyImmediate in the abort branch, Unity's overloaded null check
				// reports the container as null, so it is not destroyed a second time.
				if (Level.levelContainer != null)
				{
					GameObject.Destroy(Level.levelContainer.gameObject);
				}

				layoutGeneratorStarted = false;
				layoutGeneratorComplete = false;

				GameController.loadingScreen.SetPromptText(string.Empty);
				// The progress list restarts, so message keys count from 0 again.
				loadingScreenMsgInactive = loadingScreenMsgBase;
				loadingScreenMsgActive = string.Empty;
				loadingScreenMsgIndex = 0;

				UpdateLoadingScreenMessage();
				yield return null;
			}

			if (!layoutGeneratorStarted)
			{
				Level.levelContainer = new GameObject("LevelContainer").transform;
				Level.tileGrid = new TileGrid(width, height);
				LayoutGenerator.StartGenerator(inst, Level.tileGrid);
				layoutGeneratorStarted = true;
				levelStopwatchID = ChaosStopwatch.Begin(failsafeTime * 1.75f);
				lastLoadTime = Time.time;
			}
			else if (!LayoutGenerator.isGenerating)
			{
				layoutGeneratorComplete = true;
			}
			else if (!LayoutGenerator.ConnectionsExist || ChaosStopwatch.Check(levelStopwatchID))
			{
				GameObject.DestroyImmediate(Level.levelContainer.gameObject);
				LayoutGenerator.forceQuitGenerate = true;
				// A failed attempt still feeds its elapsed time into failsafeTime.
				UpdateLastLoadTime();
			}
			yield return null;
		}
		UpdateLastLoadTime();

		//Generate overlay
		UpdateLoadingScreenMessage();
		yield return null;
		Level.tileGrid.FinalizeTerrain();
		UpdateLoadingScreenMessage();
		// The overlay runs as its own coroutine; this loop waits on its progress flag before
		// decorating.
		inst.StartCoroutine(OverlayGenerator.GenerateOverlay(Level.tileGrid));
		while (OverlayGenerator.overlayGenerationInProgress)
		{
			yield return null;
		}

		//Apply global decorations
		UpdateLoadingScreenMessage();
		yield return null;
		DecorationApplier.ApplyAllDecorations(Level.levelContainer.transform, Level.tileGrid, null);
		
		//Generate organic paths (old system)
		yield return null;
		OrganicPathGenerator.GenerateOrganicPaths(Level.tileGrid, TileSet.Factory(Level.tileSetName));

		//Deco global 0
		yield return null;
		UpdateLoadingScreenMessage();
		yield return null;
		Decorator.DecorateByTileSet(Level.tileSetName, Level.tileGrid, DecorationMode.Global, null, 0);

		//Deco rooms 1
		yield return null;
		UpdateLoadingScreenMessage();
		yield return null;
		EnemyDecorator.DecorateTupleList(Level.GridRoomTupleList);
		
		//Deco rooms 2
		yield return null;
		UpdateLoadingScreenMessage();
		yield return null;
		// Only rooms flagged for random interactables, or floor-plan rooms, get room decoration,
		// each on its own grid section.
		for (int i = 0; i < Level.GridRoomTupleList.Count; i++)
		{
			Room thisRoom = Level.GridRoomTupleList[i].Second;
			if (thisRoom.randomInteractables || thisRoom.type == RoomType.FloorPlan)
			{
				Decorator.DecorateByTileSet(Level.tileSetName, Level.GridRoomTupleList[i].First, DecorationMode.Room, thisRoom, 0);
			}
		}

		//Deco hallways 1
		yield return null;
		HallwayDecorator.DecorateByTileSet(Level.tileSetName, Level.GridHallTupleList);
		
		//Deco global 1
		yield return null;
		Decorator.DecorateByTileSet(Level.tileSetName, Level.tileGrid, DecorationMode.Global, null, 1);
		yield return null;
		Decoration.ClearGlobalPositions(); //Reset global deco positions since this was the last global decoration type
		yield return null;

		//Generate walls, meshes, and pits
		UpdateLoadingScreenMessage();
		yield return null;
		Level.tileGrid.InitLayerVertices(true);
		yield return null;
		WallGenerator.GenerateWalls(Level.tileGrid, Level.levelContainer.transform);
		yield return null;
		MeshGenerator.GenerateMeshes(Level.tileGrid, Level.levelContainer.transform);
		yield return null;
		PitGenerator.GeneratePits(Level.tileGrid, Level.levelContainer.transform);
		yield return null;
		CheckpointGenerator.GenerateCheckpoints(Level.tileGrid, Level.levelContainer.transform);
		
		//Calc positions
		yield return null;
		// Bounds are computed after every tile-changing step above.
		SetMinMaxPositions();

		//Set minimap stage vars
		yield return null;
		GameController.minimap.InitStageVars(Level.tileGrid);

		//Generate node map
		yield return null;
		// Started but not awaited; the following steps run while the node map builds.
		inst.StartCoroutine(Pathfinder.GenerateNodeMap(Level.tileGrid));
		
		//Store start and exit positions
		yield return null;
		SetStartPosition();
		SetExitAndStorePositions();
		
		UpdateLoadingScreenMessage();
		yield return Globals.waitForOne;

		GameController.loadingScreen.SetPromptText(string.Empty);
		GameController.loadingScreen.FadeOut();
		
		GameController.pauseTimer = false;

		if (levelGeneratedEventHandlers != null)
		{
			levelGeneratedEventHandlers();
		}
		
		yield break;
	}

	/// <summary>
	/// Puts every non-null player at startPosition, makes it both their origin and last checkpoint,
	/// faces them down, and centers the main camera there at z -10.
	/// </summary>
	public static void SetStartPosition()
	{
		Vector2 trueStartPosition = Level.startPosition;
		foreach (Player thisPlayer in GameController.playerScripts)
		{
			if (thisPlayer == null)
			{
				continue;
			}

			thisPlayer.transform.position = trueStartPosition;
			thisPlayer.myOrigin = trueStartPosition;
			thisPlayer.lastCheckpoint = thisPlayer.myOrigin;
			thisPlayer.facingDirection = FacingDirection.Down;
			thisPlayer.anim.Play("IdleDown");
		}
		Camera.main.transform.position = new Vector3(trueStartPosition.x, trueStartPosition.y, -10f);
	}

	/// <summary>
	/// Looks up each special room's markers by child path, so a room of type Exit, ItemStore,
	/// SkillStore or Misc must contain them: Transform.Find returns null and reading its position
	/// then throws. If several rooms share a type, the last one in GridRoomTupleList wins; other
	/// types are skipped.
	/// </summary>
	public static void SetExitAndStorePositions()
	{
		// A new floor's exit and special rooms are not found yet; their markers and stands set the
		// flags once the player reaches them.
		Level.exitFound = false;
		Level.itemStoreFound = false;
		Level.skillStoreFound = false;
		Level.miscRoomFound = false;
		
		Room thisRoom;
		Transform portalTransform;
		foreach (Tuple<TileGridSection, Room> thisTuple in Level.GridRoomTupleList)
		{
			thisRoom = thisTuple.Second;
			switch (thisRoom.type)
			{
				case RoomType.Exit:
					Level.exitPosition = thisRoom.transform.Find("Enemies/ExitRoomEventHandler").position;
					break;
				case RoomType.ItemStore:
					portalTransform = thisRoom.transform.Find("Interactables/Portal");
					Level.itemStorePortalInPosition = portalTransform.Find("Spawn").position;
					Level.itemStorePortalOutPosition = portalTransform.Find("Exit").position;
					break;
				case RoomType.SkillStore:
					portalTransform = thisRoom.transform.Find("Interactables/Portal");
					Level.skillStorePortalInPosition = portalTransform.Find("Spawn").position;
					Level.skillStorePortalOutPosition = portalTransform.Find("Exit").position;
					break;
				case RoomType.Misc:
					portalTransform = thisRoom.transform.Find("Interactables/Portal");
					Level.miscRoomPortalInPosition = portalTransform.Find("Spawn").position;
					Level.miscRoomPortalOutPosition = portalTransform.Find("Exit").position;
					break;
			}
		}
	}

	/// <summary>
	/// Scans every tile for the occupied row and column range. Both bounds start at the grid
	/// center, so the result always contains it: on a 512x512 grid with tiles only in rows 10 to
	/// 20, the max row stays 256. One tile never needs both updates on an axis, since min never
	/// exceeds max.
	/// </summary>
	public static void SetMinMaxPositions()
	{
		TileGrid tileGrid = Level.tileGrid;
		int highX = Level.tileGrid.RowCount;
		int highY = Level.tileGrid.ColCount;
		
		Vector2 minPosition = new Vector2(((float)highX) * 0.5f, ((float)highY) * 0.5f);
		Vector2 maxPosition = minPosition;
		
		for (int i = 0; i < highX; i++)
		{
			for (int j = 0; j < highY; j++)
			{
				if (tileGrid[i, j] == null)
				{
					continue;
				}

				if (i < minPosition.x)
				{
					minPosition.x = i;
				}
				else if (i > maxPosition.x)
				{
					maxPosition.x = i;
				}
				
				if (j < minPosition.y)
				{
					minPosition.y = j;
				}
				else if (j > maxPosition.y)
				{
					maxPosition.y = j;
				}
			}
		}
		// Row and column become world (x, y) = (column, -row), the same axes DebugDotCreator uses
		// but without its half-tile offset.
		Level.minTileGridPosition = new Vector2(minPosition.y, -minPosition.x);
		Level.maxTileGridPosition = new Vector2(maxPosition.y, -maxPosition.x);
	}
	
	/// <summary>
	/// Each call greys out the previous active line and shows the next text key,
	/// loadingScreen-generation plus a counter. On a run without retries Generate makes nine calls,
	/// keys 0 to 8, so adding or removing a call shifts which text appears at each stage. Example:
	/// the third call shows keys 0 and 1 grey and key 2 active, followed by " ...".
	/// </summary>
	static void UpdateLoadingScreenMessage()
	{
		loadingScreenMsgInactive += loadingScreenMsgActive;
		loadingScreenMsgActive = "\n" + TextManager.GetUIText("loadingScreen-generation" + (loadingScreenMsgIndex.ToString()));
		loadingScreenMsgIndex++;

		GameController.loadingScreen.SetProgressText(loadingScreenMsgInactive + "</color>" + loadingScreenMsgActive + " ...");
	}
}
