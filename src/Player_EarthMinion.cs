/*
 * Earth summon skill built on BaseSummonState: the constructor supplies the EarthMinion prefab and
 * a cap of two summons, and entry plays the ground-slam animation.
 */
using UnityEngine;

public partial class Player
{
    public class UseEarthMinion : BaseSummonState
    {
        // CLASS VARIABLES
        public static string staticID = "UseEarthMinion";

        // PROPERTIES
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        // CONSTRUCTOR
        public UseEarthMinion(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            isMeleeSkill = true;
            minionPrefab = EarthMinion.Prefab;
            maxSummonCount = 2;
        }
    }
}
