/*
 * Runs a two-step frost punch melee skill. OnEnter starts a dash with a circle attack riding on
 * the attack origin. A hit during the dash reaches SetHitTarget, which stops the dash, pulls the
 * target in when it can be grabbed and may encase it in a FrostPunchCube. Update then waits for
 * the animation to finish or the skill button to be pressed and fires the follow-up: it re-aims,
 * raises the attack to level 2 and either damages the held target or places the attack.
 * PlayAttackAnimation flips forehandAnim on each call, and that flag gates both hit handling and
 * Update's branches.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public class UseFrostPunch : SkillState {

    public static string staticID = "UseFrostPunch";
    Vector3 targetHeightOffset;
    Vector2 dashVec;
    bool forehandAnim, finishedDashing, canGrab;

    Entity targetEntity;
    GameObject currentAttackObj;
    Attack currentAttack;
    FrostPunchCube frostPunchCube;
    bool markAtkForDestroy;

    public UseFrostPunch(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      isMeleeSkill = true;
      // Both thresholds use odPauseValue.
      cancelThreshold = odPauseValue;
      exitThreshold = odPauseValue;
      startCooldownOnEnter = false;
    }

    public override void OnEnter() {
      base.OnEnter();
      
      finishedDashing = false;
      canGrab = false;

      // dashVec is kept for placing a grabbed target, while inputVector is read again for the
      // follow-up in Update.
      dashVec = GetInputVector(true, true, true);
      parent.movement.dashVector = dashVec;
      parent.anim.PlayDirectional(dashAnimStr + parent.facingDirection);
      SoundManager.PlayAudio(dashAnimStr, pitch: 1f);
      parent.TogglePreventFallCollider(false);
      parent.ToggleEnemyFloorCollisions(false);
      inputVector = GetInputVector(true, true, true);

      // The circle sits one inputVector ahead of the attack origin, is scaled 1.5, starts at level
      // 1 and reports entity hits to SetHitTarget.
      currentAttackObj = Instantiate(Attack.CirclePrefab, parent.attackOriginTrans.position + (Vector3)inputVector, Quaternion.identity, parent.attackOriginTrans);
      currentAttack = currentAttackObj.GetComponent<Attack>();
      currentAttackObj.transform.localScale = new Vector3(1.5f, 1.5f, 1);
      currentAttack.SetAttackInfo(parent.skillCategory, staticID, 1);
      currentAttack.entityCollisionEventHandlers += SetHitTarget;

      targetEntity = null;
      markAtkForDestroy = false;
      // forehandAnim starts true, so the first PlayAttackAnimation plays the forehand and flips
      // the flag to false. In that state SetHitTarget accepts hits and Update waits for the
      // follow-up.
      forehandAnim = true;
      PlayAttackAnimation();
    }

    public override void Update() {
      // Once the follow-up has fired, the attack object it switched on is destroyed on the next
      // Update, giving it one frame to hit.
      if (markAtkForDestroy) {
        Destroy(currentAttackObj);
      }

      if (!forehandAnim) {
        // after we play the backhand anim we wait a full second
        if (parent.anim.AnimPlayed(1f) || parent.inputDevice.GetButtonDown("Skill" + skillSlot)) {
          // Cancelling into a dash or another skill takes priority over the follow-up.
          if (CancelToDash() || CancelToSkills()) {
            return;
          }
          inputVector = GetInputVector(true, true, true);

          // The follow-up needs a live attack with attack info.
          if (currentAttackObj != null && currentAttack != null && currentAttack.atkInfo != null) {
            currentAttack.knockbackOverwriteVector = inputVector;
            currentAttack.SetAttackInfo(parent.skillCategory, staticID, 2);
            // Unsubscribing keeps the level 2 hit from calling SetHitTarget again.
            currentAttack.entityCollisionEventHandlers -= SetHitTarget;
            if (targetEntity != null) {
              currentAttack.atkInfo.knockbackVector = currentAttack.GetKnockbackVector(targetEntity.transform.position, parent.transform.position, currentAttack.atkInfo.knockbackMultiplier, currentAttack.atkInfo.knockbackOverwrite);
              // A target without health gets the attack object moved onto its hurt box and
              // reactivated, while a target with health takes the level 2 hit directly.
              if (targetEntity.health == null) {
                currentAttackObj.transform.SetParent(targetEntity.transform);
                currentAttackObj.transform.position = targetEntity.hurtBoxTransform.position;
                currentAttackObj.gameObject.SetActive(true);
              } else {
                targetEntity.health.TakeDamage(currentAttack.atkInfo, parent);
              }
            } else {
              // With no target, the follow-up attack reappears one inputVector ahead of the attack
              // origin.
              currentAttackObj.transform.position = parent.attackOriginTrans.position + (Vector3)(inputVector);
              currentAttackObj.gameObject.SetActive(true);
            }
            if (frostPunchCube != null) {
              // A cube made in SetHitTarget gets its own attack switched on together with the
              // follow-up.
              frostPunchCube.attack.gameObject.SetActive(true);
            }
            markAtkForDestroy = true;
          }
          // This call flips forehandAnim back to true, so later hits are ignored and Update now
          // only waits for the animation to end before exiting.
          PlayAttackAnimation();
        }
      } else {
        if (parent.anim.AnimPlayed(1f)) {
          ExitToSkillOrRunOrIdle();
        }
      }
    }

    public override void FixedUpdate() {
      if (!finishedDashing) {
        // The attack body is kept on the attack origin each physics step until DashToTarget
        // reports true or a hit ends the dash.
        currentAttack.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
        if (!parent.movement.DashToTarget()) {
          return;
        }
        finishedDashing = true;
      }
    }

    public override void OnExit() {
      // Destroying here as well covers exits through a cancel or before the follow-up.
      Destroy(currentAttackObj);
      parent.TogglePreventFallCollider(true);
      parent.ToggleEnemyFloorCollisions(true);
      base.OnExit();
    }

    public void SetHitTarget(Entity entity) {
      // only set it if this is the backhand
      if (forehandAnim) {
        return;
      }

      // assigns the target entity for dashing
      if (entity == null || entity.transform == null || entity.fsm.currentStateName.Contains("Dead")) {
        return;
      }

      // Storing the target also hides the attack and ends the dash. The colliders disabled in
      // OnEnter are restored here rather than waiting for OnExit.
      targetEntity = entity;
      currentAttackObj.gameObject.SetActive(false);
      finishedDashing = true;
      parent.TogglePreventFallCollider(true);
      parent.ToggleEnemyFloorCollisions(true);
      parent.movement.EndMovement();

      // A target can be grabbed only if it has health, does not ignore the hurt state and has a
      // non-kinematic body.
      canGrab = targetEntity.health != null && !targetEntity.health.IgnoreHurtState && !targetEntity.rigidbody2D.isKinematic;
      // This is the vertical gap from the target's root to its hurt box, minus playerHeightOffset.
      // For example, a hurt box 1.4 above the root gives 1.4 - 0.9 = 0.5.
      targetHeightOffset = new Vector3(0, targetEntity.hurtBoxTransform.position.y - targetEntity.transform.position.y - playerHeightOffset);
      if (canGrab) {
        // A grabbed target is moved one dashVec ahead of the player and raised by that offset.
        targetEntity.rigidbody2D.MovePosition(parent.transform.position + (Vector3)dashVec + targetHeightOffset);
      }

      if (entity.health != null && !entity.health.ignoreFrozenState) {
        // A target with health that does not ignore the frozen state gets a level 3 cube half a
        // unit above it, following it with the same offset.
        var frostPunchObj = Instantiate(FrostPunchCube.Prefab, targetEntity.transform.position + Vector3.up / 2f, Quaternion.identity);
        frostPunchCube = frostPunchObj.GetComponent<FrostPunchCube>();
        frostPunchCube.attack.SetAttackInfo(parent.skillCategory, staticID, 3);
        frostPunchCube.parentEntity = targetEntity;

        if (targetEntity.floorContact != null) {
          // The target's floor contact layer is stored on the cube before being switched to
          // AllyFloorContact.
          frostPunchCube.ogLayerMask = targetEntity.floorContact.layer;
          targetEntity.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");
          targetEntity.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");
        }

        frostPunchCube.followTransform.followTransform = targetEntity.transform;
        frostPunchCube.followTransform.followOffset = Vector3.up / 2f;
        frostPunchCube.activated = true;
      }

      SetSkillSlot();
    }

    void PlayAttackAnimation() {
      // The forehand starts at 0.1 of its animation and the backhand at 0.5.
      parent.anim.PlayDirectional((forehandAnim ? forehandAnimStr : backhandAnimStr) + parent.facingDirection, startTime: forehandAnim ? 0.1f : 0.5f);
      forehandAnim = !forehandAnim;
    }

    /// <summary>
    /// This value is subtracted from the target's hurt box height in SetHitTarget.
    /// </summary>
    float playerHeightOffset = 0.9f;
  }
}
