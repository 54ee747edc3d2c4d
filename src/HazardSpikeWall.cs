/*
 * Animates a spike wall. The sprite is on the Actor sorting layer only while the spikes are up and
 * on TargetLineGround otherwise. A switch sound plays on windup and a spike sound on activation,
 * both skipped while loading.
 */
using UnityEngine;

public class HazardSpikeWall : Hazard
{
    public Animator anim;
    public SpriteRenderer spriteRenderer;

    public override void OnWindup()
    {
        spriteRenderer.sortingLayerName = "TargetLineGround";
        // A random normalized start time puts each wall's windup animation at a different point.
        anim.Play("Windup", -1, Random.value);
        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("Switch", transform.position, null, 12f);
        }
    }

    public override void OnActivated()
    {
        spriteRenderer.sortingLayerName = "Actor";
        anim.Play("Activated", -1, 0f);
        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("FloorSpike", transform.position, null, 12f);
        }
    }

    public override void OnDeactivated()
    {
        anim.Play("Deactivated", -1, 0f);
        spriteRenderer.sortingLayerName = "TargetLineGround";
    }
}
