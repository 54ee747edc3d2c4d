/*
 * Throws flame slash projectiles along the aim. A normal cast fires one slash, mirrored whenever
 * parent.forehandAnimPlayed is false. An empowered cast fires two slashes offset half a unit
 * either side of the aim, only the first one mirrored, each with 25 percent longer fly time. The
 * constructor also enables self-transition, repeating and a two-charge setup.
 */
using UnityEngine;

public partial class Player : Entity {
  public class UseFlameSlash : ProjectileAttackState {

    // static
    public static string staticID = "UseFlameSlash";

    // data
    FlameSlash currentFS;

    // cache - local
    Vector2 spawnPosition, perpendVec;

    public UseFlameSlash(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      hasEmpowered = true;
      SetAnimTimes(0.25f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);
      allowSelfTransition = true;
      allowRepeating = true;
      InitChargeSkillSettings(2, 0.125f, skillData, this);
    }

    public override string OnEnterAnimStr { get { return IsEmpowered ? parent.PBAoEAnimStr : parent.NextHandAnimStr; } }

    public override void ExecuteSkill() {
      base.ExecuteSkill();
      spawnPosition = parent.attackOriginTrans.position;

      if (IsEmpowered) {
        // The 0.5 factor places the two empowered slashes half a perpendicular apart on each side
        // of the origin.
        perpendVec = Globals.GetPerpendicular(inputVector) * 0.5f;
        CreateFlameSlash(spawnPosition + perpendVec, true);
        CreateFlameSlash(spawnPosition - perpendVec);
      } else {
        CreateFlameSlash(spawnPosition, !parent.forehandAnimPlayed);
      }

    }

    void CreateFlameSlash(Vector2 givenPosition, bool flipX = false) {
      CameraController.ShakeCamera(0.4f);
      currentFS = (FlameSlash) CreateProjectile(FlameSlash.Prefab, givenPosition, Globals.GetRotationQuaternion(inputVector), setAtkInfo: true);
      // The empowered check runs per slash, so both empowered slashes get x1.25 fly time.
      if (IsEmpowered) {
        currentFS.flyTime *= 1.25f;
      }
      if (flipX) {
        // Mirroring sets the whole local scale to (-1, 1, 1), replacing whatever scale the prefab
        // had.
        currentFS.transform.localScale = new Vector3(-1, 1, 1);
      }
      FireProjectile(currentFS, inputVector);
    }
  }
}
