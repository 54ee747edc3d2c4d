/*
 * Vacuum shot. A normal cast fires one VacuumShot one input vector beyond the attack origin, with
 * camera shake, dust and sound. Enemy floor collisions are disabled from entry until exit. The
 * ultimate instead fires a seven-shot wall, repeated for four waves. Each wave waits on a 0.125
 * delay stopwatch and replays the entry animation before the next, and dash cancel is checked on
 * every pass. No shot is spawned where the circle check returns false.
 */
using UnityEngine;

//Custom
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ShootVacuumShot : ProjectileAttackState
    {
        public static string staticID = "ShootVacuumShot";

        Vector2 spawnPosition;
        VacuumShot currentVS;

        bool ultFired;
        int ultWaveCount = 4;
        int ultWaveCounter;
        int ultShotCount = 7;
        float ultSpacing = 0.75f;

        Vector2 perpendVec;
        Vector2 tempOffset;

        ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.125f);

        public ShootVacuumShot(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            hasSignatureVariant = true;

            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);

            InitChargeSkillSettings(2, 0.125f, skillData, this);
        }

        public override void OnEnter()
        {
            if (isUltimate)
            {
                // The ultimate spends all charges and restarts wave counting before the base entry
                // runs.
                cooldownRef.chargeCount = 0;
                ultWaveCounter = 1;
                ultFired = false;
            }
            
            base.OnEnter();
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void ExecuteSkill()
        {
            spawnPosition = parent.attackOriginTrans.position;
            PlayShootEffects();

            if (isUltimate)
            {
                if (!ultFired)
                {
                    ultFired = true;

                    CreateVacuumWall();
                    delayStopwatch.IsRunning = true;
                }

                CancelToDash(false);

                if (ultWaveCounter < ultWaveCount)
                {
                    // Returning before base.ExecuteSkill keeps the state in its execute step
                    // between waves; the base call runs only after the fourth wave.
                    if (delayStopwatch.IsRunning)
                        return;

                    ultWaveCounter++;
                    // Clearing ultFired lets the next pass build the next wall.
                    ultFired = false;
                    parent.anim.PlayDirectional(OnEnterAnimStr, -1, animStartTime);
                    return;
                }
            }
            else
            {
                CreateVacuumShot(spawnPosition);
            }

            base.ExecuteSkill();
        }

        void CreateVacuumWall()
        {
            // With inputVector (1,0), the centre shot sits 0.25 ahead. Pairs at i = 1, 3 and 5
            // each step back 0.125 and sit 1.5, 3 and 4.5 to either side (perpendVec has length
            // 0.75), for 1+2*3 = 7 shots.
            perpendVec = Globals.GetPerpendicular(inputVector) * ultSpacing;
            spawnPosition += inputVector * 0.25f;

            CreateVacuumShot(spawnPosition);
            for (int i = 1; i < ultShotCount; i += 2)
            {
                spawnPosition -= inputVector * 0.125f;

                tempOffset = (i + 1) * perpendVec;
                CreateVacuumShot(spawnPosition + tempOffset);
                CreateVacuumShot(spawnPosition - tempOffset);
            }
        }
        void CreateVacuumShot(Vector2 givenPosition)
        {
            // A false check skips this shot only; the rest of the wall still spawns.
            if (!Globals.CheckCircle(givenPosition, 0.25f, ChaosCollisions.layerUpperWall))
                return;

            currentVS = (VacuumShot)CreateProjectile(VacuumShot.Prefab, (Vector3)(givenPosition + inputVector), Globals.GetRotationQuaternion(inputVector));
            currentVS.isEmpowered = IsEmpowered;
            FireProjectile(currentVS, inputVector);

            // Ultimate shots are sped up by 12.5% after being fired.
            if(isUltimate)
                currentVS.moveSpeed *= 1.125f;

            DashAirBurstPool.Burst(currentVS.transform.position, inputVector);
        }

        void PlayShootEffects()
        {
            CameraController.ShakeCamera(0.25f);

            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(15, Globals.GetRotationVector(-inputVector).z, 12f, -1f, 0.4f, parent.transform.position + (Vector3)inputVector * 0.5f);
            SoundManager.PlayAudioWithDistance("VacuumShot", spawnPosition, overridePitch: SoundManager.StandardPitchRange);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Restores the floor collisions disabled in OnEnter.
            parent.ToggleEnemyFloorCollisions(true);
        }
    }
}
