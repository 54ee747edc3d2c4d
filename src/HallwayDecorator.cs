using System.Collections.Generic;

/// <summary>
/// Decorates hallways, each as the grid section it covers, with the tile set's hallway
/// decorations.
/// </summary>
public static class HallwayDecorator
{
	public static void DecorateByTileSet(string tileSetName, List<Tuple<TileGridSection, Room>> hallwayList)
	{
		Decorator decorator = Decorator.Get(tileSetName);
		foreach (Tuple<TileGridSection, Room> hallway in hallwayList)
		{
			decorator.Decorate(hallway.First, DecorationMode.Hallway, hallway.Second, 0);
		}
	}
}
