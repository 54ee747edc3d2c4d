/*
 * Runs a thrown orb that, once its flight is over, fires one lightning stream at each queued
 * target location in list order, attackDelay seconds apart, and then destroys itself. Start sets
 * the first wait to flight time plus attackDelay. Each time the stopwatch fires, Update takes the
 * front target and restarts the stopwatch for attackDelay. SetSkillVars supplies the category and
 * ID that each stream's attack is tagged with.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;


public class ShockNetOrb : ThrownItem
{
   private static GameObject prefab;

   [HideInInspector]
   public List<Vector2> targetLocList = new List<Vector2>();
   [HideInInspector]
   public float attackDelay = 1f;

   private int attackStopwatchID;
   private bool attackComplete;
   private string skillCategory;
   private string skillID;

   public static GameObject Prefab
   {
      get
      {
         return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ShockNetOrb.prefab"));
      }
   }

   public override void Start()
   {
      base.Start();

      // GetFlightTime is only filled in by InitThrow inside base.Start, so it has to be read after
      // that call. With a flight of 0.5 s and a delay of 1 s, the first stream fires 1.5 s after
      // Start.
      attackStopwatchID = ChaosStopwatch.Begin(GetFlightTime + attackDelay);

      SoundManager.PlayAudioWithDistance("StaticCrackle", transform.position);
   }

   public override void Update()
   {
      if (!throwComplete) return;

      if (!attackComplete)
      {
         if (ChaosStopwatch.Check(attackStopwatchID))
         {
            // An empty list ends the attack sequence and destroys the orb 0.5 s later. With two
            // targets, streams fire at t and t + attackDelay, and the next check at t +
            // 2·attackDelay destroys it.
            attackComplete = targetLocList.Count <= 0;
            if (attackComplete)
            {
               Destroy(gameObject, 0.5f);
            }
            else
            {
               FireLightningStream(targetLocList[0]);
               targetLocList.RemoveAt(0);
               attackStopwatchID = ChaosStopwatch.Begin(attackDelay);
            }
         }
      }
   }

   public void SetSkillVars(string givenCategory, string givenID)
   {
      skillCategory = givenCategory;
      skillID = givenID;
   }

   private void FireLightningStream(Vector2 givenLocation)
   {
      CameraController.ShakeCamera(0.75f);

      // The stream starts at the sprite's world position, which sits above the floor position, and
      // is parented to the orb's parent.
      var stream = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, transform.parent, spriteTrans.position);
      stream.targetLocation = givenLocation;

      stream.attack.SetAttackInfo(skillCategory, skillID, 1, false);
   }
}
