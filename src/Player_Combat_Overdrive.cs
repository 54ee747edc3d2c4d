using UnityEngine;

public partial class Player {
    #region Events
    /// <summary>
    /// timedOut defaults to false, so callers that omit it report a change that is not a timeout.
    /// </summary>
    public delegate void OverdriveEvent (bool ready, bool timedOut = false);
    #endregion
}
