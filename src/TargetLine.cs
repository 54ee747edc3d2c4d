/*
 * Aiming line drawn from an entity along its aim and cut short at obstacles on the collision layer
 * mask. While visible, each LateUpdate takes the aim from the parent player's input device, or the
 * parent's facing direction when that aim is zero, keeps the shortest of three parallel linecasts
 * from GetUnobstructedRange, then sets the line's length, width and rotation and loops a dot
 * sprite along it. SetCollisionLayerMask picks the stopping layers and named targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Chaos;

public class TargetLine : MonoBehaviour
{
    private Entity parentEntity;
    private Player playerScript;
    private ChaosInputDevice playerInput;
    [HideInInspector]
    public SpriteRenderer sprite;
    [HideInInspector]
    public LineRenderer line;
    public bool collisionOccurred;
    private Vector2 transPos;
    [HideInInspector]
    public Vector2 aimVector;
    private Vector3 rotationalVector;
    private Vector2 aimVectorOffset;
    public float minRange, range, rangeSafety;
    [HideInInspector]
    public int collisionLayerMask;
    private Vector2 yOnlyVec;
    private bool lineVisible;
    private float timeElapsed;
    private LayerMask enemyLayerMask;

    internal static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/UI/TargetLine.prefab");
            }
            return _prefab;
        }
    }

    public bool showDotSprite = true;
    public bool setThickness = true;
    public float thickness = 0.25f;
    public float maxRange = 20f;
    public Vector2 startPositionOffset = new Vector2(0f, 0.5f);
    public float targetIndicatorSpeed = 10f;
    private float calcRange;

    List<string> targetNames = new List<string>();
    private int collisionCount;
    public RaycastHit2D[] obsResults = new RaycastHit2D[20];

    protected virtual void Awake()
    {
        collisionLayerMask = ChaosCollisions.layerUpperWall;
        yOnlyVec = new Vector2(0f, 1f);
        aimVector = Vector2.one;
        aimVectorOffset = Vector2.one;
        if (transform.parent != null)
        {
            parentEntity = transform.parent.gameObject.GetComponent<Entity>();
            playerScript = transform.parent.gameObject.GetComponent<Player>();
        }
        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        line = transform.Find("BGSprite").GetComponent<LineRenderer>();
        line.sortingLayerName = sprite.sortingLayerName;
        // A very low order draws the line beneath other renderers in the dot sprite's sorting
        // layer.
        line.sortingOrder = -2000 * 10;
        enemyLayerMask = LayerMask.NameToLayer("Enemy");
    }

    private void LateUpdate()
    {
        if (lineVisible)
        {
            if (playerScript != null)
            {
                if (playerInput == null) playerInput = playerScript.inputDevice;
                aimVector = playerInput.GetAimVector();
            }
            if (aimVector == Vector2.zero && parentEntity != null)
            {

                aimVector = Entity.GetFacingDirectionVector(parentEntity.facingDirection);
            }
            transPos = transform.position;
            range = maxRange;
            range = GetUnobstructedRange(transPos, transPos + (aimVector * range), range, collisionLayerMask);
            // (-aim.y, aim.x) times just over half the thickness is perpendicular to the aim; aim
            // (1,0) with thickness 0.25 gives (0, 0.1275), so the edge casts run that far either
            // side of the centre cast.
            aimVectorOffset.x = aimVector.y;
            aimVectorOffset.y = aimVector.x;
            aimVectorOffset *= thickness * 0.51f;
            aimVectorOffset.x *= -1f;
            // Each cast is capped by the previous result, so the range only shrinks and ends as
            // the shortest of the three.
            range = GetUnobstructedRange(transPos + aimVectorOffset, transPos + aimVectorOffset + (aimVector * range), range, collisionLayerMask);
            aimVectorOffset *= -1f;
            range = GetUnobstructedRange(transPos + aimVectorOffset, transPos + aimVectorOffset + (aimVector * range), range, collisionLayerMask);
            if (range < minRange) range = minRange;
            // Only the length is encoded here, as (0, range); the direction comes from rotating
            // the transform below.
            yOnlyVec.y = range;
            line.SetPosition(1, yOnlyVec);
            if (setThickness)
            {
                float th = Mathf.Clamp(thickness, 0.0625f, 9999f);
                line.SetWidth(th, th);
            }
            rotationalVector = aimVector;
            // Facing left negates the x component before the angle is computed.
            if (parentEntity != null && !parentEntity.isFacingRight) rotationalVector.x *= -1f;
            transform.localEulerAngles = Globals.GetRotationVector(rotationalVector);
            line.SetPosition(0, startPositionOffset);

            if (showDotSprite && range > 0f)
            {
                // The dot advances targetIndicatorSpeed units per second and wraps at the line's
                // end; speed 10 and range 5 put it 1 unit out after 0.6 seconds.
                timeElapsed += Time.deltaTime * targetIndicatorSpeed;
                timeElapsed %= range;
                sprite.transform.position = transPos + (aimVector * timeElapsed);
            }
            else timeElapsed = 0f;
        }
        sprite.enabled = lineVisible && showDotSprite;
        line.enabled = lineVisible;
    }

    public void IsVisible(bool status)
    {
        // Restarting the dot only on a hidden-to-visible change keeps repeated true calls from
        // resetting it.
        if (!lineVisible && status) timeElapsed = 0f;
        lineVisible = status;
    }

    public void SetCollisionLayerMask(string sortingLayerName = "", bool stopOnDestructible = true, bool stopOnEnemy = true, List<string> targets = null)
    {
        if (sortingLayerName != string.Empty) line.sortingLayerName = sortingLayerName;

        // Replaces the upper-wall-only mask set in Awake; Enemy is added only when a target list
        // is given, and that list is kept by reference.
        collisionLayerMask = ChaosCollisions.layerUpperWallAndObst;
        if (stopOnDestructible) collisionLayerMask |= 1 << LayerMask.NameToLayer("Destructible");
        if (stopOnEnemy && targets != null)
        {
            collisionLayerMask |= 1 << LayerMask.NameToLayer("Enemy");
            targetNames = targets;
        }
    }

    private float GetUnobstructedRange(Vector2 start, Vector2 end, float maxRange, int collisionLayerMask)
    {
        calcRange = maxRange;

        collisionCount = Physics2D.LinecastNonAlloc(start, end, obsResults, collisionLayerMask);
        // With a target list, only hits whose collider name is in targetNames shorten the range,
        // taking the first match among at most 20 results; collisionOccurred is set on every cast
        // in this mode.
        if (targetNames.Count > 0)
        {
            collisionOccurred = true;
            for (int i = 0; i < collisionCount; i++)
            {
                if (targetNames.Contains(obsResults[i].collider.name))
                {
                    calcRange = Vector2.Distance(obsResults[i].point, start);
                    break;
                }
            }
        }
        else if (collisionCount > 0)
        {
            collisionOccurred = true;
            calcRange = Vector2.Distance(obsResults[0].point, start);
        }

        // rangeSafety extends the length past the hit, and the result stays between minRange and
        // the caller's cap.
        return Mathf.Clamp(calcRange + rangeSafety, minRange, maxRange);
    }
}
