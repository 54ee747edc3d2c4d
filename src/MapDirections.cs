using System;

/// <summary>
/// The four sides of a room or connection, as flags so a room can allow several at once.
/// </summary>
[Flags]
public enum MapDirections
{
	None = 0,
	North = 1,
	East = 2,
	South = 4,
	West = 8,
	Everything = North | East | South | West
}
