/*
 * Plays a scalable explosion. Awake builds a child dust emitter and finds the animator and the
 * light. Explode then applies the scale, emits a circle of dust and starts the "Explosion"
 * animation.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    #region Static Properties
    private static GameObject prefab;
    #endregion

    #region Static Properties
    public static GameObject Prefab
    {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Explosion.prefab") : prefab; }
    }
    #endregion

    private DustEmitter dustEmitter;
    private Animator anim;
    private Light light;
    private float explosionScale;

    void Awake()
    {
        explosionScale = 1;
        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform, transform.position);
        anim = GetComponent<Animator>();
        light = transform.Find("ExplosionLight").GetComponent<Light>();
    }

    public void Explode(float newExplosionScale = 1)
    {
        explosionScale = newExplosionScale;
        // The scale multiplies the current local scale, so calling Explode twice with 2 leaves the
        // object four times its prefab size.
        transform.localScale *= explosionScale;
        dustEmitter.EmitCircle(100, explosionScale, 22, 1.2f);
        anim.Play("Explosion");
    }

    public void LateUpdate()
    {
        if (explosionScale != 1)
        {
            light.intensity *= explosionScale;
        }
    }
}
