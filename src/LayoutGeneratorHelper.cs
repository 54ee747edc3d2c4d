/*
	Static class, useful for breaking up and simplifying big methods.
*/
using UnityEngine;
using System.Collections.Generic;

public static class LayoutGeneratorHelper
{
	//helper functions for GetAdjustedTileGrid()
	static Tile tempTile;
	static int rowIter;
	static int colIter;
	static TileGrid adjGrid;
	static Vector2 adjustedMax = Vector2.zero;
	static IntVec2 MapSizePadded { get { return LayoutGenerator.mapSizePadded; } }
	
	//helper functions for PaveConnectionPaths()
    static Tile.ConnectionType originConnType;
    static IntVec2 foundConnCoord = new IntVec2();
    static Tile.ConnectionType foundConnType;

	//helper functions for CanPlaceGrid(), CanPlaceTile()
	static IntVec2 placeRoomMax;
	static int placeRoomState;

	//Equals 8 by default. If this value's changed, check the prefab and adjust accordingly.

	static int StagePadding { get { return 8; } }
	static int RoomVertPadding { get { return 4; } } //equals 4 by default
	static int RoomHoriPadding { get { return 2; } } //equals 2 by default
	
	//////////////////////////////////////////Helper Functions//////////////////////////////////////////

	public static void GetAdjustedTileGrid(ref TileGrid givenGrid, RoomStub givenStub, ref Dictionary<IntVec2, Tile> givenConnectionDict, bool isRoom)
	{
		if (isRoom)
		{
			//Pad out the grid with empty tiles on all sides to make it at least large enough to cover the viewport in every direction, plus one extra for good measure.
			adjGrid = new TileGrid(givenGrid.RowCount + (2 * RoomVertPadding), givenGrid.ColCount + (2 * RoomHoriPadding));
			// Rows beyond this bound (and columns beyond the next) are padding. Example: a 10x20
			// room becomes 18x24, with original tiles at rows 4..13 and columns 2..21.
			adjustedMax.x = adjGrid.RowCount - RoomVertPadding;
			adjustedMax.y = adjGrid.ColCount - RoomHoriPadding;

			//Set as many tiles as we can to the original unpadded grid.
			for (rowIter = 0; rowIter < adjGrid.RowCount; rowIter++)
			{
				for (colIter = 0; colIter < adjGrid.ColCount; colIter++)
				{
					// Inside the padded frame the original tile at (row-4, col-2) is copied;
					// everything else becomes an impassable border tile.
					if (rowIter >= RoomVertPadding && colIter >= RoomHoriPadding && rowIter < adjustedMax.x && colIter < adjustedMax.y)
					{
						tempTile = givenGrid[rowIter - RoomVertPadding, colIter - RoomHoriPadding];
						if (tempTile == null)
						{
							// Holes in the room become impassable here, unlike the non-room
							// branch, which leaves null tiles as they are.
							adjGrid[rowIter, colIter] = new Tile(Tile.TerrainType.Impassable, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
						}
						else
						{
							adjGrid[rowIter, colIter] = new Tile(tempTile);
							if (adjGrid[rowIter, colIter].connection != Tile.ConnectionType.None)
							{
								// Keys are padded-grid coordinates, not original ones.
								// Dictionary.Add throws on a duplicate key, so the dictionary
								// passed in must not already hold these positions.
								givenConnectionDict.Add(new IntVec2(rowIter, colIter), adjGrid[rowIter, colIter]);
							}
						}
					}
					else
					{
						adjGrid[rowIter, colIter] = new Tile(Tile.TerrainType.Impassable, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
					}

					// Every tile, padding included, is tagged with the stub, because CanPlaceTile
					// reads roomStub on occupied map tiles.
					adjGrid[rowIter, colIter].roomStub = givenStub;
				}
			}
			// The caller's grid reference is replaced with the padded copy; the original grid is
			// left as it was.
			givenGrid = adjGrid;
		}
		else
		{
			for (rowIter = 0; rowIter < givenGrid.RowCount; rowIter++)
			{
				for (colIter = 0; colIter < givenGrid.ColCount; colIter++)
				{
					// Null tiles are skipped, so they get no stub and are never recorded as
					// connections.
					if (givenGrid[rowIter, colIter] == null)
					{
						continue;
					}

					if (givenGrid[rowIter, colIter].connection != Tile.ConnectionType.None)
					{
						givenConnectionDict.Add(new IntVec2(rowIter, colIter), givenGrid[rowIter, colIter]);
					}
					givenGrid[rowIter, colIter].roomStub = givenStub;
				}
			}
		}
	}

	/*
		Removes all connections except the one on the given side of the room.
	*/
	public static void PaveConnectionPaths(ref TileGrid givenGrid, MapDirections givenDirection, Dictionary<IntVec2, Tile> givenConnectionDict, ref List<IntVec2> givenConnectionList)
	{
		//Store the attachment type we're looking for
		switch (givenDirection)
		{
			case MapDirections.North:
				originConnType = Tile.ConnectionType.TopOptional;
				break;
			case MapDirections.South:
				originConnType = Tile.ConnectionType.BottomOptional;
				break;
			case MapDirections.East:
				originConnType = Tile.ConnectionType.RightOptional;
				break;
			case MapDirections.West:
				originConnType = Tile.ConnectionType.LeftOptional;
				break;
			default:
				// With no matching side, None is never produced by a connection below, so no
				// coordinate is added to the list.
				originConnType = Tile.ConnectionType.None;
				break;
		}

		foreach (KeyValuePair<IntVec2, Tile> thisPair in givenConnectionDict)
		{
			// Required and Optional variants of a side are both treated as that side's Optional
			// type, for clearing and for matching.
			foundConnCoord = thisPair.Key;
			foundConnType = Tile.ConnectionType.None;

			//Destroy each wall to the edge of the room and identify the type of attachment we're dealing with
			if (thisPair.Value.connection == Tile.ConnectionType.TopOptional || thisPair.Value.connection == Tile.ConnectionType.TopRequired)
			{
				foundConnType = Tile.ConnectionType.TopOptional;
				// Every tile from the connection out to the grid edge is nulled, which opens a
				// corridor through the padding. This happens for every connection, not only the
				// one on the chosen side.
				for (int i = foundConnCoord.x - 1; i >= 0; i--)
				{
					givenGrid[i, foundConnCoord.y] = null;
				}
			}
			else if (thisPair.Value.connection == Tile.ConnectionType.BottomOptional || thisPair.Value.connection == Tile.ConnectionType.BottomRequired)
			{
				foundConnType = Tile.ConnectionType.BottomOptional;
				for (int i = foundConnCoord.x + 1; i < givenGrid.RowCount; i++)
				{
					givenGrid[i, foundConnCoord.y] = null;
				}
			}
			else if (thisPair.Value.connection == Tile.ConnectionType.RightOptional || thisPair.Value.connection == Tile.ConnectionType.RightRequired)
			{
				foundConnType = Tile.ConnectionType.RightOptional;
				for (int i = foundConnCoord.y + 1; i < givenGrid.ColCount; i++)
				{
					givenGrid[foundConnCoord.x, i] = null;
				}
			}
			else if (thisPair.Value.connection == Tile.ConnectionType.LeftOptional || thisPair.Value.connection == Tile.ConnectionType.LeftRequired)
			{
				foundConnType = Tile.ConnectionType.LeftOptional;
				for (int i = foundConnCoord.y - 1; i >= 0; i--)
				{
					givenGrid[foundConnCoord.x, i] = null;
				}
			}

			//If the attachment type matches the type we're looking for, store it.
			if (foundConnType == originConnType)
			{
				// Only connections on the requested side are returned, but walls were cleared for
				// all of them above.
				givenConnectionList.Add(foundConnCoord);
			}
		}
	}
	
	/*
		Checks whether the given room can be placed at the given position.
		
		Returns 0 if all gridA tiles are open
		Returns 1 if at least one (but not all) of the gridA tiles are hallways
		Returns 2 if any of the gridA tiles aren't hallways
	*/
	public static int CanPlaceGrid(TileGrid givenRoomGrid, TileGrid givenMapGrid, IntVec2 givenStart)
	{
		placeRoomMax = new IntVec2(givenRoomGrid.RowCount, givenRoomGrid.ColCount);
		placeRoomState = 0;
		for (rowIter = 0; rowIter < placeRoomMax.x; rowIter++)
		{
			for (colIter = 0; colIter < placeRoomMax.y; colIter++)
			{
				tempTile = givenRoomGrid[rowIter, colIter];
				if (tempTile != null)
				{
					// The worst result over all tiles is kept: 0 means open, 1 means overlapping
					// hallway, 2 means blocked. Null room tiles never count against placement.
					placeRoomState = Mathf.Max(placeRoomState, CanPlaceTile(givenStart.x + rowIter, givenStart.y + colIter, givenMapGrid, tempTile));
				}
				// Stops early, since nothing can lower the state once it reaches 2.
				if (placeRoomState == 2)
				{
					return 2;
				}
			}
		}
		return placeRoomState;
	}

	static int CanPlaceTile(int givenX, int givenY, TileGrid giveMapGrid, Tile givenCheckTile)
	{
		if (IsValidPosition(givenX, givenY))
		{
			// An empty map cell is free.
			if (giveMapGrid[givenX, givenY] == null)
			{
				return 0;
			}
			else
			{
				if (giveMapGrid[givenX, givenY].terrain == Tile.TerrainType.Impassable)
				{
					return 2;
				}
				else
				{
					// These only log. If either stub is null, the next comparison throws a
					// NullReferenceException.
					if (giveMapGrid[givenX, givenY].roomStub == null)
					{
						Debug.Log("Existing tile room stub shouldn't be null.");
					}
					if (givenCheckTile.roomStub == null)
					{
						Debug.Log("Given tile room stub shouldn't be null.");
					}

					// Overlap is allowed only where a hallway tile lies on a hallway tile. Any
					// other overlap, or any out-of-bounds cell, falls through to 2.
					if (giveMapGrid[givenX, givenY].roomStub.type == RoomType.Hallway && givenCheckTile.roomStub.type == RoomType.Hallway)
					{
						return 1;
					}
				}
			}
		}
		return 2;
	}
	
	static bool IsValidPosition(int givenX, int givenY)
	{
		// Cells inside the StagePadding border, or at or past mapSizePadded, are out of bounds.
		return (givenX >= StagePadding && givenX < MapSizePadded.x &&
				givenY >= StagePadding && givenY < MapSizePadded.y);
	}
}
