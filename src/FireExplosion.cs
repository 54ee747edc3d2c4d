/*
 * Fire explosion made of two child particle systems, FirePrimaryBlast and FireSecondaryBlast.
 * Awake finds them by name and Start plays them. SpawnExplosion instantiates the prefab at a
 * position, sets its uniform scale and particle size modifier, and replaces the default emit
 * counts of 15 and 25 only when the arguments are above zero. Explode scales start size and speed
 * by the modifier, then emits the counts.
 */
using UnityEngine;

public class FireExplosion : MonoBehaviour
{
    static GameObject _fireExplosionPrefab;
    public static GameObject FireExplosionPrefab
    {
        get
        {
            if (_fireExplosionPrefab == null)
            {
                _fireExplosionPrefab = ChaosBundle.Get(Constants.Effects + "FireExplosion.prefab");
            }
            return _fireExplosionPrefab;
        }
    }

    private ParticleSystem primaryEmitter;
    private ParticleSystem secondaryEmitter;
    [HideInInspector]
    public float particleSizeModifier = 1;
    [HideInInspector]
    public int primaryEmitCount = 15;
    [HideInInspector]
    public int secondaryEmitCount = 25;

    void Awake()
    {
        primaryEmitter = transform.Find("FirePrimaryBlast").GetComponent<ParticleSystem>();
        secondaryEmitter = transform.Find("FireSecondaryBlast").GetComponent<ParticleSystem>();
    }

    void Start()
    {
        primaryEmitter.Play();
        secondaryEmitter.Play();
    }

    public void Explode()
    {
        // A modifier of exactly 1 leaves the emitters untouched. Any other value multiplies them
        // again on every call, so a start size of 2 with modifier 0.5 becomes 1.
        if (particleSizeModifier != 1)
        {
            primaryEmitter.startSize *= particleSizeModifier;
            primaryEmitter.startSpeed *= particleSizeModifier;
            secondaryEmitter.startSize *= particleSizeModifier;
            secondaryEmitter.startSpeed *= particleSizeModifier;
        }
        primaryEmitter.Emit(primaryEmitCount);
        secondaryEmitter.Emit(secondaryEmitCount);
    }

    public static void SpawnExplosion(Vector3 spawnPosition, float newScale = 1.0f, float particleSizeMod = 1, int firstEmitCount = 0, int secondEmitCount = 0)
    {
        var newExplosion =
            ((GameObject)GameObject.Instantiate(FireExplosionPrefab, spawnPosition, Quaternion.identity)).GetComponent<FireExplosion>();
        newExplosion.transform.localScale = Vector3.one * newScale;
        newExplosion.particleSizeModifier = particleSizeMod;
        // A count of 0, which is the default, or a negative count keeps the defaults set on the
        // fields.
        if(firstEmitCount > 0)
        {
            newExplosion.primaryEmitCount = firstEmitCount;
        }
        if(secondEmitCount > 0)
        {
            newExplosion.secondaryEmitCount = secondEmitCount;
        }
    }
}
