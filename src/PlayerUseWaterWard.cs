/*
 * Ward skill that places the water ward prefab. Its spawn effect does nothing beyond the base ward
 * effect.
 */
using UnityEngine;

public partial class Player
{
    public class UseWaterWard : BaseWardState
    {
        public static new string staticID = "UseWaterWard";

        public UseWaterWard(FSM newFSM, Player newPlayer)
        : base(staticID, newFSM, newPlayer)
        {
            wardPrefab = WaterWard.Prefab;
        }

        public override void PlaySpawnEffect(Vector2 givenPosition)
        {
            base.PlaySpawnEffect(givenPosition);
        }
    }
}
