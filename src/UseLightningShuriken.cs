/*
 * Fires one lightning shuriken projectile in the input direction and attaches aura and trail
 * particle effects that follow it. The skill holds three charges and may re-enter itself and
 * repeat. Empowerment switches the skill between level 1 and level 2.
 */
using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Shoots a spinning lightning shuriken in the input direction
    /// </summary>
    public class UseLightningShuriken : ProjectileAttackState
    {
        public static string staticID = "UseLightningShuriken";

        // Variables
        private static GameObject _lightningShurikenPrefab;
        private static GameObject LightningShurikenPrefab
        {
            // The prefab is loaded from the bundle on first access and cached in a static field,
            // so every instance shares one load.
            get { return _lightningShurikenPrefab ?? (_lightningShurikenPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/LightningShuriken.prefab")); }
        }
        private Projectile currentProj;
        private Vector2 spawnPosition;

        public UseLightningShuriken(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            // Allowing self transition and repeating lets the skill be cast again while it is
            // still active, using up its charges.
            allowSelfTransition = true;
            allowRepeating = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f, 0.8f, 1f);

            // Sets up three charges for the skill.
            InitChargeSkillSettings(3, 0f, skillData, this);
        }

        /// <summary>
        /// Overrides the base method in order to switch between the two leves of this skill
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered casts use level 2 and normal casts use level 1, kept in step whenever the
            // empowered status changes.
            currentLevel = IsEmpowered ? 2 : 1;
        }

        /// <summary>
        /// Overrider for skillstate execution
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The projectile spawns half an input vector ahead of the attack origin; for example,
            // an input of (1,0) places it 0.5 units to the right.
            spawnPosition = (Vector2)parent.attackOriginTrans.position + (inputVector * 0.5f);
            currentProj = CreateProjectile(LightningShurikenPrefab, spawnPosition);
            FireProjectile(currentProj, inputVector);

            // effects
            ParticleEffect auraEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
            auraEffect.reqFollowTrans = true;
            // The aura lasts 7 seconds and the trail 12 seconds, and both follow the projectile's
            // transform.
            auraEffect.Play(playTime: 7, followTransform: currentProj.transform,
                    overrides: LightningAuraEffect.SmallAuraOverride);

            ParticleEffect trailEffect = PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail");
            trailEffect.followTransform = currentProj.transform;
            trailEffect.reqFollowTrans = true;
            trailEffect.Play(playTime: 12, overrides: new ParticleSystemOverride()
                {
                    startRotation = Globals.GetRotationVector(inputVector).z + -90,
                    startLifetime = 0.12f,
                });
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, spawnPosition);

            SoundManager.PlayAudioWithDistance("TeleStrike", spawnPosition, overridePitch: 1.3f);
            SoundManager.PlayAudioWithDistance("StandardThrow", spawnPosition, overridePitch: 1f);
            CameraController.ShakeCamera(0.125f);
        }
    }
}
