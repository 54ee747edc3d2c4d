/*
 * Fires a fan of frost projectiles while the player backs away from the aim. OnEnter builds
 * targetVecList with one direction per projectile and starts a backward move. On its first call
 * ExecuteSkill starts an interval stopwatch; FixedUpdate then throws one projectile per Ready and
 * sets shotFinished on Done. ExecuteSkill then either finishes through the base class or, for the
 * ultimate, repeats the fan with the list reversed and ends with a delayed double fan from two
 * offset points. The flags shotStarted, shotFinished, ultCounter and ultFinalShot carry this
 * sequence between ExecuteSkill and FixedUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public class UseFrostFan : ProjectileAttackState {

    // static
    public static string staticID = "UseFrostFan";
    int totalPosCount = 24;
    int projectileCount = 5;
    float shotInterval = 0.025f;
    float moveSpeed = 12f;
    
    // cache 
    FrostFanProjectile currentFP;
    
    // state
    int shotCounter, halfCount, shotStopwatchID, ultCounter;
    bool shotStarted, shotFinished, ultFinalShot;
    List<Vector2> targetVecList = new List<Vector2>();
    Vector2 perpendOffset, attackPosition;

    public UseFrostFan(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      hasEmpowered = true;
      hasSignatureVariant = true;
      SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, odPauseValue, 1f);
    }

    public override string OnEnterAnimStr { get { return parent.isFacingRight ? parent.BackhandAnimStr : parent.ForehandAnimStr; } }

    public override void OnEnter() {
      base.OnEnter();
      targetVecList.Clear();
      // With 5 projectiles halfCount is 2, so the loop runs i = 2, 1, 0, -1, -2 and fills exactly
      // five directions. An even count would give one extra entry.
      halfCount = (int)(projectileCount * 0.5f);
      for (int i = halfCount ; i >= -halfCount; i--) {
        targetVecList.Add(Globals.GetRotatedCircleVector(totalPosCount, i, inputVector));
      }

      shotStarted = false;

      shotFinished = false;
      shotCounter = 0;
      if (isUltimate) {
        // Two extra rounds follow the first fan: one reversed fan, then the final double fan.
        ultCounter = 2;
        perpendOffset = Globals.GetPerpendicular(inputVector) * 0.5f;
        ultFinalShot = false;
      }
      SetSkillLevel(isUltimate ? 3 : IsEmpowered ? 2 : 1);

      // The player moves opposite the aim until ExecuteSkill stops the movement as firing begins.
      parent.movement.moveVector = -inputVector;
      parent.movement.MoveToMoveVector(moveSpeed);
    }
    
    public override void ExecuteSkill() {
      if (!shotStarted) {
        shotStarted = true;
        // FixedUpdate polls this stopwatch and throws a projectile on each Ready.
        shotStopwatchID = ChaosStopwatch.Begin(0, true, shotInterval, projectileCount);
        parent.movement.EndMovement();
        PlayAudio(parent.attackOriginTrans.position);
        CameraController.ShakeCamera(0.3f);
        SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position);
      }
      if (shotFinished) {
        if (isUltimate && ultCounter > 0) {
          ultCounter--;
          shotFinished = false;
          // With ultCounter at 2, the first finished fan drops it to 1 and restarts a reversed
          // fan. The second finished fan drops it to 0 and arms the final shot.
          if (ultCounter == 0) {
            ultFinalShot = true;
            // This is a single 0.15 s delay, read with Check in FixedUpdate rather than as an
            // interval.
            shotStopwatchID = ChaosStopwatch.Begin(0.15f, false);
            parent.anim.PlayDirectional(parent.PBAoEAnimStr);
          } else {
            shotStarted = false;
            shotCounter = 0;
            // Clearing shotStarted makes the next ExecuteSkill begin a fresh stopwatch, and
            // reversing the list sweeps the fan from the other side.
            targetVecList.Reverse();
            parent.anim.PlayDirectional(parent.NextHandAnimStr, startTime: animStartTime);
          }
          // The player backs off again along the moveVector set in OnEnter.
          parent.movement.MoveToMoveVector(moveSpeed);
        } else {
          // Non-ultimate casts, and the ultimate after its final shot, finish here.
          base.ExecuteSkill();
        }
      }
    }

    void PlayAudio(Vector2 givenPosition) {
      SoundManager.PlayAudioWithDistance("StandardThrow", givenPosition);
    }

    public override void FixedUpdate() {
      // Nothing is thrown before ExecuteSkill starts the stopwatch, or after the current round has
      // ended.
      if (!shotStarted || shotFinished) {
        return;
      }

      if (isUltimate && ultFinalShot) {
        if (ChaosStopwatch.Check(shotStopwatchID)) {
          shotFinished = true;
          attackPosition = parent.attackOriginTrans.position;
          PlayAudio(attackPosition);
          for (int i = 0; i < projectileCount; i++) {
            // Index i pairs with projectileCount - 1 - i, so the two offset fans list their
            // directions in opposite orders. Ten projectiles are thrown at once.
            ThrowFrostFanProjectile(attackPosition + perpendOffset, targetVecList[i]);
            ThrowFrostFanProjectile(attackPosition - perpendOffset, targetVecList[projectileCount - 1 - i]);
          }
        }
      } else {
        switch (ChaosStopwatch.CheckInterval(shotStopwatchID)) {
          case StopwatchState.Running: {
              break;
            }
          case StopwatchState.Ready: {
              // shotCounter steps through targetVecList in order, one entry per Ready, and is
              // reset to 0 only for the reversed ultimate round.
              ThrowFrostFanProjectile(parent.attackOriginTrans.position, targetVecList[shotCounter]);
              shotCounter++;
              break;
            }
          case StopwatchState.Done: {
              shotFinished = true;
              break;
            }
        }
      }
    }

    void ThrowFrostFanProjectile(Vector2 givenPosition, Vector2 givenVector) {
      // The spawn point is offset from givenPosition by the direction vector itself, and the
      // projectile is rotated to face it.
      currentFP = (FrostFanProjectile) CreateProjectile(FrostFanProjectile.Prefab, givenPosition + givenVector, Globals.GetRotationQuaternion(givenVector));
      if (IsEmpowered) {
        // Empowered projectiles are not disabled on hit and fly 50 percent longer.
        currentFP.disableOnHit = false;
        currentFP.flyTime *= 1.5f;
      }
      FireProjectile(currentFP, givenVector);
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(2, givenPosition + givenVector);
    }

  }
}
