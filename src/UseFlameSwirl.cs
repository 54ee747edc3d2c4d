/*
 * Dashes the player in short bursts while spawning flame swirl attacks that follow the attack
 * origin. OnEnter fixes the move direction and starts an interval stopwatch. In Update, each Ready
 * calls StartFlameSwirl, which alternates facing, plays an animation, dashes and fills
 * flameSwirlArray, and Done marks the swirl complete so the next Update exits. A normal cast runs
 * swirlCount swirls of one attack each, while the ultimate runs once but spawns three. OnExit
 * restores the colliders disabled on enter and either detaches the ultimate swirls or ends the
 * others.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity {
  public class UseFlameSwirl : SkillState {

    /// <summary>
    /// This sets both the size of flameSwirlArray and the number of swirls an ultimate spawns at
    /// once.
    /// </summary>
    const int ultSwirlCount = 3;

    // data
    FlameSwirl currentFS;

    // static
    public static string staticID = "UseFlameSwirl";
    /// <summary>
    /// These are the attack levels handed to every swirl; OnEnter picks one by ultimate, then
    /// empowered, then normal.
    /// </summary>
    int stdSkillLevel = 1, empSkillLevel = 2, ultSkillLevel = 3;
    int swirlCount = 2;
    float swirlTime = 0.3f;
    float swirlMoveSpeed = 24f;
    
    // state
    int swirlStopwatchID, counter, calcSkillLevel;
    bool swirlCompleted;
    /// <summary>
    /// Normal casts only ever write slot 0, overwriting it on each interval.
    /// </summary>
    FlameSwirl[] flameSwirlArray = new FlameSwirl[ultSwirlCount];

    public UseFlameSwirl(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt) {
      isMeleeSkill = true;
      isMovementSkill = true;
      hasEmpowered = true;
      hasSignatureVariant = true;

      SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
    }

    public override void OnEnter() {
      BaseOnEnter();
      // The direction is read once, and every dash in StartFlameSwirl reuses it through
      // moveVector.
      inputVector = GetInputVector(true, true, true);
      parent.movement.moveVector = inputVector;
      // These collisions stay off for the whole skill and are switched back on in OnExit.
      parent.TogglePreventFallCollider(false);
      parent.ToggleEnemyFloorCollisions(false);

      // The ultimate gets a single Ready, while normal casts get swirlCount (2), each swirlTime
      // apart.
      swirlStopwatchID = ChaosStopwatch.Begin(0, true, swirlTime, isUltimate ? 1 : swirlCount);

      swirlCompleted = false;
      counter = 0;

      // For example, an empowered non-ultimate cast resolves to empSkillLevel, 2.
      calcSkillLevel = isUltimate ? ultSkillLevel : IsEmpowered ? empSkillLevel : stdSkillLevel;
    }

    public override void Update() {
      if (!swirlCompleted) {

        switch (ChaosStopwatch.CheckInterval(swirlStopwatchID)) {
          case StopwatchState.Running: {
              break;
            }
          case StopwatchState.Ready: {
              StartFlameSwirl();
              counter++;
              break;
            }
          case StopwatchState.Done: {
              swirlCompleted = true;
              break;
            }
        }

        // The dash cancel is checked every frame while swirling, so a dash can interrupt between
        // or during swirls.
        CancelToDash();
      } else {
        ExitToSkillOrRunOrIdle();
      }
    }

    public override void OnExit() {
      base.OnExit();
      parent.TogglePreventFallCollider(true);
      parent.ToggleEnemyFloorCollisions(true);

      // Ultimate slots are also set to null, so a later cast does not reach these detached swirls.
      if (isUltimate) {
        for (int i = 0; i < ultSwirlCount; i++) {
          if (flameSwirlArray[i] != null) {
            flameSwirlArray[i].followTrans = null;
            flameSwirlArray[i] = null;
          }
        }
      } else {
        // Normal casts end each swirl still referenced but leave the slots filled.
        for (int i = 0; i < ultSwirlCount; i++) {
          if (flameSwirlArray[i] != null) {
            flameSwirlArray[i].EndFlameSwirl();
          }
        }
      }
    }

    void StartFlameSwirl() {
      CameraController.ShakeCamera(0.2f);

      // Even counters face along inputVector and odd ones face the opposite way, so the second of
      // two swirls turns the player around. The forehand or backhand animation then follows the
      // new facing.
      parent.FaceTarget(parent.transform.position + ((Vector3)inputVector * (counter % 2 == 0 ? 1 : -1)));
      parent.anim.PlayDirectional(parent.isFacingRight ? parent.ForehandAnimStr : parent.BackhandAnimStr, startTime: animStartTime);

      // movement
      if (isUltimate) {
        // The ultimate dashes at 24 x 1.75 = 42 instead of 24.
        parent.movement.MoveToMoveVector(swirlMoveSpeed * 1.75f);
        for (int i = 0; i < ultSwirlCount; i++) {
          // The array is filled with one swirl per index, each rotated by
          // Globals.GetRotatedCircleVector from inputVector.
          flameSwirlArray[i] = CreateFlameSwirl(Globals.GetRotatedCircleVector(ultSwirlCount, i, inputVector));
        }
      } else {
        parent.movement.MoveToMoveVector(swirlMoveSpeed);
        flameSwirlArray[0] = CreateFlameSwirl(inputVector);
      }
    }

    FlameSwirl CreateFlameSwirl(Vector2 givenVector) {
      currentFS = ChaosInst<FlameSwirl>(FlameSwirl.Prefab, parent.attackOriginTrans.position, givenQuaternion: Globals.GetRotationQuaternion(givenVector));
      currentFS.isEmpowered = IsEmpowered;
      currentFS.followTrans = parent.attackOriginTrans;
      // calcSkillLevel comes from OnEnter, and the ultimate flag is passed on to the attack.
      currentFS.attack.SetAttackInfo(parent.skillCategory, skillID, calcSkillLevel, isUltimate);
      if (isUltimate) {
        // we don't destroy the swirls immediately when the state ends
        // instead we just remove the follow transform
        // swirls keep going until they finish
        currentFS.swirlCount = 2;
        currentFS.swirlTime = 0.5f;
      } else {
        // we end the state on demand by calling the attack's EndFlameSwirl
        currentFS.swirlTime = swirlTime;
      }
      return currentFS;
    }
  }
}
