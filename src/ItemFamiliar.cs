/*
 * Moves a sprite companion after a parent transform with lag and hysteresis. FixedUpdate lerps the
 * familiar toward trackingPosition, and HandleTracking shifts that point toward the parent at most
 * once per stopwatch interval. Tracking stops once the familiar is within followDistance and
 * resumes only beyond idleDistance. A familiar that has no parent at Start destroys itself.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class ItemFamiliar : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Allies/ItemFamiliar.prefab");
            return prefab;
        }
    }

    Animator anim;

    [HideInInspector] public string itemID;

    [HideInInspector] public Transform parentTransform;
    [HideInInspector] public SpriteRenderer spriteRenderer;

    [HideInInspector] public float followDistance = 2;
    [HideInInspector] public float idleDistance = 3;
    [HideInInspector] public float shadowWidthScale = 1;

    ChaosQuickStopwatch trackingStopwatch;
    float trackingInterval = 0.1f;

    float trackingSpeed = 0.075f;
    float indexWeight = 0.25f;

    Vector2 currentPosition;
    Vector2 followPosition;
    Vector2 trackingPosition;

    bool isTracking = true;
    float currentDistance;

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        // Each instance gets a random animator speed between 0.5 and 1.
        anim.speed = Random.Range(0.5f, 1f);
        spriteRenderer = transform.Find("ItemSprite").GetComponent<SpriteRenderer>();

        Transform itemShadowTrans = transform.Find("ShadowScaler/ItemShadow");
        // The shadow's height is 0.6 of its width. The value of shadowWidthScale at Awake is the
        // one used, so a later assignment does not resize it.
        itemShadowTrans.localScale = new Vector3(shadowWidthScale, shadowWidthScale * 0.6f, 1);
    }

    public virtual void Start()
    {
        // parentTransform has to be assigned before Start runs.
        if (parentTransform == null)
        {
            DestroyFamiliar();
            return;
        }

        trackingStopwatch = new ChaosQuickStopwatch(trackingInterval);
        currentPosition = parentTransform.position;
        trackingPosition = currentPosition;
    }

    public virtual void FixedUpdate()
    {
        if (parentTransform == null)
            return;

        currentPosition = transform.position;
        followPosition = parentTransform.position;
        currentDistance = Vector2.Distance(currentPosition, followPosition);

        // Hysteresis: with followDistance 2 and idleDistance 3, a familiar at distance 2.5 keeps
        // moving if it was tracking and stays put if it was idle.
        if (isTracking)
        {
            HandleTracking();
            // Each fixed step covers 7.5% of the remaining gap to trackingPosition.
            transform.position = Vector2.Lerp(currentPosition, trackingPosition, trackingSpeed);
            // Uses the distance measured before this step's move.
            isTracking = currentDistance > followDistance;
        }
        else
        {
            isTracking = currentDistance > idleDistance;
        }
    }

    public virtual void HandleTracking()
    {
        // trackingPosition only changes while the stopwatch is not running. Setting IsRunning
        // marks the start of the next wait.
        if (trackingStopwatch.IsRunning)
            return;

        trackingStopwatch.IsRunning = true;
        // Blends 25% toward the parent. From (0,0) with the parent at (4,0), successive updates
        // give (1,0), then (1.75,0).
        trackingPosition = trackingPosition * (1 - indexWeight) + followPosition * indexWeight;
    }

    public virtual void DeactivateFamiliar()
    {
        anim.Play("Deactivate");
    }

    public virtual void DestroyFamiliar()
    {
        Destroy(gameObject);
    }

}
