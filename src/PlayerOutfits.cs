/*
 * Declares the signature for a player's outfit-equip event, carrying the outfit ID.
 */
using UnityEngine;
using Chaos;
public partial class Player {
    #region Events
    public delegate void OutfitEquipEventHandler(Player player, string outfitID);
    #endregion
}
