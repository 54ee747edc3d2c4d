/*
 * Ward skill whose spawn effect adds a double fire burst of 25 at the ward position after the base
 * effect.
 */
using UnityEngine;

public partial class Player
{
    public partial class UseFireWard : BaseWardState
    {
        public static new string staticID = "UseFireWard";

        public override void PlaySpawnEffect(Vector2 givenPosition)
        {
            base.PlaySpawnEffect(givenPosition);
            PoolManager.GetPoolItem<FireBurst>().EmitDouble(25, givenPosition);
        }
    }
}
