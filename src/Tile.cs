using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a TileGrid: what the ground is, how it is drawn (one Layer per mesh layer) and
/// what the generators marked on it.
/// </summary>
[Serializable]
public class Tile
{
	public enum TerrainType
	{
		Floor,
		Wall,
		Pit,
		Impassable
	}

	/// <summary>
	/// What the overlay layer (drawn in front of actors) shows on this tile.
	/// </summary>
	public enum OverlayType
	{
		None,
		TopWall,
		BottomLeftWall,
		BottomRightWall
	}

	/// <summary>
	/// A room's opening on one side: Optional openings may be used, Required ones must be.
	/// NoConnection marks a tile that is never an opening.
	/// </summary>
	public enum ConnectionType
	{
		None,
		TopOptional,
		BottomOptional,
		LeftOptional,
		RightOptional,
		TopRequired,
		BottomRequired,
		LeftRequired,
		RightRequired,
		NoConnection
	}

	public enum TerrainMaterial
	{
		None,
		Stone,
		Water
	}

	/// <summary>
	/// Shape of a path tile, from which of its neighbours are also path. The *Corner values are
	/// inner corners: all four sides are path and only the named diagonal's opposite is not.
	/// </summary>
	public enum FloorType
	{
		None,
		Center,
		Top,
		Bottom,
		Left,
		Right,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		TopLeftCorner,
		TopRightCorner,
		BottomLeftCorner,
		BottomRightCorner
	}

	/// <summary>
	/// How one mesh layer draws this tile: 0 means nothing drawn.
	/// </summary>
	[Serializable]
	public class Layer
	{
		public int tileSetID;
		public bool flipX;
		public bool hasDoodad;
		public Vector3[] vertices;

		public Layer()
		{
		}

		public Layer(Layer other)
		{
			tileSetID = other.tileSetID;
			flipX = other.flipX;
			hasDoodad = other.hasDoodad;
			vertices = other.vertices == null ? null : (Vector3[])other.vertices.Clone();
		}
	}

	/// <summary>
	/// Every tile holds all of these layers, in drawing order.
	/// </summary>
	public static readonly string[] layerNames = new string[] { "Floor", "FloorDoodad", "FloorDoodad2", "FloorDoodad3", "Pit", "Wall", "Overlay" };

	public TerrainType terrain;
	public OverlayType overlay;
	public ConnectionType connection;
	public TerrainMaterial terrainMaterial = TerrainMaterial.Stone;
	public FloorType path = FloorType.None;
	public string pathTileSetID = string.Empty;
	/// <summary>
	/// Blocks walking and further decorations (props, trees).
	/// </summary>
	public bool obstacle;
	/// <summary>
	/// Reserved by a placed Decoration, so no other decoration lands here.
	/// </summary>
	public bool decorated;
	public RoomStub roomStub;
	/// <summary>
	/// Position in the grid the tile was loaded into (its room's own grid).
	/// </summary>
	public int row;
	public int col;

	public Dictionary<string, Layer> layers;

	/// <summary>
	/// tileSetID is the starting ID of the layer that draws this terrain.
	/// </summary>
	public Tile(TerrainType terrain, OverlayType overlay, int tileSetID, ConnectionType connection)
	{
		this.terrain = terrain;
		this.overlay = overlay;
		this.connection = connection;
		layers = new Dictionary<string, Layer>();
		foreach (string layerName in layerNames)
		{
			layers[layerName] = new Layer();
		}
		layers[TerrainLayerName(terrain)].tileSetID = tileSetID;
	}

	public Tile(Tile other)
	{
		terrain = other.terrain;
		overlay = other.overlay;
		connection = other.connection;
		terrainMaterial = other.terrainMaterial;
		path = other.path;
		pathTileSetID = other.pathTileSetID;
		obstacle = other.obstacle;
		decorated = other.decorated;
		roomStub = other.roomStub;
		row = other.row;
		col = other.col;
		layers = new Dictionary<string, Layer>();
		foreach (KeyValuePair<string, Layer> pair in other.layers)
		{
			layers[pair.Key] = new Layer(pair.Value);
		}
	}

	/// <summary>
	/// Floor and pit tiles can be walked on or fallen into; walls and impassable tiles cannot.
	/// </summary>
	public bool IsOpen { get { return terrain == TerrainType.Floor || terrain == TerrainType.Pit; } }

	/// <summary>
	/// The layer that draws the given terrain (impassable tiles are drawn on the wall layer).
	/// </summary>
	public static string TerrainLayerName(TerrainType terrain)
	{
		switch (terrain)
		{
			case TerrainType.Floor:
				return "Floor";
			case TerrainType.Pit:
				return "Pit";
			default:
				return "Wall";
		}
	}
}
