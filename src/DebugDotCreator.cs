using UnityEngine;

public static class DebugDotCreator
{
	static Transform debugDotContainer;

	public static GameObject debugDot = ChaosBundle.Get("Assets/Prefabs/DebugDot.prefab");

	/// <summary>
	/// Creates a debug dot at a specified position in world space.
	/// </summary>
	/// <returns>The dot.</returns>
	/// <param name="position">Position in world space.</param>
	public static GameObject CreateDot(IntVec2 position, Color color)
	{
		// Grid rows map to downward world y and columns to world x, offset by half a tile to the
		// cell centre. Example: (2,3) becomes (3.5, -2.5).
		return CreateDot(new Vector2(position.y + 0.5f, -(position.x + 0.5f)), color);
	}

	public static GameObject CreateDot(Vector2 worldPosition, Color color)
	{
		SpriteRenderer thisDot = ((GameObject)GameObject.Instantiate(debugDot, new Vector2(worldPosition.x, worldPosition.y), Quaternion.identity)).GetComponent<SpriteRenderer>();
		// The container is created on first use and reused after that. It is recreated if it has
		// been destroyed, because Unity's == null is true for destroyed objects.
		thisDot.gameObject.transform.SetParent((debugDotContainer == null) ? (debugDotContainer = new GameObject("DebugDotContainer").transform) : debugDotContainer);
		thisDot.color = color;
		return thisDot.gameObject;
	}
}
