/*
 * Earth shotgun. On entry the aim direction is captured and a hand animation plays. The blast
 * fires on the second Update rather than the first, after which the state only waits to exit. Each
 * blast sends eight pellets from the attack origin at fixed speed and fly time: two at fixed
 * spread either side of the aim line and six with random offsets. Self-transition is blocked on
 * entry and reopened once the animation passes selfCancelThreshold.
 */
using UnityEngine;

//Custom
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ShootEarthShotgun : ProjectileAttackState
    {
        public static string staticID = "ShootEarthShotgun";

        GameObject prefab;
        int shotCount = 3;
        float shotRange = 7f;
        float shotSpread = 2f;
        float shotDelay = 0.2f;
        float pelletSpeed = 30f;
        float pelletFlyTime = 0.2f;
        int pelletCount = 8;

        bool firstFrame;
        float selfCancelThreshold;
        Vector2 attackVector;
        bool shotGunFired;

        Vector2 pelletOffset;
        Projectile pellet;

        public ShootEarthShotgun(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            cancelThreshold = 0.3f;
            allowSelfTransition = true;

            selfCancelThreshold = 0.2f;
            prefab = GetPrefabResource("EarthPellet");

            InitChargeSkillSettings(shotCount, shotDelay, skillData, this);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Overrides the constructor's true so a recast cannot interrupt the shot until Update
            // reopens it at 0.2 of the animation.
            allowSelfTransition = false;
            SetRepeatLock(true);
            attackVector = GetInputVector(useAimVector: true, ignoreZero: true);
            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animStartTime);
            firstFrame = true;
            shotGunFired = false;
        }
        public override void Update()
        {
            // The entry frame is skipped, so the blast goes off one Update later.
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }

            UpdateRepeatLock();

            if(!shotGunFired)
            {
                shotGunFired = true;
                ShootShotgun();
                return;
            }

            if (!allowSelfTransition && parent.anim.AnimPlayed(selfCancelThreshold))
            {
                allowSelfTransition = true;
            }

            ExitToSkillOrRunOrIdle();
        }

        void ShootShotgun()
        {
            SoundManager.PlayAudio("ShotgunBlast");

            // With attackVector (1,0), the base offset is (7,0); the two fixed perpendicular
            // offsets of 2 give directions (7,-2) and (7,2) normalized, about 16 degrees either
            // side.
            pelletOffset = attackVector * shotRange;

            //Pellet 1
            FirePellet((pelletOffset + new Vector2(attackVector.y, -attackVector.x) * shotSpread).normalized);

            //Pellet 2
            FirePellet((pelletOffset + new Vector2(-attackVector.y, attackVector.x) * shotSpread).normalized);

            // Two fewer than pelletCount because both fixed pellets are already fired; each random
            // pellet's offset is up to 2 on each axis around the same base.
            for (int i = 0; i < pelletCount - 2; i++)
            {
                FirePellet((pelletOffset + new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shotSpread).normalized);
            }
        }

        private void FirePellet(Vector2 fireVector)
        {
            // The sprite is rotated to the aim direction while movement uses fireVector, so spread
            // pellets still face straight ahead.
            pellet = CreateProjectile(prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(attackVector));
            FireProjectile(pellet, fireVector, true, pelletSpeed, pelletFlyTime);
        }
    }
}
