/*
 * Grows a casting circle around the player while the skill button is held. OnEnter spawns the
 * circle at minRadius, or at maxRadius when empowered, and starts the cast and scale stopwatches.
 * HandleHoldButton keeps the ground-slam pose and loops the hold sound, and for normal casts it
 * widens the circle with the scale stopwatch's progress. holdReleased becomes true only once
 * castStopwatch has stopped running and the button is up.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {

  public partial class UseGraspingEarth : SkillState {

    // -- Cache
    float calcRadius;
    GraspingEarthWave currentWave;
    CastingCircle castCircle;

    // -- Static
    float minRadius = 3f, maxRadius = 5f;

    // -- Data
    AudioSource holdAudioSource;
    Vector2 currentPosition;

    // -- Quick stopwatch
    ChaosQuickStopwatch
      castStopwatch = new ChaosQuickStopwatch(0.125f),
      scaleStopwatch = new ChaosQuickStopwatch(0.5625f),
      emitStopwatch = new ChaosQuickStopwatch(0.25f);

    public UseGraspingEarth(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      disableStartCooldown = true;
      isHoldSkill = true;
      hasEmpowered = true;

      SetAnimTimes(0f, 0f, 0.3f, 0.8f, 0.9f, 1f);
    }

    public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

    public override void OnEnter() {
      base.OnEnter();
      if (IsEmpowered) {
        calcRadius = maxRadius;
      } else {
        calcRadius = minRadius;
        // Only normal casts show the cast bar, counting up over 0.5625 + 0.05 = 0.6125 s.
        parent.hud.castBar.StartCountUp(scaleStopwatch.Delay + 0.05f);
      }
      castCircle = CastingCirclePool.Spawn("Spin", parent.transform.position, false, parent.gameObject,
        true, false, 0f, calcRadius, calcRadius, CastingCircle.defaultColor, 0f);
      castStopwatch.IsRunning = true;
      scaleStopwatch.IsRunning = true;
    }

    public override void HandleHoldButton() {
      parent.anim.PlayDirectional(parent.GSlamAnimStr, startTime: animHoldTime);
      // Releasing the button has no effect while castStopwatch is still running.
      holdReleased = !castStopwatch.IsRunning && !parent.inputDevice.GetButton("Skill" + skillSlot);
      // Passing the returned source back in on each call lets PlayIfNotPlaying reuse it.
      holdAudioSource = SoundManager.PlayIfNotPlaying("EarthLoop", holdAudioSource, parent.transform);

      if (IsEmpowered) {
        // Empowered casts keep the circle at maxRadius.
        return;
      }

      // Halfway through the scale stopwatch, the radius is Lerp(3, 5, 0.5) = 4.
      calcRadius = Mathf.Lerp(minRadius, maxRadius, scaleStopwatch.TimePercentage);
      castCircle.SetUnitSize(calcRadius);
    }
  }

}
