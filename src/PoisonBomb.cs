/*
 * Runs a thrown bomb that waits explosionDelay seconds after landing, then turns on a circular
 * attack collider of radius attackRadius and plays a poison cloud until the poison duration ends.
 * The base class handles the flight. OnLanding starts two stopwatches, one for the delay and one
 * for the delay plus the duration, and can draw a casting circle. Update plays the open animation
 * about 0.15 s before the delay ends, starts the poison when the delay ends, and stops it when the
 * second stopwatch ends. OnDestroy also calls StopPoison, so the collider, gas sound, cloud and
 * circle are shut off when the object goes away early.
 */
using UnityEngine;

public class PoisonBomb : ThrownItem
{
   private static GameObject prefab;

   public float explosionDelay = 1;
   public float poisonDuration = 3;
   public float attackRadius = 2;
   [HideInInspector]
   public Attack attackBox;
   [HideInInspector]
   public PoisonType poisonType;
   [HideInInspector]
   public bool useCastingCircle = true;

   private CastingCircle castingCircle;
   private bool castingCircleReset;
   private int delayStopwatchID;
   private int durationStopwatchID;
   private PoisonCircle poisonCircle;
   private bool poisonStarted, poisonComplete;
   private bool openAnimPlayed;
   private PoisonEffect poisonEffect;
   private Transform shadowTrans;
   private AudioSource gasAudioSource;

   public static GameObject Prefab
   {
      get
      {
         // The first read loads the prefab from the bundle into the static field, and every later
         // read by any instance returns that cached object.
         return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/PoisonBomb.prefab"));
      }
   }

   public override void Awake()
   {
      base.Awake();

      // The named children replace the sprite references the base Awake took from the first
      // SpriteRenderer it found. Setting landedHeight here means SetSpriteVars no longer sees its
      // -10 marker and keeps this value.
      attackBox = transform.Find("AttackBox").GetComponent<Attack>();
      spriteTrans = transform.Find("ItemSprite");
      spriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
      shadowTrans = transform.Find("ShadowSprite");
      landedHeight = spriteTrans.localPosition.y;
   }

   /// <summary>
   /// The collider radius is set to attackRadius, the same radius later given to the casting circle
   /// and the poison circle, so the hit area matches what is drawn.
   /// </summary>
   public override void Start()
   {
      base.Start();

      (attackBox.collider as CircleCollider2D).radius = attackRadius;
   }

   public override void Update()
   {
      // throwComplete turns true in the same fixed step that calls OnLanding, so both stopwatch
      // IDs already exist by the time this method gets past this check.
      if (!throwComplete) return;

      if (!poisonStarted)
      {
         // Handle open anim just before delay stopwatch completes
         if (!openAnimPlayed && ChaosStopwatch.GetRemainingTime(delayStopwatchID) <= 0.15f)
         {
            // The flag makes sure the open animation, leaf burst and effect spawn happen once, in
            // the last 0.15 s of the delay.
            openAnimPlayed = true;
            anim.Play("Open");

            PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").
               EmitSingle(3, transform.position + Vector3.up, null, null, 0, null, LeafEmitter.LeafColor.Green);

            poisonEffect = Instantiate(PoisonEffect.Prefab, transform.position, Quaternion.identity).
               GetComponent<PoisonEffect>();
            poisonEffect.prewarm = false;
         }
         

         if (ChaosStopwatch.Check(delayStopwatchID))
         {
            poisonStarted = true;
            CameraController.ShakeCamera(0.25f);
            // The pre-open effect is removed at the moment the real poison circle takes over.
            Destroy(poisonEffect.gameObject);

            StartPoison();
            // Returning here skips the duration check in the frame the poison starts.
            return;
         }
      }

      // The duration stopwatch started at landing with delay plus duration, so with a delay of 1
      // and a duration of 3 the poison runs from 1 s to 4 s after landing. The poisonComplete flag
      // stops StopPoison from running again here.
      if (!poisonComplete && ChaosStopwatch.Check(durationStopwatchID))
      {
         poisonComplete = true;
         StopPoison();
      }
   }

   public override void OnLanding()
   {
      // This has to be set before base.OnLanding, which uses destroyTime when destroyAfterLanding
      // is set. With the defaults it is 3 + 1 = 4 seconds.
      destroyTime = poisonDuration + explosionDelay;

      base.OnLanding();

      delayStopwatchID = ChaosStopwatch.Begin(explosionDelay);
      durationStopwatchID = ChaosStopwatch.Begin(destroyTime);

      // Draw casting circle
      if (useCastingCircle)
      {
         // The circle is drawn over explosionDelay, so it finishes drawing as the poison starts.
         castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, attackRadius, attackRadius, CastingCircle.enemyColor, explosionDelay);
      }

      anim.Play("Idle");
   }

   /// <summary>
   /// Keeping the gas AudioSource lets StopPoison cut the sound off when the poison ends, not when
   /// the clip runs out.
   /// </summary>
   private void StartPoison()
   {
      attackBox.collider.enabled = true;
      poisonCircle = PoolManager.GetPoolItem<PoisonCircle>();
      poisonCircle.transform.position = transform.position;
      poisonCircle.Play(transform.position, attackRadius, poisonType);

      SoundManager.PlayAudioWithDistance("ExplosionPop", transform.position, null, 24, -1, 1, false);
      gasAudioSource = SoundManager.PlayAudioWithDistance("GasEscape", transform.position, null, 24, -1, 1, false);

      // Reset casting circle once the poison starts
      if (castingCircle != null)
      {
         castingCircle.Reset();
         // The flag tells StopPoison that the circle was already reset, so it does not reset it a
         // second time.
         castingCircleReset = true;
      }
   }

   private void OnDestroy()
   {
      StopPoison();
   }

   /// <summary>
   /// This can run twice, first when the duration stopwatch ends and again from OnDestroy. The
   /// checks on the circle, the sound and the poison circle stop it from touching references that
   /// were never set.
   /// </summary>
   private void StopPoison()
   {
      if (castingCircle != null && !castingCircleReset)
      {
         castingCircle.Reset();
      }

      if (gasAudioSource != null)
      {
         gasAudioSource.Stop();
      }

      attackBox.collider.enabled = false;

      if (poisonCircle != null)
      {
         poisonCircle.Stop();
      }

      // The shadow is hidden once the poison is over.
      shadowTrans.gameObject.SetActive(false);
   }

   public override void HandleRotateSprite()
   {
      if (rotateSprite)
      {
         // The 0.25 offset puts the rotation a quarter of the flight ahead. Vector3.Lerp clamps t,
         // so the sprite reaches its end rotation at 75% of the flight and then stays there.
         spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation, endRotation, percentComplete + 0.25f);
      }
   }

}
