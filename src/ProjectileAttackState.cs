/*
 * Shared helpers for projectile skills. CreateProjectile instantiates a prefab with defaults taken
 * from the player and, by default, sets its attack info. FireProjectile then releases it to the
 * scene root with a direction and optional overrides.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ProjectileAttackState : SkillState
    {
        public ProjectileAttackState(string newName, FSM newFSM, Player newPlayer)
            : base(newName, newFSM, newPlayer)
        {
            isProjectileSkill = true;
        }
        // Given a string, get the prefab from the bundle for Projectiles
        public GameObject GetPrefabResource(string str)
        {
            // Builds a bundle path from the name, so "X" loads
            // Assets/Prefabs/Projectiles/X.prefab.
            return ChaosBundle.Get("Assets/Prefabs/Projectiles/" + str + ".prefab");
        }
        // Given a prefab, create the projectile at the target position and with the target quaternion
        public virtual Projectile CreateProjectile(GameObject prefab,
            Vector3? givenPosition = null, Quaternion? givenQuaternion = null,
            Transform parentTrans = null, bool setAtkInfo = true)
        {
            // Missing arguments fall back to the attack origin, no rotation and the player's
            // parent. The position is cast to Vector2, so any z value passed in is dropped.
            Projectile returnProj = this.ChaosInst<Projectile>(prefab,
                (Vector2)(givenPosition == null ? parent.attackOriginTrans.position : givenPosition.Value),
                givenQuaternion == null ? Quaternion.identity : givenQuaternion.Value,
                parentTrans == null ? parent.transform.parent : parentTrans);
            returnProj.parentObject = parent.gameObject;
            returnProj.parentEntity = parent;
            if (setAtkInfo)
                SetProjectileAtkInfo(returnProj);
            return returnProj;
        }
        public virtual void FireProjectile(Projectile projectile, Vector2 moveVector,
                    bool setKnockbackVector = true, float newMoveSpeed = 0, float newFlyTime = 0,
                    string audioString = "", bool setAtkInfo = false)
        {
            // Unparented before it moves, so the projectile no longer follows whatever held it.
            projectile.transform.SetParent(null);
            if (setAtkInfo)
                SetProjectileAtkInfo(projectile);
            projectile.moveVector = moveVector;
            if (setKnockbackVector)
                projectile.attackBox.knockbackOverwriteVector = moveVector;
            // Zero means keep the prefab's value, so a speed or fly time of exactly 0 cannot be
            // set through this method.
            if (newMoveSpeed != 0)
                projectile.moveSpeed = newMoveSpeed;
            if (newFlyTime != 0)
            {
                projectile.flyTime = newFlyTime;
                // Lifetime is twice the fly time, so 0.5 gives 1.
                projectile.lifeTime = newFlyTime * 2;
            }
            // Applied after the overrides so the new fly time is used.
            projectile.RefreshFlightTime(false);
            if (audioString != string.Empty)
                SoundManager.PlayAudioWithDistance(audioString, projectile.transform.position);
        }
        /// <summary>
        /// Takes the state's current level and ultimate flag, then recalculates damage from them.
        /// </summary>
        public virtual void SetProjectileAtkInfo(Projectile projectile)
        {
            projectile.attackBox.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            projectile.UpdateCalculatedDamage(true);
        }
    }
}
