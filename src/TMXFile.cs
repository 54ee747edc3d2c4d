using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads a room drawn in the Tiled map editor (.tmx saved as .xml, CSV layer data) into a Tile
/// map. Each layer is named after what it sets on the tiles it covers:
/// "Floor", "Wall", "Pit", "Impassable" set the terrain (later layers win) and that layer's tile;
/// "FloorDoodad", "FloorDoodad2", "FloorDoodad3", "Overlay" set that layer's tile (a doodad
/// layer also marks hasDoodad); "Obstacle" marks obstacles; "Connections" sets the connection,
/// its tile's number in its tile set being the Tile.ConnectionType value.
/// Cells covered by no terrain layer stay empty (null).
/// </summary>
public class TMXFile
{
	const uint flipHorizontalFlag = 0x80000000;
	const uint flipFlags = 0xE0000000;

	public string path;
	public int width;
	public int height;
	public Tile[,] tileMap;

	public TMXFile(string path)
	{
		this.path = path;
	}

	/// <summary>
	/// Loads the file (from disk, else from the asset bundle) and fills tileMap; false when it
	/// cannot be read or is not a tile map.
	/// </summary>
	public bool ParseData()
	{
		string text = File.Exists(path) ? File.ReadAllText(path) : ChaosBundle.Get<TextAsset>(path)?.text;
		if (string.IsNullOrEmpty(text)) return false;

		XmlDocument document = new XmlDocument();
		try
		{
			document.LoadXml(text);
		}
		catch (XmlException e)
		{
			Debug.LogError("TMXFile: " + path + " is not valid XML: " + e.Message);
			return false;
		}

		XmlElement map = document.DocumentElement;
		if (map == null || map.Name != "map") return false;
		width = int.Parse(map.GetAttribute("width"));
		height = int.Parse(map.GetAttribute("height"));

		List<int> firstGids = new List<int>();
		foreach (XmlElement tileSet in map.GetElementsByTagName("tileset"))
		{
			firstGids.Add(int.Parse(tileSet.GetAttribute("firstgid")));
		}
		firstGids.Sort();

		tileMap = new Tile[height, width];
		List<KeyValuePair<string, uint[]>> layers = new List<KeyValuePair<string, uint[]>>();
		foreach (XmlElement layer in map.GetElementsByTagName("layer"))
		{
			XmlElement data = layer["data"];
			if (data == null) continue;
			if (data.GetAttribute("encoding") != "csv")
			{
				Debug.LogError("TMXFile: " + path + " layer " + layer.GetAttribute("name") + " is not CSV encoded.");
				return false;
			}
			string[] cells = data.InnerText.Split(new char[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (cells.Length != width * height) return false;
			uint[] gids = new uint[cells.Length];
			for (int i = 0; i < cells.Length; i++)
			{
				gids[i] = uint.Parse(cells[i]);
			}
			layers.Add(new KeyValuePair<string, uint[]>(layer.GetAttribute("name"), gids));
		}

		// Terrain layers first, so the other layers find their tiles.
		foreach (KeyValuePair<string, uint[]> layer in layers)
		{
			Tile.TerrainType terrain;
			if (!Enum.TryParse(layer.Key, out terrain)) continue;
			for (int i = 0; i < layer.Value.Length; i++)
			{
				uint gid = layer.Value[i];
				if (gid == 0) continue;
				int row = i / width;
				int col = i % width;
				Tile tile = tileMap[row, col];
				if (tile == null)
				{
					tile = new Tile(terrain, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
					tile.row = row;
					tile.col = col;
					tileMap[row, col] = tile;
				}
				tile.terrain = terrain;
				SetLayerTile(tile, Tile.TerrainLayerName(terrain), gid);
			}
		}

		foreach (KeyValuePair<string, uint[]> layer in layers)
		{
			for (int i = 0; i < layer.Value.Length; i++)
			{
				uint gid = layer.Value[i];
				Tile tile = tileMap[i / width, i % width];
				if (gid == 0 || tile == null) continue;
				switch (layer.Key)
				{
					case "Connections":
						int id = (int)(gid & ~flipFlags);
						tile.connection = (Tile.ConnectionType)(id - FirstGidOf(firstGids, id));
						break;
					case "Obstacle":
						tile.obstacle = true;
						break;
					case "FloorDoodad":
					case "FloorDoodad2":
					case "FloorDoodad3":
						SetLayerTile(tile, layer.Key, gid);
						tile.layers[layer.Key].hasDoodad = true;
						break;
					case "Overlay":
						SetLayerTile(tile, layer.Key, gid);
						break;
				}
			}
		}
		return true;
	}

	static void SetLayerTile(Tile tile, string layerName, uint gid)
	{
		tile.layers[layerName].tileSetID = (int)(gid & ~flipFlags);
		tile.layers[layerName].flipX = (gid & flipHorizontalFlag) != 0;
	}

	static int FirstGidOf(List<int> sortedFirstGids, int gid)
	{
		int first = 1;
		foreach (int firstGid in sortedFirstGids)
		{
			if (firstGid <= gid) first = firstGid;
		}
		return first;
	}
}
