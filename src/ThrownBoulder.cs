/*
 * Runs a boulder that first rises out of the floor and is then thrown. On landing it turns on its
 * attack collider for a short time and spawns debris, dust, a crater, a sound and a camera shake.
 * Start cracks the floor and begins a rise stopwatch without calling base.Start, so the throw does
 * not begin yet. Update raises the sprite over riseTime and then calls InitThrow. After landing,
 * attackStopwatch keeps the collider on for attackActiveTime before Update turns it off. Break
 * destroys the boulder whenever another caller asks.
 */
using UnityEngine;

public class ThrownBoulder : ThrownItem
{
   private static GameObject prefab;

   [HideInInspector]
   public float riseHeight = 1f;
   [HideInInspector]
   public float riseTime = 1f;
   [HideInInspector]
   public Attack attackBox;

   // Basic throw vars
   int riseStopwatchID;
   public bool riseComplete;
   Vector3 riseStartPosition, riseEndPosition;
   ParticleSystem debrisEmitter;
   /// <summary>
   /// This is how long, in seconds, the attack collider stays on after landing.
   /// </summary>
   float attackActiveTime = 0.1f;
   ChaosQuickStopwatch attackStopwatch;
   Vector2 landPosition;

   public static GameObject Prefab
   {
      get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownBoulder.prefab")); }
   }

   public float RisePercentage
   {
      get { return ChaosStopwatch.GetTimePercentage(riseStopwatchID); }
   }

   public override void Awake()
   {
      base.Awake();

      attackBox = transform.Find("AttackBox").GetComponent<Attack>();
      spriteTrans = transform.Find("ItemSprite");
      // Setting landedHeight from the sprite's resting height here keeps SetSpriteVars from
      // overwriting it later.
      landedHeight = spriteTrans.localPosition.y;
      debrisEmitter = spriteTrans.Find("DebrisEmitter").GetComponent<ParticleSystem>();
      attackStopwatch = new ChaosQuickStopwatch(attackActiveTime);

      riseComplete = false;
   }

   public override void Start()
   {
      PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position, 0f, 0.75f, 0.5f, FloorCrackEffectType.Default);

      riseStartPosition = spriteTrans.localPosition;
      // The rise target is riseHeight units above the sprite's resting local position.
      riseEndPosition = riseStartPosition + Vector3.up * riseHeight;
      riseStopwatchID = ChaosStopwatch.Begin(riseTime);
   }

   public override void Update()
   {
      if (spriteRenderer != null)
      {
         // While the sprite's local height is above 2 units the boulder draws on the OverlayDoodad
         // layer, so it appears above scenery; otherwise it draws on the Actor layer.
         spriteRenderer.sortingLayerName = (spriteTrans.localPosition.y > 2) ? "OverlayDoodad" : "Actor";
      }

      if (!riseComplete)
      {
         // Vector3.Lerp clamps its fraction, so the sprite never goes past riseEndPosition.
         spriteTrans.localPosition = Vector3.Lerp(riseStartPosition, riseEndPosition, ChaosStopwatch.GetTimePercentage(riseStopwatchID));

         if (ChaosStopwatch.Check(riseStopwatchID))
         {
            riseComplete = true;
            // InitThrow reads the sprite's current local position as the throw's starting height,
            // so the arc begins from the top of the rise.
            InitThrow();
         }
         else
         {
            // While the boulder is still rising, the collider check below is skipped.
            return;
         }
      }

      // OnLanding sets attackStopwatch running. Once the throw is complete and the stopwatch is no
      // longer running, the collider is turned off and the boulder stops hitting.
      if (throwComplete && !attackStopwatch.IsRunning)
      {
         attackBox.collider.enabled = false;
      }
   }

   public override void OnLanding()
   {
      base.OnLanding();

      attackBox.collider.enabled = true;
      attackStopwatch.IsRunning = true;

      // The boulder sprite is hidden and its debris emitter stopped, so from here the effects
      // below stand in for it.
      spriteRenderer.enabled = false;
      debrisEmitter.Stop();

      landPosition = transform.position;

      // Emit Resulting Boulder Debris
      PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, landPosition, RockMedDebrisEmitter.FloorExplosionOverrideR1, null, 0, null);

      // Emit Dust Effect
      PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1.5f, -1, -1, landPosition);

      // Emit floor crater
      PoolManager.GetPoolItem<FloorCrackEffect>().Crack(landPosition, 0f, 0.75f, 0.5f, FloorCrackEffectType.Default);
      PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, landPosition);

      SoundManager.PlayAudioWithDistance("EarthExplosion", landPosition);
      CameraController.ShakeCamera(1);
   }

   public void Break()
   {
      if (gameObject != null) Destroy(gameObject);
   }
}
