/*
 * Graph vertex for a path search that holds a grid coordinate, its neighbours, a back link used to
 * rebuild the path, and two costs whose sum orders nodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Node : System.IComparable<Node> {
	public Vector2 coordinate;
	public List<Node> connectedNodes;
	public float distToTargetNode;
	public float heuristicDist;
	public Node previousNode;

	public Node(int x, int y) {
		coordinate = new Vector2(x, y);
		connectedNodes = new List<Node>();
		distToTargetNode = 0;
		heuristicDist = 0;
		previousNode = null;
	}

	public Node(Vector2 coord) {
		coordinate = coord;
		connectedNodes = new List<Node>();
		distToTargetNode = 0;
		heuristicDist = 0;
		previousNode = null;
	}

	public float GetTotalDist() {
		return distToTargetNode + heuristicDist;
	}

	/// <summary>
	/// Any node sorts after null; otherwise the lower total cost comes first.
	/// </summary>
	public int CompareTo(Node otherNode) {
		if (otherNode == null) {
			return 1;
		}
		return this.GetTotalDist().CompareTo(otherNode.GetTotalDist());
	}
}
