/*
 * Runs a basic three-hit rock throw combo on top of the melee attack state, with each executed hit
 * spawning a rock projectile instead of a melee hitbox. ExecuteAttack advances the combo and
 * spawns one rock. When DoubleShot holds, it also toggles secondaryFired and clears
 * attackExecuted, so the same swing executes again at a later animation point. PlayAnimation picks
 * the swing for each combo step, and double-shot rocks deal reduced damage.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public class UseRockThrowBasic : MeleeAttackState {
    #region Custom Variables
    public static string staticID = "UseRockThrowBasic";
    #endregion

    #region Private Variables
    private RockThrowProjectile currentRT;
    private float empDmgModValue = 0.6f;
    private bool secondaryFired = false;

    private float normExecTime = 0.2f;
    private float empExecTime = 0.35f;
    #endregion

    #region Class Properties
    /// <summary>
    /// True only when empowered and the current hit is not the last one: with maxComboCount 3 this
    /// excludes counter 3, and also counter 2 when repeatFinalHit is set.
    /// </summary>
    public bool DoubleShot {
        get { return IsEmpowered && 
                     !(comboCounter == maxComboCount || 
                     (repeatFinalHit && comboCounter == maxComboCount - 1)); }
    }
    #endregion
    public UseRockThrowBasic(FSM parentFSM, Player parentEntity) :
      base(staticID, parentFSM, parentEntity) {
      isBasic = true;
      isProjectileSkill = true;
      hasEmpowered = true;

      attackPrefab = RockThrowProjectile.Prefab;
      setParent = false;
      destroyAttackObjectOnExit = false;

      maxComboCount = 3;

      animStartTime = 0.0f;
      animExecTime = 0.2f;
      baseCancelThreshold = 0.4f;
      finalCancelThreshold = 0.4f;
      baseRunThreshold = 0.7f;
      finalRunThreshold = 0.9f;
      baseExitThreshold = 1.0f;
      finalExitThreshold = 1.0f;

      finalAttackScale = 1.5f;
      flipObjectForBackhand = false;
      attackMoveSpeedMod = new NumVarStatMod(attackMoveModString,8.0f,10,VarStatModType.OverrideWithMods);
      finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString,12.0f,10,VarStatModType.OverrideWithMods);

      // One sound name per combo step, all set to the same clip.
      sfxNames = new string[maxComboCount];
      for(int i=0;i<maxComboCount;i++){
        sfxNames[i] = "RockThrowBasic";
      }
    }


    public override void PlayAnimation(int attackCount) {
        // Keyed on comboCounter rather than the attackCount argument: 1 plays backhand, 2
        // forehand, 3 kick, and any other value forehand.
        switch (comboCounter) {
          case 1:
            parent.anim.PlayDirectional(parent.BackhandAnimStr, givenStartTime:animStartTime);
            break;
          case 2:
            parent.anim.PlayDirectional(parent.ForehandAnimStr, givenStartTime:animStartTime);
            break;
          case 3:
            parent.anim.PlayDirectional(parent.KickAnimStr, givenStartTime:animStartTime);
            break;
          default:
            parent.anim.PlayDirectional(parent.ForehandAnimStr, givenStartTime:animStartTime);
            break;
        }
    }

    public override void ExecuteAttack() {
      parent.movement.EndMovement();

      HandleComboCount(comboCounter);
      HandleSelfTransition(comboCounter);
      CreateRockThrow();

      // On the first pass secondaryFired is false, so the execution time moves to 0.35 and
      // attackExecuted is cleared to fire a second rock later in the same swing. The second pass
      // resets the flag and the time back to 0.2.
      if (DoubleShot) {
        if (secondaryFired) {
          secondaryFired = false;
          animExecTime = normExecTime;
        }
        else {
          secondaryFired = true;
          animExecTime = empExecTime;
          attackExecuted = false;     
        }
      }
    }

    private void CreateRockThrow() {
        currentRT = this.ChaosInst<RockThrowProjectile>(attackPrefab, 
                                                          (Vector2)(parent.attackOriginTrans.position + (Vector3)inputVector * 0.25f));

        currentRT.parentObject = parent.gameObject;
        currentRT.parentEntity = parent;
        currentRT.moveVector = inputVector;
        currentRT.attackBox.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
        currentRT.attackBox.knockbackOverwriteVector = inputVector;
        // A calcComboCounter of zero uses sprite 1; every other value uses sprite 0.
        currentRT.SetSprite(calcComboCounter == 0 ? 1 : 0);
        currentRT.attackBox.transform.localScale = (calcScaleVector * scaleValue);
        
        DashAirBurstPool.Burst(currentRT.transform.position + (Vector3)inputVector, inputVector, false);
        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 3,currentRT.transform.position, overrides:null, localEulerAngles:Globals.GetRotationVector(inputVector));
    
        if (DoubleShot) {
            // Each rock of a double shot deals 60% damage, rounded up: 10 becomes 6, and 7 becomes
            // 5 (4.2 rounded up).
            currentRT.attackBox.atkInfo.damage = Mathf.CeilToInt(currentRT.attackBox.atkInfo.damage * empDmgModValue);
        }
    }
  }
}
