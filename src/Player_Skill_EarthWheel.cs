/*
 * Declares a parameterless delegate type, OnSurvivalRoomEnterEventHandler, on the player.
 */
using UnityEngine;
using Chaos;
public partial class Player {
    public delegate void OnSurvivalRoomEnterEventHandler ();
}
