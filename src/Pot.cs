/*
 * Shatters a pot: it emits debris, hides its sprites and colliders, and destroys the object three
 * seconds later.
 */
using UnityEngine;

public class Pot : Destructible
{
    private ParticleSystem debrisEmitter;
    public override void Awake()
    {
        base.Awake();
        debrisEmitter = transform.Find("DebrisEmitter").GetComponent<ParticleSystem>();
    }

    public override void Break()
    {
        // Leaves repeat breaks alone, so debris is emitted only once.
        if (destroyed)
            return;
        base.Break();
        transform.localEulerAngles = Vector3.zero;
        debrisEmitter.Emit(8);
        for (var i = 0; i < health.entitySprites.Count; i++)
        {
            health.entitySprites[i].enabled = false;
        }
        for (var i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
        // The delay keeps the object and its child debris emitter alive while the particles play.
        Destroy(gameObject, 3f);
    }
}
