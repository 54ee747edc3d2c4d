/*
 * Holds inclusive min and max bounds for rows and columns, built from a Vector4, four ints or
 * another instance. Every constructor ends with IsValid(true), which throws ArgumentException when
 * a min exceeds its max. The property setters do no checking, so bounds changed later stay
 * unchecked until IsValid is called again.
 */
using UnityEngine;
using System;

public class GridDimensions {
    private int _minRows;
    private int _maxRows;
    private int _minCols;
    private int _maxCols;

    /// <summary>
    /// Components map x, y, z, w to min rows, max rows, min cols and max cols; the int cast
    /// truncates toward zero, so (1.9, 3, 0, 2) gives rows 1 to 3 and cols 0 to 2.
    /// </summary>
    public GridDimensions(Vector4 dimensions) {
        this._minRows = (int)dimensions.x;
        this._maxRows = (int)dimensions.y;
        this._minCols = (int)dimensions.z;
        this._maxCols = (int)dimensions.w;
        IsValid(true);
    }

    public GridDimensions(int minRows = 0, int maxRows = 0, int minCols = 0, int maxCols = 0) {
        this._minRows = minRows;
        this._maxRows = maxRows;
        this._minCols = minCols;
        this._maxCols = maxCols;
        IsValid(true);
    }

    public GridDimensions(GridDimensions gridDim) {
        this._minRows = gridDim.MinRows;
        this._maxRows = gridDim.MaxRows;
        this._minCols = gridDim.MinCols;
        this._maxCols = gridDim.MaxCols;
        IsValid(true);
    }

    public int MinRows {
        get { return _minRows; }
        set { _minRows = value; }
    }

    public int MaxRows {
        get { return _maxRows; }
        set { _maxRows = value; }
    }

    public int MinCols {
        get { return _minCols; }
        set { _minCols = value; }
    }

    public int MaxCols {
        get { return _maxCols; }
        set { _maxCols = value; }
    }

    /// <summary>
    /// Checks if the dimensions are valid (min is less or equal to max).
    /// </summary>
    public bool IsValid (bool throwException = false) {
        // A min equal to its max passes, so the all-zero defaults are valid; either axis reversed
        // fails.
        if (_minCols > _maxCols || _minRows > _maxRows) {
            if (throwException) {
                throw new System.ArgumentException("Min value is larger than the max");
            }

            return false;
        }

        return true;
    }

    public override string ToString () {
        return "Min Rows: " + _minRows + ", Max Rows: " + _maxRows + ", Min Cols: " + _minCols + ", Max Cols: " + _maxCols;
    }
}
