using System;
using UnityEngine;

/// <summary>
/// Integer grid coordinate: x is the row and y the column (see DebugDotCreator).
/// </summary>
[Serializable]
public struct IntVec2 : IEquatable<IntVec2>
{
	public int x;
	public int y;

	public static readonly IntVec2 zero = new IntVec2(0, 0);

	public IntVec2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static float Distance(IntVec2 a, IntVec2 b)
	{
		float dx = a.x - b.x;
		float dy = a.y - b.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	public static IntVec2 operator +(IntVec2 a, IntVec2 b)
	{
		return new IntVec2(a.x + b.x, a.y + b.y);
	}

	public static IntVec2 operator -(IntVec2 a, IntVec2 b)
	{
		return new IntVec2(a.x - b.x, a.y - b.y);
	}

	/// <summary>
	/// Scales both parts and truncates toward zero, e.g. (65, 80) * 0.5 gives (32, 40).
	/// </summary>
	public static IntVec2 operator *(IntVec2 a, float f)
	{
		return new IntVec2((int)(a.x * f), (int)(a.y * f));
	}

	public static bool operator ==(IntVec2 a, IntVec2 b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(IntVec2 a, IntVec2 b)
	{
		return !(a == b);
	}

	public bool Equals(IntVec2 other)
	{
		return this == other;
	}

	public override bool Equals(object obj)
	{
		return obj is IntVec2 && this == (IntVec2)obj;
	}

	public override int GetHashCode()
	{
		return (x * 397) ^ y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
