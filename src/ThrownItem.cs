/*
 * Provides the base for thrown objects. The rigidbody travels in a straight line to targetPosition
 * over a computed flight time while the sprite's local height rises to a peak and falls back.
 * InitThrow runs from Start when initiateOnStart is set, from ThrowToTargetVector, or from
 * subclasses. It fixes the start and target, works out flight time and peak height, starts the
 * flight stopwatch and adds a mod that makes Fall ignore the object. FixedUpdate moves the body
 * and sets the sprite height each step. Two fixed steps after progress reaches 1, it marks
 * throwComplete, restores the sprite height, removes the fall mod and calls OnLanding.
 */
using UnityEngine;
using Chaos.VectorExtensions;

public class ThrownItem : MonoBehaviour
{
   #region Event Handlers
   public delegate void OnLandingEventHandler();
   #endregion

   // non serialized components and vars
   [HideInInspector]
   public Animator anim;
   [HideInInspector]
   public Transform spriteTrans;
   [HideInInspector]
   public SpriteRenderer spriteRenderer;
   [HideInInspector]
   public Vector3 spriteStartPosition = Vector3.zero;
   [HideInInspector]
   public float landedHeight = -10;
   // calc vars
   protected float calcFlightTime;
   protected float calcThrowHeight;
   protected float calcMultiplier;
   protected Rigidbody2D rigidbody2D;
   [HideInInspector]
   public Fall fall;
   protected int flightStopwatchID;
   protected float heightLerpValue;
   public bool throwInitiated;
   public bool useLineCastPosition;
   [HideInInspector]
   public LayerMask layerMask;
   public bool destroyAfterLanding;
   // Set values
   [HideInInspector]
   public GameObject floorContact;
   [HideInInspector]
   public Vector2 targetPosition;
   public float randomOffset;
   // Move Vars
   protected Vector2 startPosition;
   protected Vector2 lineLerpPosition;
   protected Vector2 heightOffsetPosition;
   [HideInInspector]
   public bool isFalling;
   /// <summary>
   /// This is the share of the flight spent falling, 1 - isFallingThreshold, with a floor of 0.01
   /// so dividing by it never divides by zero.
   /// </summary>
   protected float isFallingComplement;
   protected float percentComplete;
   protected float relativePercentValue;
   [HideInInspector]
   public bool throwComplete;
   [HideInInspector]
   public bool throwCompletedLastFrame;
   [HideInInspector]
   public bool frameDelayActive;
   // Raycast arrays
   private RaycastHit2D[] castResults = new RaycastHit2D[1];
   public OnLandingEventHandler onLandingEventHandlers;
   protected BoolVarStatMod ignoreFallMod;
   public bool rotateSprite, reverseRotation;
   protected Vector3 startRotation, endRotation;

   // serialized component and vars
   public bool initiateOnStart = true;
   public bool useCalculatedValues = true;
   protected float scaledHeightModifier = 0.75f;
   public float moveSpeed = 8;
   public float baseFlightTime = 0.5f;
   public float throwHeight = 1;
   public bool updateFloorContact = true;
   public bool enableFloorContactOnLanding = true;
   public float destroyTime = 1f;
   public float isFallingThreshold = 0.5f;
   public float rotationCount = 1;

   // property tags
   public float GetFlightTime
   {
      get { return calcFlightTime; }
   }

   public float PercentComplete
   {
      get { return ChaosStopwatch.GetTimePercentage(flightStopwatchID); }
   }

   public virtual void Awake()
   {
      rigidbody2D = GetComponent<Rigidbody2D>();
      anim = GetComponent<Animator>();

      fall = GetComponentInChildren<Fall>();
      spriteRenderer = GetComponentInChildren<SpriteRenderer>();

      if (spriteRenderer != null)
      {
         spriteTrans = spriteRenderer.transform;
      }

      Transform floor = transform.Find("FloorContact");
      if (floor != null)
      {
         floorContact = floor.gameObject;
      }

      layerMask = ChaosCollisions.layerAllWallAndObst;

      // The target defaults to the object's own position, so a throw started without a target has
      // zero distance.
      targetPosition = transform.position;

      heightOffsetPosition = transform.position;

      // This mod is added to fall.ignoreFall for the flight and removed on landing.
      ignoreFallMod = new BoolVarStatMod(gameObject.name + "thrownItem", true, 3);
   }


   public virtual void Start()
   {
      if (initiateOnStart)
      {
         InitThrow();
      }
   }

   public virtual void Update()
   {
   }

