/*
 * Spawn helpers for the SummonMeteorStrike player skill: one sets up a moving wave of meteors and
 * one drops a single meteor strike. Both pass in the shared skill data, the current level, the
 * ultimate flag, the animation speed and the drop direction string.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public partial class SummonMeteorStrikeState : SkillState
    {
        public static string staticID = "SummonMeteorStrike";

        /// <summary>
        /// Builds a meteor wave that moves along inputVector; pool size and maximum wave count both
        /// equal ultSpawnCount, meteors are spaced 3 units apart, and no cast circle is shown.
        /// </summary>
        private void SummonMeteorWave(Vector2 givenPosition)
        {
            currentMW = this.ChaosInst<MeteorWave>(MeteorWave.Prefab, givenPosition);
            currentMW.SetSkillData(parent.skillCategory, skillID, currentLevel, isUltimate, false);
            currentMW.wavePoolSize = ultSpawnCount;
            currentMW.maxWaveCount = ultSpawnCount;
            currentMW.moveVector = inputVector;
            currentMW.spawnRate = ultSpawnRate;
            currentMW.spacing = 3f;
            currentMW.castSpeed = animSpeed;
            currentMW.useCastCircle = false;
            currentMW.dropString = dropDirectionStr;
        }

        /// <summary>
        /// Drops one meteor strike at the position, with its animation speed matched to the cast
        /// speed and its direction forced to dropDirectionStr.
        /// </summary>
        private void SummonMeteor(Vector2 givenPosition)
        {
            currentMS = this.ChaosInst<MeteorStrike>(MeteorStrike.Prefab, givenPosition);
            currentMS.attackBox.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentMS.anim.speed = animSpeed;
            currentMS.forceAnimDirection = dropDirectionStr;
        }
    }
}
