/*
 * Holds one integer per compass direction, eight in all, set to a single shared value or to
 * separate values.
 */
using UnityEngine;

public class OrdinalMagnitude {
	public int north;
	public int northEast;
	public int east;
	public int south;
	public int southEast;
	public int southWest;
	public int west;
	public int northWest;
	/// <summary>
	/// These are shared mutable instances, so a change to a field of one or zero is seen everywhere
	/// they are used.
	/// </summary>
	public static OrdinalMagnitude one = new OrdinalMagnitude(1);
	public static OrdinalMagnitude zero = new OrdinalMagnitude();

	public OrdinalMagnitude() : this(0) {
	}

	public OrdinalMagnitude(int magnitude) {
		north = northEast = east = south = southEast = southWest = west = northWest = magnitude;
	}

	/// <summary>
	/// The argument order is not clockwise: south comes before southEast and southWest.
	/// </summary>
	public OrdinalMagnitude(int north, int northEast, int east, int south, int southEast, int southWest, int west, int northWest) {
		this.north = north;
		this.northEast = northEast;
		this.east = east;
		this.south = south;
		this.southEast = southEast;
		this.southWest = southWest;
		this.west = west;
		this.northWest = northWest;
	}
}
