/*
 * Runs a spike ball through three stages. Spawn places it, optionally attaches it to a follow
 * target, and plays a rock-forming effect. Activate plays its Fire animation, and Break scatters
 * debris and by default destroys it. Awake caches components and builds the particle settings
 * Spawn uses.
 */
using UnityEngine;

public class EarthSpikeBall : MonoBehaviour
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get { return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthSpikeBall.prefab")); }
    }

    public FollowTransform followTransform;
    Animator anim;

    private ParticleSystemOverride formEffectSettings;

    public Attack attack;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = GetComponentInChildren<Attack>();
        followTransform = GetComponent<FollowTransform>();

        // A negative start speed with a radius of 2 makes the form particles travel inward from a
        // ring, converging on the ball.
        formEffectSettings = new ParticleSystemOverride();
        formEffectSettings.startSpeed = -25f;
        formEffectSettings.radius = 2;
        formEffectSettings.startLifetime = 0.25f;
        formEffectSettings.emissionRate = 20;
    }

    public void Spawn(Vector3 position, Transform followTransform = null)
    {
        transform.position = position;
        // Passing null clears any earlier follow target. The same transform is handed to the
        // particle effect so it tracks with the ball.
        this.followTransform.followTransform = followTransform;

        anim.Play("Spawn");
        PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect")
            .Play(10, transform.position, formEffectSettings, 0.2f, followTransform);
    }
    public void Activate()
    {
        // Restarts Fire from normalized time 0, so repeated calls replay it from the beginning.
        anim.Play("Fire", -1, 0);
    }
    public void Break(bool destroyObject = true)
    {
        PoolManager.GetPoolItem<RockDebrisEmitter>()
            .EmitSingle(particleCount: 15, position: transform.position);
        anim.Play("Inactive");

        // With destroyObject false, the ball stays in its Inactive state instead of being
        // destroyed.
        if (destroyObject == false)
            return;

        Destroy(gameObject);
    }
}
