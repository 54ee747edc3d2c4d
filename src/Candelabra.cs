/*
 * Breaking hides the three child candles, named Candle0 to Candle2, and puffs two kinds of smoke
 * above each one. Every one of those children must exist, or Find returns null here.
 */
using UnityEngine;

public class Candelabra : Destructible
{
    public override void Break()
    {
        base.Break();
        for (int i = 0; i < 3; i++)
        {
            Transform candle = transform.Find("Candle" + i);
            candle.gameObject.SetActive(false);
            PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(4, candle.position + Vector3.up * 1.25f);
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, candle.position + Vector3.up);
        }
    }
}
