using UnityEngine;

/// <summary>
/// The frost mage's point-blank blast, the frost twin of FireBlast. It is placed during the
/// windup; its trigger is live every physics step from Blast until EndAllAttacks.
/// </summary>
public class FrostBlast : MonoBehaviour
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostBlast.prefab")); }
    }

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attack;
    private Collider2D attackTrigger;
    private bool attackInProgress;

    private void Awake()
    {
        anim = GetComponent<Animator>();

        attack = transform.Find("FrostBlastAttack").GetComponent<Attack>();
        attackTrigger = attack.gameObject.GetComponent<Collider2D>();

        attackInProgress = false;
    }

    public void Blast()
    {
        // Restarts the clip even when it is already playing.
        anim.Play("Blast", -1, 0f);
        attackInProgress = true;
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position);
    }

    private void Update()
    {
        // Idle before the blast and after it ends.
        if (!attackInProgress)
        {
            anim.Play("Idle");
        }
    }

    private void FixedUpdate()
    {
        attackTrigger.enabled = attackInProgress;
    }

    /// <summary>
    /// Switches the trigger off for good and removes the blast once its shards have settled.
    /// </summary>
    public void EndAllAttacks()
    {
        attackInProgress = false;
        attackTrigger.enabled = false;

        Destroy(gameObject, 1.45f);

        PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(10, transform.TransformPoint(Vector3.up * 3));
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.TransformPoint(Vector3.up * 4));
    }
}
