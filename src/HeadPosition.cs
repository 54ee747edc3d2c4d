using UnityEngine;

public class HeadPosition : MonoBehaviour
{
    public Vector2 dirOverride;
    /// <summary>
    /// Only the x component of dirOverride is meant to apply when this is set.
    /// </summary>
    public bool useOverrideX; // if direction x is to be overridden, set this true
    public bool flipX;
}
