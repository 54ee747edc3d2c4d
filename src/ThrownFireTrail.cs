/*
 * Runs a spinning fire projectile that has to be set up by Initialize before Start; otherwise it
 * destroys itself. Start marks the landing zone with a row of casting circles along trailVector,
 * centred on the target. On landing a short-lived circular attack and an explosion hit the centre,
 * and two FireWalls head out in opposite directions along trailVector. FixedUpdate spins the
 * sprite at rotationsPerSecond, with the direction taken from the facing.
 */
using UnityEngine;

public class ThrownFireTrail : ThrownItem
{
   private static GameObject prefab;

   public float rotationsPerSecond = 1;
   [HideInInspector]
   public Color castColor;

   private Vector3 rotationVector;
   private FacingDirection facingDir;
   private bool initialized;
   private CastingCircle castingCircle;
   private string skillCategory, skillID;

   // Trail vars
   Vector2 trailVector;
   Vector3 landedPosition;
   int trailCount = 5;
   float explosionSize = 1.5f;

   public static GameObject Prefab
   {
      get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownFireTrail.prefab")); }
   }

   public override void Awake()
   {
      base.Awake();

      castColor = CastingCircle.enemyColor;
   }

   public void Initialize(string givenCategory, string givenID, Vector2 givenVector, FacingDirection facingDir)
   {
      skillCategory = givenCategory;
      skillID = givenID;

      trailVector = givenVector;
      initialized = true;
      this.facingDir = facingDir;
   }

   public override void FixedUpdate()
   {
      base.FixedUpdate();

      // rotationVector stays zero until Start sets it, so the sprite does not spin before then.
      spriteRenderer.transform.Rotate(rotationVector * Time.fixedDeltaTime);
   }

   public override void Start()
   {
      // Destroy if not initialized
      if (!initialized)
      {
         // Without Initialize there is no skill data or trail direction, so the object removes
         // itself before any throw starts.
         Destroy(gameObject);
         return;
      }

      base.Start();

      // base.Start has already run InitThrow, so targetPosition includes any line cast or random
      // offset. With trailCount 5, i runs from -4 to 4 and makes nine circles, one trailVector
      // apart. The centre circle (i = 0) is drawn at explosionSize 1.5 and the others spin at 0.5.
      for (int i = 1 - trailCount; i < trailCount; i++)
      {
         var newCircle = CastingCirclePool.Spawn((i == 0) ? "Draw" : "Spin",
            targetPosition + i * trailVector,
            true,
            gameObject,
            false,
            false,
            0,
            (i == 0) ? explosionSize : 0.5f,
            0,
            castColor,
            baseFlightTime
            );
      }

      // At 1 rotation per second this is 360 degrees per second. It is positive when facing right
      // and negative otherwise, and FixedUpdate scales it by fixedDeltaTime.
      rotationVector = new Vector3(0, 0, rotationsPerSecond * 360 * (facingDir == FacingDirection.Right ? 1 : -1));
   }

   public override void OnLanding()
   {
      base.OnLanding();

      landedPosition = transform.position;

      // Attack Check
      var attack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, transform.parent, landedPosition);
      attack.SetAttackInfo(skillCategory, skillID, 1, false);
      // With explosionSize 1.5 the attack is scaled to 3 on each axis. It is destroyed after 0.125
      // s, so it only hits around the moment of landing.
      attack.transform.localScale = Vector3.one * explosionSize * 2;
      Destroy(attack.gameObject, 0.125f);

      // Explode at center
      FireExplosion.SpawnExplosion(landedPosition);

      CameraController.ShakeCamera(1);

      // Fire trails
      CreateTrail(trailVector);
      // Each trail is a separate FireWall moving the opposite way from the centre.
      CreateTrail(-trailVector);
   }

   private void CreateTrail(Vector2 givenVector)
   {
      var fWall = Globals.ChaosInst<FireWall>(FireWall.Prefab, transform.parent, landedPosition);
      fWall.SetSkillData(skillCategory, skillID, 2, false, false);
      // Each wall is limited to trailCount waves.
      fWall.wavePoolSize = trailCount;
      fWall.maxWaveCount = trailCount;
      fWall.spawnWaveThroughStopLayermask = false;
      fWall.loseDamageOnCollisions = true;
      fWall.moveVector = givenVector;
      fWall.spacing = 1;
      fWall.spawnRate = 0.025f;
      fWall.destroyDelay = 0.0625f;
   }
}
