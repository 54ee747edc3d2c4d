/*
 * Creates the Babylon Scales object at the player, gives it attack info, cooldown reduction and a
 * buff, then shakes the camera.
 */
using UnityEngine;

public partial class Player
{
    // UseBabylonScales
    public partial class UseBabylonScales : SkillState
    {
        public static string staticID = "UseBabylonScales";

        private void CreateBabylonScales()
        {
            currentBS = this.ChaosInst<BabylonScales>(BabylonScales.Prefab, parent.transform.position);
            currentBS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            // Empowered casts add 2 to the cooldown reduction; in PvP the buff lasts 1 second at
            // speed 0.5 instead of the skill-data duration and buffSpeed.
            currentBS.cdrValue = cdrValue + (IsEmpowered ? 2f : 0f);
            currentBS.buffDuration = GameController.pvpOn ? 1f : skillData.GetValue<float>("duration");
            currentBS.buffSpeed = GameController.pvpOn ? 0.5f : buffSpeed;
            CameraController.ShakeCamera(1f, false);
        }
    }
}
