/*
 * Fires earth-cascade projectiles in two modes. Normally, a single ExecuteSkill call fires a
 * staggered row of projectileCount projectiles across the input direction. As an ultimate,
 * ExecuteSkill is called repeatedly, and a stopwatch started on the first call releases one
 * projectile per interval. Each tick re-reads input to steer targetVector and fires from a random
 * point across the spread, and base.ExecuteSkill runs once the stopwatch reports Done. OnEnter
 * must reset ultStarted, firstAnim and the aim before the ultimate begins.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class UseEarthCascade : ProjectileAttackState
    {
        // CLASS VARIABLES
        public static string staticID = "UseEarthCascade";

        private int projectileCount = 5;
        private float spawnSpacing = 0.25f, delayInterval = 0.0625f;
        private bool firstAnim;

        // ULTIMATE VARIABLES
        private int ultStopwatchID;
        private bool ultStarted;
        private Vector2 spawnPosition, targetVector, perpendVec;
        private EarthCascade currentEC;
        private int ultProjCount = 14;
        private float ultSpawnRange = 0.5f, ultSpreadRange = 0.5f;       

        // PROPERTIES
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.BackhandAnimStr;
            }
        }

        // CONSTRUCTOR
        public UseEarthCascade(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            hasSignatureVariant = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);
        }

        // METHODS
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered maps to skill level 2 and non-empowered to level 1.
            SetSkillLevel(IsEmpowered ? 2 : 1);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (isUltimate)
            {
                ultStarted = false;
                firstAnim = true;
                targetVector = inputVector;
                perpendVec = Globals.GetPerpendicular(targetVector, true) * ultSpreadRange;
            }
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {
                // This guard keeps later calls from restarting the stopwatch; ultStarted is
                // cleared again only in OnEnter.
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, delayInterval, ultProjCount);
                }

                switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        SetUltInput();

                        // The entry animation covers the first shot; each later shot replays the
                        // next-hand animation from animExecTime.
                        if (firstAnim)
                            firstAnim = false;
                        else
                            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        
                        // Lerp with a random factor picks a point between -perpendVec and
                        // +perpendVec, and perpendVec already carries the ultSpreadRange scale.
                        // Shots therefore scatter sideways around a point ultSpawnRange ahead of
                        // the attack origin.
                        spawnPosition = (Vector2)parent.attackOriginTrans.position + targetVector * ultSpawnRange + Vector2.Lerp(-perpendVec, perpendVec, Random.value);
                        CreateEarthCascade(spawnPosition, targetVector);
                        SoundManager.PlayAudioWithDistance("StandardThrow", spawnPosition);
                        break;
                    case StopwatchState.Done:
                        base.ExecuteSkill();
                        break;
                }

                // The dash cancel is checked on every ultimate call, including in the middle of
                // the volley.
                if (CancelToDash(false))
                    return;
            }
            else
            {
                base.ExecuteSkill();

                perpendVec = Globals.GetPerpendicular(inputVector, !parent.isFacingRight);
                // The row starts one unit ahead along inputVector, then shifts back along
                // perpendVec by spacing*count/2 = 0.25*5*0.5 = 0.625.
                spawnPosition = (Vector2)parent.attackOriginTrans.position + inputVector - perpendVec * spawnSpacing * projectileCount * 0.5f;

                // Projectile i sits i*0.25 along perpendVec and (5-i)*0.125 along inputVector,
                // with delay i*0.0625. For example, i=0 is 0.625 forward with no delay, and i=4 is
                // 1.0 across and 0.125 forward with delay 0.25. The result is a slanted line
                // released in a ripple.
                for (int i = 0; i < projectileCount; i++)
                    CreateEarthCascade(spawnPosition + i * spawnSpacing * perpendVec + (float)(projectileCount - i) * inputVector * 0.125f, inputVector, i * delayInterval);

                SoundManager.PlayAudioWithDistance("StandardThrow", spawnPosition);
            }            
        }

        private void SetUltInput()
        {
            inputVector = GetInputVector(false, true);

            if (inputVector != Vector2.zero)
            {
                // The aim turns gradually: each tick adds input scaled by 2.5*deltaTime and
                // renormalizes, so a sideways input bends the aim instead of snapping it.
                targetVector = (targetVector + inputVector * 2.5f * Time.deltaTime).normalized;
                parent.FaceTarget(targetVector + (Vector2)parent.transform.position);
                perpendVec = Globals.GetPerpendicular(targetVector, true) * ultSpreadRange;
                // This spawnPosition is replaced by the randomized one right after SetUltInput
                // returns.
                spawnPosition = (Vector2)parent.attackOriginTrans.position + targetVector * ultSpawnRange;
            }
        }

        private void CreateEarthCascade(Vector2 givenPosition, Vector2 givenVector, float givenDelay = 0f)
        {
            currentEC = (EarthCascade)CreateProjectile(EarthCascade.Prefab, givenPosition);
            FireProjectile(currentEC, givenVector);
            currentEC.SetReleaseVars(givenVector, givenDelay);

            // Ultimate cascades keep travelling after they hit something.
            if (isUltimate)
                currentEC.disableOnHit = false;
        }

    }
}
