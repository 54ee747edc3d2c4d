using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places a tile set's decorations on a grid. Every tile set gets wall torches on north wall
/// faces (global pass 1, and along hallways); castle-style sets get planters in rooms, the earth
/// set trees.
/// </summary>
public class Decorator
{
	public string tileSetName;
	public List<Decoration> decorations = new List<Decoration>();

	static Dictionary<string, Decorator> decorators = new Dictionary<string, Decorator>();

	public Decorator() : this(TileSet.defaultTileSetName)
	{
	}

	public Decorator(string tileSetName)
	{
		this.tileSetName = tileSetName;
		InitDecorations();
	}

	public virtual void InitDecorations()
	{
		decorations.Add(WallTorchDecoration(DecorationMode.Global, 1));
		decorations.Add(WallTorchDecoration(DecorationMode.Hallway, 0));

		switch (tileSetName)
		{
			case "EarthTileSet":
				decorations.Add(new Decoration("Tree", 2, 2)
				{
					mode = DecorationMode.Room,
					chance = 0.03f,
					minDistance = 5f,
					blocksTiles = true,
					cellTest = IsFreeGround,
					prefab = () => Tree.Prefab
				});
				break;
			case "FireTileSet":
				break;
			default:
				decorations.Add(new Decoration("Planter", 2, 2)
				{
					mode = DecorationMode.Room,
					chance = 0.02f,
					minDistance = 6f,
					blocksTiles = true,
					cellTest = IsFreeGround,
					prefab = () => Planter.Prefab
				});
				break;
		}
	}

	/// <summary>
	/// Free floor off the organic paths, for props.
	/// </summary>
	static bool IsFreeGround(Tile tile)
	{
		return Decoration.IsFreeFloor(tile) && tile.path == Tile.FloorType.None;
	}

	/// <summary>
	/// A torch on the middle row of a north wall's face.
	/// </summary>
	static Decoration WallTorchDecoration(DecorationMode mode, int pass)
	{
		return new Decoration("WallTorch", 1, 1)
		{
			mode = mode,
			pass = pass,
			chance = 0.1f,
			minDistance = 8f,
			cellTest = t => t.terrain == Tile.TerrainType.Wall,
			spotTest = (grid, r, c) => TileSet.NorthWallLevel(grid, r, c) == 1,
			prefab = () => WallTorch.Prefab
		};
	}

	public static Decorator Get(string tileSetName)
	{
		tileSetName = TileSet.ResolveName(tileSetName);
		Decorator decorator;
		if (!decorators.TryGetValue(tileSetName, out decorator))
		{
			decorator = new Decorator(tileSetName);
			decorators[tileSetName] = decorator;
		}
		return decorator;
	}

	/// <summary>
	/// Runs the tile set's decorations of that mode (and, outside hallways, that pass) over the
	/// grid. With a room the grid is that room's, placed from its world origin under its
	/// interactables; without one it is the level's.
	/// </summary>
	public static void DecorateByTileSet(string tileSetName, TileGrid tileGrid, DecorationMode mode, Room room, int pass)
	{
		Get(tileSetName).Decorate(tileGrid, mode, room, pass);
	}

	public void Decorate(TileGrid tileGrid, DecorationMode mode, Room room, int pass)
	{
		Vector2 origin = Vector2.zero;
		Transform parent = Level.levelContainer;
		if (room != null)
		{
			origin = room.GetWorldOrigin(tileGrid);
			parent = room.InteractablesTrans;
		}
		else if (parent != null)
		{
			origin = parent.position;
		}

		foreach (Decoration decoration in decorations)
		{
			if (decoration.mode == mode && (mode == DecorationMode.Hallway || decoration.pass == pass))
			{
				decoration.Decorate(tileGrid, origin, parent);
			}
		}
	}
}