   public virtual void FixedUpdate()
   {
      // Return if the throw has not started or is complete
      if (!throwInitiated || throwComplete) return;

      // lineLerpPosition is computed further down in the previous step, so the body moves one
      // fixed step behind the computed progress.
      rigidbody2D.MovePosition(lineLerpPosition);
      spriteTrans.localPosition = heightOffsetPosition;

      // Once progress reaches 1, landing waits one extra step after this one. OnLanding therefore
      // runs two fixed steps after the step that saw progress reach 1.
      if (throwCompletedLastFrame)
      {
         throwCompletedLastFrame = false;
         frameDelayActive = true;
      }
      else if (frameDelayActive)
      {
         frameDelayActive = false;
         throwComplete = true;

         if (fall != null)
         {
            fall.ignoreFall.RemoveMod(ignoreFallMod);
         }

         if (spriteTrans != null)
         {
            // The sprite snaps to landedHeight, keeping the x and z of spriteStartPosition.
            spriteStartPosition.y = landedHeight;
            spriteTrans.localPosition = spriteStartPosition;
         }

         OnLanding();
      }
      else
      {
         percentComplete = ChaosStopwatch.GetTimePercentage(flightStopwatchID);

         // Calculate line location
         throwCompletedLastFrame = (percentComplete >= 1);
         lineLerpPosition = Vector3.Lerp(startPosition, targetPosition, percentComplete);

         // Calculate height
         if (isFalling == false) isFalling = (percentComplete >= isFallingThreshold);

         // With a threshold of 0.5: at progress 0 the value is 1 and the sprite is at the start
         // height; at 0.5 it is 0 and the sprite is at the peak; at 0.75 it is 0.5, squared to
         // 0.25, so the sprite is a quarter of the way from the peak to landedHeight; at 1 it is
         // on the ground.
         relativePercentValue =
            Mathf.Clamp01(Mathf.Abs(percentComplete - isFallingThreshold) / ((isFalling) ? isFallingComplement : isFallingThreshold));

         // calcThrowHeight is used as the peak local y, not an amount added to the start height.
         // Squaring the fraction makes the sprite linger near the peak.
         heightLerpValue =
            Mathf.Lerp(calcThrowHeight, (isFalling) ? landedHeight : spriteStartPosition.y, relativePercentValue * relativePercentValue);

         heightOffsetPosition.y = heightLerpValue;

         HandleRotateSprite();
      }
   }

   public virtual void HandleRotateSprite()
   {
      if (rotateSprite)
      {
         spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation, endRotation, percentComplete);
      }
   }

   public virtual void OnLanding()
   {
      if (onLandingEventHandlers != null)
      {
         onLandingEventHandlers();
      }

      // Both flags must be set. Subclasses such as the caltrop clear the second one to keep the
      // contact off after landing.
      if (updateFloorContact && enableFloorContactOnLanding)
      {
         if (floorContact != null)
         {
            floorContact.SetActive(true);
         }
      }

      if (destroyAfterLanding && gameObject != null)
      {
         Destroy(gameObject, destroyTime);
      }
   }

   public Vector2 GetLineCastTargetPosition(Vector3 startPos, Vector3 endPos)
   {
      // Line cast from position to target vector
      if (Physics2D.LinecastNonAlloc(startPos, endPos, castResults, layerMask) == 0)
      {
         return endPos;
      }
      else
      {
         // On a hit, the result is the point on the line at the hit's distance from the start, so
         // the throw stops at the first wall or obstacle in layerMask.
         return startPos + (endPos - startPos).normalized * castResults[0].distance;
      }
   }

   public virtual void InitThrow()
   {
      // Set start position
      startPosition = transform.position;

      // Set sprite vars
      SetSpriteVars(spriteTrans);

      if (updateFloorContact)
      {
         if (floorContact != null)
         {
            floorContact.SetActive(false);
         }
      }

      // If using line cast position, get new target
      if (useLineCastPosition)
      {
         targetPosition = GetLineCastTargetPosition(startPosition, targetPosition);
      }

      if (randomOffset > 0)
      {
         targetPosition = targetPosition.Randomize(1, randomOffset);
      }

      // Calc multiplier, flight time, and throw height
      if (useCalculatedValues)
      {
         // With a distance of 4 and a moveSpeed of 8 the multiplier is 0.5, so flight time is
         // 0.5·0.5 = 0.25 s and height is max(0.05, 2·1·0.5·0.75) = 0.75. At zero distance, flight
         // time is 0 and height is 0.05.
         calcMultiplier = Vector2.Distance(startPosition, targetPosition) / moveSpeed;
         calcFlightTime = baseFlightTime * calcMultiplier;
         calcThrowHeight = Mathf.Max(0.05f, 2 * throwHeight * calcMultiplier * scaledHeightModifier);
      }
      else
      {
         calcMultiplier = 1;
         calcFlightTime = baseFlightTime;
         calcThrowHeight = throwHeight;
      }

      flightStopwatchID = ChaosStopwatch.Begin(calcFlightTime);
      isFallingComplement = Mathf.Max(1 - isFallingThreshold, 0.01f);

      // Ignore falling while in flight
      if (fall != null)
      {
         fall.ignoreFall.AddMod(ignoreFallMod);
      }

      // Resetting these flags lets InitThrow start a new throw on an object that has already
      // landed.
      throwComplete = false;
      throwInitiated = true;
      isFalling = false;
      throwCompletedLastFrame = false;
      frameDelayActive = false;

      // Reset line and height positions
      lineLerpPosition = transform.position;
      heightOffsetPosition = spriteStartPosition;

      if (rotateSprite)
      {
         startRotation = spriteTrans.localEulerAngles;
         endRotation = startRotation;
         // A target to the left adds +360·rotationCount degrees, otherwise it adds a negative
         // amount. reverseRotation negates the resulting end angle.
         endRotation.z += targetPosition.x < transform.position.x ? 360 * rotationCount : -360 * rotationCount;
         if (reverseRotation) endRotation.z = -endRotation.z;
      }
   }

   public virtual void SetSpriteVars(Transform givenTrans)
   {
      if (givenTrans == null)
      {
         Debug.Log("Sprite not set for thrown item! : " + gameObject.name);
         return;
      }

      // Vector3.zero is treated as unset, so a sprite that really rests at the local origin is
      // read from the transform again on each call.
      if (spriteStartPosition == Vector3.zero)
      {
         spriteStartPosition = givenTrans.localPosition;
      }

      if (landedHeight == -10)
      {
         landedHeight = givenTrans.localPosition.y;
      }
   }

   /// <summary>
   /// This replaces any earlier target and starts a new throw from the current position straight
   /// away.
   /// </summary>
   public virtual void ThrowToTargetVector(Vector2 givenPosition)
   {
      targetPosition = givenPosition;
      InitThrow();
   }

}
