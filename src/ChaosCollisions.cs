/*
 * Builds the physics layer masks once from layer names and keeps them in static fields for
 * collision queries. InitializeLayermasks must run before they are used, since every mask stays 0
 * until then and a mask of 0 matches no layer.
 */
using UnityEngine;

public static class ChaosCollisions
{
	public static int layerAll = 0;
	public static int layerAllWall;
	public static int layerAllWallAndObst;
	public static int layerUpperWall;
	public static int layerUpperWallAndObst;
	public static int layerPit;
	public static int layerAllyFloor;
	public static int layerPlayer;
	public static int layerEnemy;
	public static int layerDestructible;

	static bool layermasksInitialied = false;
	public static void InitializeLayermasks()
	{
		if (layermasksInitialied)
			return;

		layermasksInitialied = true;

		// Each mask sets one bit per named layer, and layers are combined with OR. For example, if
		// Wall were layer 8 and LowerWall layer 9, layerAllWall would be 0x300.
		layerAll = (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("LowerWall")) |
			(1 << LayerMask.NameToLayer("Pit")) | (1 << LayerMask.NameToLayer("Obstacle"));
		layerAllWall = (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("LowerWall"));
		layerAllWallAndObst = (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("LowerWall")) | (1 << LayerMask.NameToLayer("Obstacle"));
		layerUpperWall = (1 << LayerMask.NameToLayer("Wall"));
		layerUpperWallAndObst = (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("Obstacle"));
		layerPit = (1 << LayerMask.NameToLayer("Pit"));
		layerAllyFloor = (1 << LayerMask.NameToLayer("AllyFloorContact"));
		layerPlayer = (1 << LayerMask.NameToLayer("Player"));
		layerEnemy = (1 << LayerMask.NameToLayer("Enemy"));
		layerDestructible = (1 << LayerMask.NameToLayer("Destructible"));
	}
}
