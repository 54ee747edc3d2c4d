using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// One flaming arc of the fire boss's kick combo. It plays its swing once and removes itself.
/// </summary>
public class FlameSwing : MonoBehaviour
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameSwing.prefab")); }
    }

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attack;

    private bool started;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = GetComponentInChildren<Attack>();
    }

    private void Start()
    {
        anim.Play("Swing", -1, 0f);
        PoolManager.GetPoolItem<FireBurst>().EmitSingle(8, transform.position);
        started = true;
    }

    private void Update()
    {
        // The swing is over once its clip has played through.
        if (started && anim.AnimPlayed())
        {
            started = false;
            attack.gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
