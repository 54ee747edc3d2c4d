/*
 * Builds trigger colliders for a tile grid's connection tiles. GenerateCheckpoints first empties
 * the Checkpoints container through DestroyOldCheckpoints, then scans the grid row by row. Each
 * unclaimed tile with a connection starts a run that extends right for top and bottom connections
 * or down for all others, and the whole run becomes one Checkpoint object with a trigger
 * BoxCollider2D. Grid column maps to x and row to negative y.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CheckpointGenerator
{
    public static void GenerateCheckpoints(TileGrid tileGrid, Transform parentTrans = null)
    {
        GameObject colliderContainer = Globals.FindOrCreateGameObject("Colliders", parentTrans);
        GameObject checkpointContainer = Globals.FindOrCreateGameObject("Checkpoints", parentTrans);
        // The checkpoint container is nested under Colliders on every call.
        checkpointContainer.transform.parent = colliderContainer.transform;

        DestroyOldCheckpoints(checkpointContainer);

        // Tiles already covered by a run go here so the scan never starts a second checkpoint on
        // them.
        List<Tile> connectedTiles = new List<Tile>();

        for (int r = 0; r < tileGrid.RowCount; ++r)
        {
            for (int c = 0; c < tileGrid.ColCount; ++c)
            {
                if (tileGrid[r, c] != null && !connectedTiles.Contains(tileGrid[r, c]) && tileGrid[r, c].connection != Tile.ConnectionType.None)
                {
                    Tile firstCheckpointTile = tileGrid[r, c];
                    // Column becomes x and row becomes negative y, so row 2, column 5 sits at (5,
                    // -2).
                    Vector2 firstCheckpointTilePos = new Vector2(c, -r);
                    Vector2 lastCheckpointTilePos = firstCheckpointTilePos;

                    connectedTiles.Add(firstCheckpointTile);

                    // find out how far and in what direction this checkpoint spans
                    int endTileIndex = -1;

                    float xSize = 1.0f;
                    float ySize = 1.0f;

                    // check to top or bottom for connectable
                    if (firstCheckpointTile.connection == Tile.ConnectionType.TopOptional ||
                        firstCheckpointTile.connection == Tile.ConnectionType.TopRequired ||
                        firstCheckpointTile.connection == Tile.ConnectionType.BottomOptional ||
                        firstCheckpointTile.connection == Tile.ConnectionType.BottomRequired)
                    {
                        endTileIndex = c + 1;
                        // A run stops at the grid edge, a null tile or a change of connection
                        // type, so an Optional and a Required tile side by side get separate
                        // checkpoints.
                        while (endTileIndex < tileGrid.ColCount && tileGrid[r, endTileIndex] != null && tileGrid[r, endTileIndex].connection == firstCheckpointTile.connection)
                        {
                            lastCheckpointTilePos = new Vector2(endTileIndex, -r);
                            connectedTiles.Add(tileGrid[r, endTileIndex]);
                            endTileIndex++;
                        }

                        Vector2 offsetAdjustment = Vector2.zero;
                        // Top runs shift half a tile right and up; bottom runs shift half a tile
                        // right and 1.5 down.
                        if (firstCheckpointTile.connection == Tile.ConnectionType.TopOptional || firstCheckpointTile.connection == Tile.ConnectionType.TopRequired)
                        {
                            // tile is above level
                            offsetAdjustment = new Vector2(0.5f, 0.5f);
                        }
                        else
                        {
                            // tile is below level
                            offsetAdjustment = new Vector2(0.5f, -1.5f);
                        }

                        firstCheckpointTilePos += offsetAdjustment;
                        lastCheckpointTilePos += offsetAdjustment;

                        // Example: a top run on row 0 over columns 3 to 5 spans (3.5, 0.5) to
                        // (5.5, 0.5), so xSize is 2 + 1 = 3 and the centre set below is (4.5,
                        // 0.5).
                        xSize = Vector2.Distance(firstCheckpointTilePos, lastCheckpointTilePos) + 1f;
                    }
                    else
                    {
                        // check left or right for connectable
                        endTileIndex = r + 1;
                        while (endTileIndex < tileGrid.RowCount && tileGrid[endTileIndex, c] != null && tileGrid[endTileIndex, c].connection == firstCheckpointTile.connection)
                        {
                            lastCheckpointTilePos = new Vector2(c, -endTileIndex);
                            connectedTiles.Add(tileGrid[endTileIndex, c]);
                            endTileIndex++;
                        }


                        Vector2 offsetAdjustment = Vector2.zero;
                        // Left runs shift half a tile left and down; every other vertical
                        // connection shifts 1.5 right and half down.
                        if (firstCheckpointTile.connection == Tile.ConnectionType.LeftOptional || firstCheckpointTile.connection == Tile.ConnectionType.LeftRequired)
                        {
                            // tile is in left wall
                            offsetAdjustment = new Vector2(-0.5f, -0.5f);
                        }
                        else
                        {
                            // tile is in right wall
                            offsetAdjustment = new Vector2(1.5f, -0.5f);
                        }

                        firstCheckpointTilePos += offsetAdjustment;
                        lastCheckpointTilePos += offsetAdjustment;

                        // A single tile gives distance 0 and so size 1.
                        ySize = Vector2.Distance(firstCheckpointTilePos, lastCheckpointTilePos) + 1f;
                    }

                    GameObject checkpointGO = new GameObject();
                    checkpointGO.name = "Checkpoint";
                    checkpointGO.transform.parent = checkpointContainer.transform;

                    // Centre of the shifted endpoints, so the box covers every tile of the run.
                    checkpointGO.transform.position = (firstCheckpointTilePos + lastCheckpointTilePos) / 2;

                    BoxCollider2D checkpointCollider = checkpointGO.AddComponent<BoxCollider2D>();
                    checkpointCollider.size = new Vector2(xSize, ySize);
                    // A trigger reports overlaps without blocking movement.
                    checkpointCollider.isTrigger = true;
                    Checkpoint checkpoint = checkpointGO.AddComponent<Checkpoint>();
                }
            }
        }
    }

    public static void DestroyOldCheckpoints(GameObject checkpoints)
    {
        // destroy old checkpoint colliders
        Checkpoint existingCheckpointComponent = checkpoints.GetComponent<Checkpoint>();
        if (existingCheckpointComponent != null)
        {
            GameObject.DestroyImmediate(existingCheckpointComponent);
        }

        List<GameObject> checkpointsToDelete = new List<GameObject>();
        // GetComponentsInChildren includes the container's own Transform and nested ones, hence
        // the self check; objects are gathered first and destroyed afterwards.
        foreach (Transform child in checkpoints.GetComponentsInChildren<Transform>())
        {
            if (child != checkpoints.transform)
            {
                checkpointsToDelete.Add(child.gameObject);
            }
        }

        // DestroyImmediate removes them at once, which also works outside play mode.
        checkpointsToDelete.ForEach(child => GameObject.DestroyImmediate(child));

        List<BoxCollider2D> collidersToDelete = new List<BoxCollider2D>();
        foreach (BoxCollider2D collider in checkpoints.GetComponents<BoxCollider2D>())
        {
            collidersToDelete.Add(collider);
        }
        collidersToDelete.ForEach(child => GameObject.DestroyImmediate(child));
    }
}
