/*
 * Runs the flame leap jump. OnEnter starts the jump and spawns either an empowered primary flame
 * leap with a trailing fire effect or a plain fire explosion. Update switches to the fall
 * animation while in the air, and after landing it plays out a queued ground slam over two frames
 * before handing control back to the base jump logic. OnLanding queues that slam, and the
 * attackQueued and attackFirstFrame flags carry the landing sequence from OnLanding into Update.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public partial class UseFlameLeap : BaseJumpState {

    public static string staticID = "UseFlameLeap";
    
    public override void OnEnter() {
      base.OnEnter();
      // set animation
      parent.anim.PlayDirectional(jumpAnimName + parent.facingDirection, startTime: animStartTime);
      currentPosition = parent.transform.position;
      SoundManager.PlayAudioWithDistance("StandardJump", currentPosition);
      // Resetting these flags on every entry lets the fall animation and the landing slam run
      // again on each new leap.
      fallAnimPlayed = false;
      attackQueued = false;
      attackFirstFrame = true;
      CameraController.ShakeCamera(0.2f);

      // spawn explosion or lingering circle
      if (IsEmpowered) {
        // Empowered leaps drop a primary flame leap at the take-off point, and the fire effect is
        // parented to the sprite so it travels with the player until landing.
        CreateFlameLeap(currentPosition, true);
        frEffect = ChaosInst<FireRapidEffect>(FireRapidEffect.Prefab, parent.attackOriginTrans.position, Quaternion.identity, parent.spriteRenderer.transform);
      } else {
        FireExplosion.SpawnExplosion(currentPosition, 1.5f);
      }
    }

    public override void Update() {
      if (!hasLanded) {
        // The fallAnimPlayed guard switches to the fall animation only once per jump, on the first
        // frame the throw reports falling.
        if (!fallAnimPlayed && parentThrow.isFalling) {
          fallAnimPlayed = true;
          parent.anim.PlayDirectional(fallAnimName + parent.facingDirection, startTime: animStartTime);
        }
      } else {
        if (attackQueued) {
          // The first landed frame only starts the ground-slam animation, and the flame leap
          // spawns on the following Update, one frame after the animation begins.
          if (attackFirstFrame) {
            attackFirstFrame = false;
            parent.anim.PlayDirectional(parent.GSlamAnimStr, startTime: animExecTime);
          } else {
            // Clearing the flag here sends every later frame to base.Update.
            attackQueued = false;
            currentPosition = parent.transform.position;
            // This landing leap is non-primary, so it gets attack level 2 and keeps its own
            // knockback.
            CreateFlameLeap(currentPosition);
            SoundManager.PlayAudioWithDistance(gslamAnimStr, currentPosition);
            CameraController.ShakeCamera(1f);
          }
        } else {
          base.Update();
        }
      }
    }

    public override void OnExit() {
      base.OnExit();
      ResetEffect();
    }

    public override void OnLanding() {
      base.OnLanding();
      // Update consumes this flag on the following frames to run the ground slam.
      attackQueued = true;
      parent.airborneStat.RemoveMod(airborneStatMod);
      parent.TogglePreventFallCollider(true);
      // ResetEffect nulls the field, so the later call in OnExit does nothing after a landing.
      ResetEffect();
    }

    void ResetEffect() {
      if (frEffect != null) {
        frEffect.Reset();
        frEffect = null;
      }
    }

    void CreateFlameLeap(Vector2 givenPosition, bool isPrimary = false) {
      currentFL = ChaosInst<FlameLeap>(FlameLeap.Prefab, givenPosition);
      // Primary leaps use attack level 1 and landing leaps use level 2. Only primary leaps take
      // inputVector as their knockback and attack vector.
      currentFL.attack.SetAttackInfo(parent.skillCategory, skillID, isPrimary ? 1 : 2);
      currentFL.isPrimary = isPrimary;
      if (isPrimary) {
        currentFL.attack.knockbackOverwriteVector = inputVector;
        currentFL.atkVector = inputVector;
      }
    }

  }
}
