/*
 * Grows an attack box upward over a quarter second and then removes it. FixedUpdate drives both
 * the collider's height and its offset from the running attackStopwatch. Once the stopwatch stops,
 * it disables the collider and destroys the object half a second later.
 */
using UnityEngine;

public class SandBlast : MonoBehaviour
{
    private static GameObject prefab;
    [HideInInspector]
    public Attack attack;
    private BoxCollider2D attackBox;
    private float sizeLerpValue;
    private Vector2 attackBoxSize;
    private Vector2 attackBoxOffset;
    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.25f);
    /// <summary>
    /// Makes the stop branch run once, so Destroy is only scheduled a single time.
    /// </summary>
    private bool attackEnded;

    public static GameObject Prefab
    {
        get
        {
            if(null == prefab)
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SandBlast.prefab");
            return prefab;
        }
    }

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackBox = attack.gameObject.GetComponent<BoxCollider2D>();
        attackBoxSize = attackBox.size;
        attackBoxOffset = Vector2.zero;
    }

    private void Start()
    {
        attackStopwatch.IsRunning = true;
    }

    private void FixedUpdate()
    {
        if(attackEnded)
            return;

        if(attackStopwatch.IsRunning)
        {
            sizeLerpValue = attackStopwatch.TimePercentage;
            // The height goes from 0.1 to 3 while the offset goes from 0 to 1.5, so by the end the
            // box sits on the origin and extends upward; at the halfway point the height is 1.55
            // and the offset 0.75.
            attackBoxSize.y = Mathf.Lerp(0.1f, 3, sizeLerpValue);
            attackBox.size = attackBoxSize;

            attackBoxOffset.y = Mathf.Lerp(0, 1.5f, sizeLerpValue);
            attackBox.offset = attackBoxOffset;
        }
        else
        {
            attackEnded = true;
            attackBox.enabled = false;
            Destroy(gameObject, 0.5f);
        }
    }
}
