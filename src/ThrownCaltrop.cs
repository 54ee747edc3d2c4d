/*
 * Runs a spinning caltrop that does no damage in flight. On landing it activates its attack object
 * and then destroys itself lifeTime seconds later. Start disables the attack and sets a dense
 * particle trail for the flight. OnLanding enables the attack, starts the lifetime stopwatch and
 * lowers emission to a random 0.75–1 per second. Update destroys the caltrop once the throw is
 * complete and the stopwatch is no longer running.
 */
using UnityEngine;

public class ThrownCaltrop : ThrownItem
{
   private static GameObject prefab;

   public float lifeTime = 1f;
   public ParticleSystem effectEmitter;
   [HideInInspector]
   public ParticleSystem.EmissionModule emissionMod;
   [HideInInspector]
   public Attack attack;

   ChaosQuickStopwatch lifeTimeStopwatch;

   public static GameObject Prefab
   {
      get
      {
         return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownCaltrop.prefab"));
      }
   }

   public override void Awake()
   {
      base.Awake();

      // With this off, base OnLanding leaves the floor contact inactive after InitThrow turned it
      // off.
      enableFloorContactOnLanding = false;

      attack = transform.Find("Attack").GetComponent<Attack>();

      anim.Play("Spin");

      landedHeight = spriteTrans.localPosition.y;
   }

   public override void Start()
   {
      base.Start();

      attack.gameObject.SetActive(false);
      lifeTimeStopwatch = new ChaosQuickStopwatch(lifeTime);

      // An EmissionModule writes through to its particle system. Storing it lets OnLanding lower
      // the rate later.
      emissionMod = effectEmitter.emission;
      emissionMod.rateOverTime = 14;
   }

   public override void Update()
   {
      // throwComplete and the running lifetime stopwatch are both set in the same fixed step
      // during landing, so destruction waits for the stopwatch.
      if (throwComplete && !lifeTimeStopwatch.IsRunning && gameObject != null)
      {
         Destroy(gameObject);
      }
   }

   public override void OnLanding()
   {
      base.OnLanding();

      attack.gameObject.SetActive(true);
      lifeTimeStopwatch.IsRunning = true;

      anim.Play("Spawn");

      SoundManager.PlayAudioWithDistance("Thud", transform.position);

      emissionMod.rateOverTime = Random.Range(0.75f, 1f);
   }
}
