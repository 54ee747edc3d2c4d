/*
 * Fires a timed burst of flame returner projectiles. On its first call ExecuteSkill starts an
 * interval stopwatch. Each Ready tick then spawns a volley, and Done hands off to the base
 * ExecuteSkill. Volleys alternate arc direction. Normal shots ramp speed, fly time and bias from
 * the first shot to the last, while the ultimate fires three projectiles per volley with fixed
 * settings. The shotStarted flag, cleared in OnEnter, makes that setup run once per cast.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public class UseFlameReturner : ProjectileAttackState {

    // static
    public static string staticID = "UseFlameReturner";
    /// <summary>
    /// This is only the default; ExecuteSkill overwrites it with 6 or 7 before each stopwatch
    /// starts.
    /// </summary>
    int shotCount = 6;
    float shotInterval = 0.0625f;

    // data
    FlameReturner currentFR;

    // state
    int shotStopwatchID, shotCounter;
    bool shotStarted;
    float varsLerpValue;
    bool arcValue;
    Vector2 spawnPosition, perpendVec;

    public UseFlameReturner(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      hasEmpowered = true;
      hasSignatureVariant = true;
      SetAnimTimes(0.15f, 0.2f, 0.25f, 0.5f, 0.7f, 1f);
    }

    public override string OnEnterAnimStr { get { return isUltimate ? parent.PBAoEAnimStr : parent.ForehandAnimStr; } }

    public override void OnEnter() {
      base.OnEnter();
      shotStarted = false;
    }

    public override void ExecuteSkill() {

      // Setup runs once per cast, because OnEnter clears shotStarted.
      if (!shotStarted) {
        shotStarted = true;
        shotCounter = 0;

        shotCount = IsEmpowered ? 7 : 6;

        // Each Ready from this stopwatch spawns one volley below, using shotInterval and shotCount
        // as its interval and count.
        shotStopwatchID = ChaosStopwatch.Begin(0, true, shotInterval, shotCount);
        CameraController.ShakeCamera(0.4f);
        if (isUltimate) {
          // The two flanking ultimate shots sit 1.25 times the perpendicular either side of the
          // spawn point.
          perpendVec = Globals.GetPerpendicular(inputVector) * 1.25f;
        } else {
          // Normal casts always start with a positive arc.
          arcValue = true;
        }
      }
      // Past 45 percent, the cast animation is restarted part way through, so the pose repeats
      // while the volleys fire.
      if (parent.anim.AnimPlayed(0.45f)) {
        if (isUltimate) {
          parent.anim.PlayDirectional(parent.PBAoEAnimStr, startTime: 0.4f);
        } else {
          parent.anim.PlayDirectional(parent.ForehandAnimStr, startTime: 0.3f);
        }
      }

      switch (ChaosStopwatch.CheckInterval(shotStopwatchID)) {
        case StopwatchState.Running: {
            break;
          }
        case StopwatchState.Ready: {
            spawnPosition = parent.attackOriginTrans.position;
            if (isUltimate) {
              CreateFlameReturner(shotCounter, spawnPosition + perpendVec, arcValue);
              // The flanking pair take opposite arcs, so they curve away from each other.
              CreateFlameReturner(shotCounter, spawnPosition - perpendVec, !arcValue);
            }
            CreateFlameReturner(shotCounter, spawnPosition + inputVector, arcValue);
            // Flipping per volley makes consecutive volleys curve to alternate sides.
            arcValue = !arcValue;
            shotCounter++;
            break;
          }
        case StopwatchState.Done: {
            base.ExecuteSkill();
            break;
          }
      }
    }

    void CreateFlameReturner(int givenCount, Vector2 givenPosition, bool givenArc) {
      currentFR = (FlameReturner)CreateProjectile(FlameReturner.Prefab, givenPosition, setAtkInfo: true);
      currentFR.parentTrans = parent.attackOriginTrans;
      currentFR.isEmpowered = IsEmpowered;
      
      // This spreads normal shots from 0 to 1 across the burst. With 6 shots, shot 0 gives 0, shot
      // 2 gives 2/5 = 0.4 and shot 5 gives 1; the ultimate always uses 1.
      varsLerpValue = isUltimate ? 1 : Mathf.Clamp01(givenCount / (shotCount - 1f)) ;
      
      // At 0 a shot keeps base speed, flies 0.625 s and has bias 2. At 1 it is 25 percent faster,
      // uses odPauseValue and has bias 1. At 0.4 the speed is x1.1 and the bias is 1.6.
      currentFR.moveSpeed *= Mathf.Lerp(1f, 1.25f, varsLerpValue);
      currentFR.flyTime = Mathf.Lerp(0.625f, odPauseValue, varsLerpValue);
      currentFR.moveBias = Mathf.Lerp(2f, 1f, varsLerpValue);
      currentFR.positiveArc = givenArc;

      FireProjectile(currentFR, inputVector);
      // The fire burst particles are emitted at the spawn point, rotated to the aim.
      PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, givenPosition, localEulerAngles: Globals.GetRotationVector(inputVector));
    }

  }
}
