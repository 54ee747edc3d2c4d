/*
 * Player skill state that surrounds the player with orbiting SwordStorm projectiles. On entry it
 * resets and forgets the swords from the previous cast, summons skillData "spawnCount" swords (two
 * more when empowered) evenly around the player's hurt box, and marks the skill as executed at
 * once. The swords track the hurt box and orbit at a fixed radius and speed.
 */
using Chaos;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonSwordStorm : SkillState
    {
        public static string staticID = "SummonSwordStorm";
        private SwordStorm currentSS;

        private Vector2 spawnVector;
        /// <summary>
        /// Persists across casts so a new cast can reset the swords still alive from the last one.
        /// </summary>
        private List<SwordStorm> summonedSwordsList = new List<SwordStorm>();

        /// <summary>
        /// Used both as the spawn offset and as the orbit radius, so each sword starts on its orbit
        /// path.
        /// </summary>
        private float orbitRadius = 1f;
        private float orbitSpeed = 5f;

        public SummonSwordStorm(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();

            // Null entries are skipped because a listed sword may already have been destroyed.
            foreach (var summonObj in summonedSwordsList)
            {
                if (summonObj != null)
                {
                    summonObj.ResetProjectile();
                }
            }

            summonedSwordsList.Clear();
            SummonSwords(skillData.GetValue<int>("spawnCount"));
            // Set here because OnEnter does all the work, with no separate execute timing.
            SkillExecuted = true;

            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, parent.hurtBoxTransform.position, ParticleEffectOverrides.Radius1p5);
            CameraController.ShakeCamera(0.3f);
        }

        public void SummonSwords(int summonCount)
        {
            // Empowered casts add two swords, so a spawnCount of 4 gives 6.
            if (IsEmpowered)
            {
                summonCount += 2;
            }

            SoundManager.PlayAudioWithDistance("IceFormQuick", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            SoundManager.PlayAudioWithDistance("IceDaggerBasic", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

            for (int i = 0; i < summonCount; i++)
            {
                // Each sword's offset comes from its index i out of summonCount, and the same
                // vector sets its rotation and starting orbit angle.
                spawnVector = Globals.GetCirclePositionVector(summonCount, i);
                currentSS = this.ChaosInst<SwordStorm>(SwordStorm.Prefab,
                    parent.hurtBoxTransform.position + (Vector3)(spawnVector * orbitRadius),
                    Globals.GetRotationQuaternion(spawnVector));

                // Swords attack at level 1 with the ultimate flag off, whatever the current cast's
                // level.
                currentSS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
                currentSS.parentObject = parent.gameObject;
                currentSS.parentEntity = parent;
                // The orbit follows the hurt box transform, so the swords move with the player.
                currentSS.trackTrans = parent.hurtBoxTransform;
                currentSS.movement.orbit = true;
                currentSS.movement.orbitRadius = orbitRadius;
                currentSS.movement.orbitSpeed = orbitSpeed;
                currentSS.movement.InitOrbitAngle(spawnVector);
                currentSS.isEmpowered = IsEmpowered;

                summonedSwordsList.Add(currentSS);
            }
        }
    }
}
