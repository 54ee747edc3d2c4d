/*
 * Fixes Grid's cell type to int, passing each constructor's arguments straight to Grid.
 */
using System;

/// <summary>
/// Int grid.
/// </summary>
[Serializable]
public class IntGrid : Grid <int> {
    
    public IntGrid (int row, int col) 
        : base (row, col) {}

    public IntGrid (int[,] newMatrix)
        : base (newMatrix) {}
}
