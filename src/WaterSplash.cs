/*
 * A pooled splash that moves to a location, scales itself in x and y, and emits splash particles
 * from its own system plus ripples from the WaterRipple child.
 */
using UnityEngine;

public class WaterSplash : MonoBehaviour
{
    ParticleSystem splashEmitter;
    ParticleSystem rippleEmitter;

    void Awake()
    {
        splashEmitter = GetComponent<ParticleSystem>();
        rippleEmitter = transform.Find("WaterRipple").GetComponent<ParticleSystem>();
    }

    public void Splash(Vector3 location, float scale = 1f, int particleCount = 5)
    {
        transform.position = location;
        transform.localScale = new Vector3(scale, scale, 1f);
        splashEmitter.Emit(particleCount);
        // The ripple count scales with size at 120 per unit of scale, so a scale of 0.5 gives 60.
        rippleEmitter.Emit((int)(120f * scale));
    }
}
