using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Controller for summoning LightningMinions for the player
    /// </summary>
    public class UseLightningMinion : Player.BaseSummonState
    {
        public static string staticID = "UseLightningMinion";

        // Constructor
        public UseLightningMinion(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            // Minions are spawned from the LightningMinion prefab.
            minionPrefab = LightningMinion.Prefab;
            // No more than 4 lightning minions at once.
            maxSummonCount = 4;
        }

        /// <summary>
        /// Overridden method for specifying the entry anim for this skillstate
        /// </summary>
        public override string OnEnterAnimStr
        {
            get { return parent.GSlamAnimStr; }
        }
    }
}
