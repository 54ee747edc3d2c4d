using System;

/// <summary>
/// The eight neighbours of a grid cell, as flags (North is row - 1, East is column + 1).
/// </summary>
[Flags]
public enum MapOrdinalDirections
{
	None = 0,
	North = 1,
	NorthEast = 2,
	East = 4,
	SouthEast = 8,
	South = 16,
	SouthWest = 32,
	West = 64,
	NorthWest = 128,
	Everything = North | NorthEast | East | SouthEast | South | SouthWest | West | NorthWest
}
