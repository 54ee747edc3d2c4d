/*
 * Keeps an attack orb circling a target transform. Start sets the orbit angle from the direction
 * to the target. Each Update lets Movement orbit the orb and destroys it as soon as the target is
 * gone.
 */
using UnityEngine;

public class AttackOrb : MonoBehaviour
{
    private static GameObject prefab;

    private Rigidbody2D rigidbody2D;
    [HideInInspector] public Attack attack;
    [HideInInspector] public Movement movement;

    [HideInInspector] public Transform orbitTrans;
    private bool isDead;

    [HideInInspector] public bool allowOrbit = true;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AttackOrb.prefab"));
        }
    }

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        movement = GetComponent<Movement>();
    }

    private void Start()
    {
        if (orbitTrans != null)
        {
            movement.InitOrbitAngle((orbitTrans.position - transform.position).normalized, true);
        }
    }

    private void Update()
    {
        // Destroy takes effect at the end of the frame, so isDead stops further orbit calls and
        // repeated destruction in the meantime.
        if (isDead) { return; }

        movement.orbit = allowOrbit;

        // Unity's equality also treats a destroyed target as null, so the orb is destroyed along
        // with it.
        if (orbitTrans == null)
        {
            DestroyAttackOrb();
        }
        else
        {
            movement.OrbitTarget(orbitTrans.position, false);
        }
    }

    public void DestroyAttackOrb()
    {
        isDead = true;

        Destroy(gameObject);
    }
}
