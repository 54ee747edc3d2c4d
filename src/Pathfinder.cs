using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over the walkable tiles of the level. Nodes sit at tile centres in world space (tile
/// (r, c) at (c + 0.5, -r - 0.5)) and are keyed by that position.
/// </summary>
public static class Pathfinder
{
	public class PathObject
	{
		/// <summary>
		/// World points to walk through in order, ending at the goal's tile centre.
		/// </summary>
		public List<Vector2> pathVecList = new List<Vector2>();
	}

	/// <summary>
	/// Every walkable tile (floor without an obstacle). The same dictionary is refilled for each
	/// level, so maps that entities took earlier stay current.
	/// </summary>
	public static Dictionary<Vector2, Node> nodeMap = new Dictionary<Vector2, Node>();
	/// <summary>
	/// The part of nodeMap that can be walked to from the level's start position.
	/// </summary>
	public static Dictionary<Vector2, Node> connectedNodeMap = new Dictionary<Vector2, Node>();

	const int rowsPerFrame = 64;

	public static Vector2 TileCenter(int row, int col)
	{
		return new Vector2(col + 0.5f, -row - 0.5f);
	}

	/// <summary>
	/// Rebuilds both maps from the grid, a few rows each frame, so pathfinding may run on a
	/// partly built map while this is in progress.
	/// </summary>
	public static IEnumerator GenerateNodeMap(TileGrid tileGrid)
	{
		nodeMap.Clear();
		connectedNodeMap.Clear();
		for (int r = 0; r < tileGrid.RowCount; r++)
		{
			for (int c = 0; c < tileGrid.ColCount; c++)
			{
				if (IsWalkable(tileGrid[r, c]))
				{
					Vector2 coord = TileCenter(r, c);
					nodeMap[coord] = new Node(coord);
				}
			}
			if (r % rowsPerFrame == rowsPerFrame - 1)
			{
				yield return null;
			}
		}

		// Straight neighbours always join; diagonal ones only when both tiles beside the step are
		// walkable, so paths never cut a wall corner.
		foreach (Node node in nodeMap.Values)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if (dx == 0 && dy == 0) continue;
					Node neighbour;
					if (!nodeMap.TryGetValue(node.coordinate + new Vector2(dx, dy), out neighbour)) continue;
					if (dx != 0 && dy != 0 && (!nodeMap.ContainsKey(node.coordinate + new Vector2(dx, 0)) || !nodeMap.ContainsKey(node.coordinate + new Vector2(0, dy)))) continue;
					node.connectedNodes.Add(neighbour);
				}
			}
		}
		yield return null;

		Node startNode = FindNode(nodeMap, Level.startPosition);
		if (startNode == null)
		{
			foreach (KeyValuePair<Vector2, Node> pair in nodeMap)
			{
				connectedNodeMap[pair.Key] = pair.Value;
			}
			yield break;
		}
		Queue<Node> open = new Queue<Node>();
		open.Enqueue(startNode);
		connectedNodeMap[startNode.coordinate] = startNode;
		while (open.Count > 0)
		{
			Node node = open.Dequeue();
			foreach (Node neighbour in node.connectedNodes)
			{
				if (connectedNodeMap.ContainsKey(neighbour.coordinate)) continue;
				connectedNodeMap[neighbour.coordinate] = neighbour;
				open.Enqueue(neighbour);
			}
		}
	}

	static bool IsWalkable(Tile tile)
	{
		return tile != null && tile.terrain == Tile.TerrainType.Floor && !tile.obstacle;
	}

	/// <summary>
	/// The node of the tile under the position, or of the nearest walkable tile around it.
	/// </summary>
	static Node FindNode(Dictionary<Vector2, Node> map, Vector2 position)
	{
		Vector2 center = new Vector2(Mathf.Floor(position.x) + 0.5f, Mathf.Floor(position.y) + 0.5f);
		Node node;
		if (map.TryGetValue(center, out node)) return node;
		Node closest = null;
		float closestDist = float.MaxValue;
		for (int dx = -1; dx <= 1; dx++)
		{
			for (int dy = -1; dy <= 1; dy++)
			{
				if (map.TryGetValue(center + new Vector2(dx, dy), out node))
				{
					float dist = Vector2.SqrMagnitude(node.coordinate - position);
					if (dist < closestDist)
					{
						closestDist = dist;
						closest = node;
					}
				}
			}
		}
		return closest;
	}

	/// <summary>
	/// A path from start to end over the map, or null when there is none (or no map). Points
	/// that can be skipped because the way past them is clear of layerMask are left out.
	/// </summary>
	public static PathObject GetPath(Dictionary<Vector2, Node> map, Vector2 start, Vector2 end, int layerMask)
	{
		if (map == null || map.Count == 0) return null;
		Node startNode = FindNode(map, start);
		Node endNode = FindNode(map, end);
		if (startNode == null || endNode == null) return null;

		Dictionary<Node, float> costSoFar = new Dictionary<Node, float>();
		Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();
		PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();
		costSoFar[startNode] = 0f;
		open.Enqueue(startNode, Vector2.Distance(startNode.coordinate, endNode.coordinate));

		bool found = false;
		while (open.Count > 0)
		{
			Node current = open.Dequeue();
			if (current == endNode)
			{
				found = true;
				break;
			}
			float currentCost = costSoFar[current];
			foreach (Node neighbour in current.connectedNodes)
			{
				// A node may sit in another map too; only this map's nodes are used.
				if (!map.ContainsKey(neighbour.coordinate)) continue;
				float newCost = currentCost + Vector2.Distance(current.coordinate, neighbour.coordinate);
				float oldCost;
				if (costSoFar.TryGetValue(neighbour, out oldCost) && oldCost <= newCost) continue;
				costSoFar[neighbour] = newCost;
				cameFrom[neighbour] = current;
				neighbour.distToTargetNode = newCost;
				neighbour.heuristicDist = Vector2.Distance(neighbour.coordinate, endNode.coordinate);
				neighbour.previousNode = current;
				open.Enqueue(neighbour, neighbour.GetTotalDist());
			}
		}
		if (!found) return null;

		List<Vector2> points = new List<Vector2>();
		for (Node node = endNode; node != startNode; node = cameFrom[node])
		{
			points.Add(node.coordinate);
		}
		points.Reverse();

		PathObject path = new PathObject();
		Vector2 from = start;
		for (int i = 0; i < points.Count; i++)
		{
			bool last = i == points.Count - 1;
			if (last || Physics2D.Linecast(from, points[i + 1], layerMask).collider != null)
			{
				path.pathVecList.Add(points[i]);
				from = points[i];
			}
		}
		if (path.pathVecList.Count == 0)
		{
			path.pathVecList.Add(endNode.coordinate);
		}
		return path;
	}
}
