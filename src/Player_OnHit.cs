/*
 * Declares a parameterless delegate for the player's hurt-recover event.
 */
using UnityEngine;
public partial class Player {
    #region Events
    public delegate void HurtRecoverEventHandler ();
    #endregion
}
