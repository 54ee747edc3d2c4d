/*
 * Breaks a plant with a leaf burst for each configured entry, each with its own count, offset and
 * color, then switches to the broken sprite when one is set.
 */
using UnityEngine;
using Chaos;

public class PlantDestructible : Destructible
{
    public LeafAuxParticleEffect[] leafEmitEntry;
    public Sprite breakSprite;
    public SpriteRenderer destructibleRenderer;

    /// <summary>
    /// Leaves and the sprite swap happen before base.Break.
    /// </summary>
    public override void Break()
    {
        EmitLeaves(14);
        if(destructibleRenderer != null && breakSprite != null)
        {
            destructibleRenderer.sprite = breakSprite;
        }
        base.Break();
    }

    /// <summary>
    /// The particle count of each burst comes from its entry, not from the argument, and an empty
    /// array emits nothing.
    /// </summary>
    private void EmitLeaves(int particleCount = 14)
    {
        if (leafEmitEntry.Length == 0)
            return;

        for(int i = 0; i < leafEmitEntry.Length; i++)
        {
            PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(
                particleCount: leafEmitEntry[i].particleCount,
                position: transform.position + leafEmitEntry[i].positionOffset,
                leafColor: leafEmitEntry[i].leafColor);
        }
    }
}
