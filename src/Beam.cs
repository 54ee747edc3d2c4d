/*
 * Implements a straight beam that extends along its local y axis, stops at walls and obstacles,
 * and hits repeatedly. Start creates the interval stopwatch unless a caller has already set one,
 * and sizes the end pieces. Each FixedUpdate recomputes the reach, sprite and box collider,
 * switches the collider from the stopwatch state, and stops the beam when the stopwatch is Done.
 * Subclasses can override the virtual steps; PlayOnReadyEffect is an empty hook called between
 * hits.
 */
using UnityEngine;

public class Beam : MonoBehaviour
{
    public float beamThickness = 1f;
    public float maxRange = 16f;
    public float travelSpeed = 48f;
    protected Vector2 atkSizeVector = Vector2.zero;
    protected Vector2 atkOffsetVector = Vector2.zero;

    public int hitStopwatchID = -1;
    public int hitCount = 20;
    public float hitInterval = 0.125f;

    protected Animator anim;
    protected Transform beamTipTrans;
    protected SpriteRenderer beamSprite;
    protected GameObject beamStartObj;

    [HideInInspector] public Attack attack;
    protected BoxCollider2D attackCollider;

    protected Vector2 currentPosition;
    protected Vector2 targetPosition;
    protected Vector3 widthScaleVec;

    protected float currentMaxRange;
    protected float currentRange;
    [HideInInspector] public bool beamActive;

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        beamSprite = transform.Find("BeamSprite").GetComponent<SpriteRenderer>();
        beamTipTrans = transform.Find("BeamTip");
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<BoxCollider2D>();
    }

    public virtual void Start()
    {
        // An ID other than -1 set before Start lets a caller provide its own hit timer instead of
        // a new one.
        if (hitStopwatchID == -1)
        { hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount, 0); }

        UpdateRangeVars();

        widthScaleVec = new Vector3(beamThickness * 0.5f, 1f, 1f);

        transform.Find("BeamTip").transform.localScale = widthScaleVec;
        beamStartObj = transform.Find("BeamStart").gameObject;
        beamStartObj.transform.localScale = widthScaleVec;
        beamActive = true;
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
        if (beamActive)
        {
            UpdateRangeVars();
            StopwatchState hitStopwatchState = ChaosStopwatch.CheckInterval(hitStopwatchID, true);

            switch (hitStopwatchState)
            {
                case StopwatchState.Running:
                    if (!attackCollider.enabled)
                    {
                        attackCollider.enabled = true;
                    }

                    break;
                case StopwatchState.Ready:
                    PlayOnReadyEffect();
                    attackCollider.enabled = false;
                    break;
                case StopwatchState.Done:
                    if (attackCollider.enabled)
                    {
                        attackCollider.enabled = false;
                    }

                    StopBeam();
                    break;
            }
        }
    }

    public virtual void PlayOnReadyEffect()
    { }

    public virtual void UpdateRangeVars()
    {
        currentPosition = transform.position;

        // Reach grows by fixedDeltaTime times travelSpeed each step, clamped to 1..maxRange. With
        // the default 0.02 step and speed 48 that is 0.96 per step, so the first step from 0 gives
        // 1.
        if (currentMaxRange < maxRange)
        { currentMaxRange = Mathf.Clamp(currentMaxRange + Time.fixedDeltaTime * travelSpeed, 1f, maxRange); }
        else
        { currentMaxRange = maxRange; }

        beamTipTrans.localPosition = new Vector2(0f, currentMaxRange);

        //Update target
        targetPosition = Globals.GetLinecastVector(currentPosition, beamTipTrans.position, ChaosCollisions.layerUpperWallAndObst);
        // Reach is reset to the distance of the wall hit, so a beam blocked at 5 units grows again
        // from 5 on the next step.
        currentMaxRange = Vector2.Distance(currentPosition, targetPosition);
        beamTipTrans.position = targetPosition;
        currentRange = Vector2.Distance(currentPosition, targetPosition);

        //Update knockback direction
        attack.knockbackOverwriteVector = (targetPosition - currentPosition).normalized;

        //Update Visual Size
        atkSizeVector.x = beamThickness;
        // The box is as long as the range and offset by half of it, so it spans from the origin to
        // the tip; the sprite's y scale is the range times 16.
        beamSprite.transform.localScale = new Vector3(beamThickness * 0.5f, currentRange * 16f, 1f);
        atkSizeVector.y = currentRange;
        attackCollider.size = atkSizeVector;
        atkOffsetVector.y = currentRange * 0.5f;
        attackCollider.offset = atkOffsetVector;
    }

    public virtual void StopBeam()
    {
        beamActive = false;
        Destroy(gameObject);
    }
}
