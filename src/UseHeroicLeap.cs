using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    /// <summary>
    /// Skillstate for dashing towards target, grabbing the first enemy hit, leaping into the air with it and slamming it down on landing.
    /// If no enemy is hit on the dash, the skill ends in a slide
    /// </summary>
    public class UseHeroicLeap : Player.SkillState
    {
        public static string staticID = "UseHeroicLeap";

        // Variables
        private bool finishedDashing;
        /// <summary>
        /// Base dash time; the empowered value (0.15) goes in through dashDurationMod in OnEnter.
        /// </summary>
        private float dashDuration = 0.0825f;
        private NumVarStatMod dashDurationMod;
        private GameObject currentAttackObj;
        private Attack currentAttack;
        private Entity targetEntity;
        private bool targetHit;
        private bool targetGrabbed;
        private bool targetReleased;
        private ThrownItem parentThrow;
        private bool hasJumped;
        private bool hasLanded;
        private ChaosQuickStopwatch jumpStopwatch = new ChaosQuickStopwatch(0.125f);
        private ChaosQuickStopwatch landingStopwatch = new ChaosQuickStopwatch(0.25f);
        private Vector3 preDashPos;
        private BoolVarStatMod airborneStatMod;
        private Transform spriteTrans;
        private TornadoKick currentTK;

        /// <summary>
        /// Constructor
        /// </summary>
        public UseHeroicLeap(FSM parentFSM, Player parentEnt)
            : base(staticID, parentFSM, parentEnt)
        {
            isMeleeSkill = true;
            isMovementSkill = true; 
            hasEmpowered = true;

            SetAnimTimes(0f, 0.2f, 0.3f, 1f, 1.1f, 1f);

            parentThrow = parent.throwScript;

            // dash stat mods
            dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods, false);

            // Keyed by skillID; the same mod marks both the player and a grabbed target as
            // airborne, and is removed again with Modify(..., false).
            airborneStatMod = new BoolVarStatMod(skillID, true, 3);
        }

        /// <summary>
        /// Entry logic for the skillstate
        /// </summary>
        public override void OnEnter()
        {
            BaseOnEnter();
            parent.movement.EndMovement();

            // anim and vectors
            inputVector = GetInputVector(true, true, true);
            // Start point for the wind trail drawn when the dash ends.
            preDashPos = parent.hurtBoxTransform.position;
            dashDurationMod.modValue = IsEmpowered ? 0.15f : 0.0825f;
            // Added on every enter and removed in OnExit, so each enter needs a matching exit or
            // the override stays on the stat.
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;
            parent.movement.dashVector = inputVector;
            parent.anim.PlayDirectional(parent.ForehandAnimStr, animStartTime);

            // effects
            SoundManager.PlayAudioWithDistance("VacuumShot", parent.transform.position, overridePitch: 0.85f);
            DashAirBurstPool.Burst(parent.attackOriginTrans.position, inputVector, true);

            // toggle coliders
            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);

            // attack
            CreateDashAttack();

            // This state object is reused across casts, so every phase flag must be reset here.
            spriteTrans = parent.spriteRenderer.transform;
            finishedDashing = false;
            targetHit = false;
            targetGrabbed = false;
            targetReleased = false;
            hasJumped = false;
            hasLanded = false;
        }

        /// <summary>
        /// Runs one phase per frame in this order: dash, slide if nothing was hit, jump delay,
        /// airborne, release, landing wait, exit.
        /// </summary>
        public override void Update()
        {
            // don't start logic until dash is complete
            if (finishedDashing == false) return;

            // end early if we didnt hit any enemies 
            if(targetHit == false)
            {
                // Nothing was grabbed during the dash, so the skill ends in a slide.
                fsm.ChangeState("PlayerSlide", false);
                return;
            }

            // jump if we have just hit target
            if(hasJumped == false)
            {
                // Empowered casts never start jumpStopwatch, so they jump on the first frame after
                // the hit.
                parent.anim.PlayDirectional(parent.ForehandAnimStr, animStartTime);
                if (jumpStopwatch.IsRunning)
                {
                    return;
                }
                hasJumped = true;
                InitJump();
                return;
            }

            // active hold
            if (hasLanded == false)
            {
                // The slam pose starts once the throw reports falling (isFallingThreshold 0.8).
                if(parentThrow.isFalling)
                {
                    parent.anim.PlayDirectional(parent.GSlamAnimStr, animStartTime);
                }
                return;
            }

            // active release
            if (targetReleased == false)
            {
                // Set before FinalHitEnemy so the landing hit runs once.
                targetReleased = true;
                FinalHitEnemy();
                return;
            }

            // exit 
            if (landingStopwatch.IsRunning)
            {
                return;
            }
            // Leaves only after the 0.25 s landing stopwatch has stopped.
            ExitToSkillOrRunOrIdle();
        }

        /// <summary>
        /// Fixed update logic for skillstate
        /// </summary>
        public override void FixedUpdate()
        {
            if (finishedDashing == false)
            {
                // check if we're done dashing
                if (parent.movement.DashToTarget())
                {
                    // SetHitTarget also sets finishedDashing, so a hit cuts the dash short.
                    finishedDashing = true;
                    PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").
                    Emit(preDashPos - (Vector3)inputVector, parent.hurtBoxTransform.position);
                }

                // move the position of the attack to the player so it has correct facing
                if (currentAttack != null)
                {
                    // Keeps the hitbox one input vector ahead of the attack origin on every
                    // physics step of the dash.
                    currentAttack.rigidbody2D.MovePosition((Vector2)parent.attackOriginTrans.position + inputVector);
                }
            }

            // pause enemy effect on fling
            if(hasLanded == false)
            {
                // Pins the grabbed target ahead of the player's sprite until landing;
                // MoveTargetEntity does nothing when no target is held.
                MoveTargetEntity((Vector2)spriteTrans.position + inputVector * odPauseValue);
            }
        }

        public override void OnExit()
        {
            // exit logic if the skillstate is ended early before the hold/release fling can complete
            if (hasLanded == false && targetHit == true)
            {
                OnLanding();
                if (targetReleased == false && targetEntity != null)
                {
                    MoveTargetEntity(parent.transform.position);
                }
            }

            base.OnExit();

            // reset variables
            ToggleObjects(true);
            parent.ToggleEnemyFloorCollisions(true);
            // Pairs with the AddMod in OnEnter.
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);

            CleanUpObjects();
            // Also runs when the leap never happened; removing a delegate that was never added has
            // no effect.
            parentThrow.onLandingEventHandlers -= OnLanding;
        }

        /// <summary>
        /// Delegate method for when the attack hits an enemy, we set the target as the hit enemy
        /// </summary>
        /// <param name="ent">Entity hit by the dash attack</param>
        private void SetHitTarget(Entity ent)
        {
            // Only the first non-destructible entity is taken; later collisions are ignored.
            if (targetHit || ent == null || ent is Destructible) return;  // only grab one enemy and don't grab destructibles 

            targetEntity = ent;
            targetEntity.ignorePrevHitStunDuration = true;
            targetHit = true;
            finishedDashing = true;
            // The hit ends the dash immediately.
            parent.movement.EndMovement();

            // hold target and deactivate attack
            targetGrabbed = targetEntity.health != null && targetEntity.health.ignoreGrab == false;
            if (targetGrabbed == true)
            {
                currentAttack.atkInfo.showDamageEffect = true;
            }
            else
            {
                targetEntity = null;
            }
            // Deactivated so no further collisions are raised; the object stays alive because
            // FinalHitEnemy still uses its attack info.
            currentAttackObj.SetActive(false);

            // start jump stopwatch
            if(IsEmpowered == false)
            {
                jumpStopwatch.IsRunning = true;
            }
        }

        /// <summary>
        /// Sets up the skillstate for jump throw
        /// </summary>
        private void InitJump()
        {
            CameraController.ShakeCamera(odPauseValue);
            parent.anim.PlayDirectional("Jump" + parent.facingDirection.ToString(), animStartTime);
            SoundManager.PlayAudioWithDistance("ThrowBoulder", parent.transform.position, overridePitch: 1f);

            // throw player
            parentThrow.useCalculatedValues = false;
            parentThrow.moveSpeed = 1f;
            parentThrow.baseFlightTime = odPauseValue;
            parentThrow.throwHeight = 5;
            parentThrow.isFallingThreshold = 0.8f;
            parentThrow.useLineCastPosition = true;
            parentThrow.ThrowToTargetVector((Vector2)parent.transform.position + inputVector);
            // Removed again in OnExit.
            parentThrow.onLandingEventHandlers += OnLanding;

            ToggleObjects(false);

            // create tornado object behind player
            CreateTornado(targetGrabbed ? targetEntity.hurtBoxTransform.gameObject : null);
        }

        /// <summary>
        /// Creates player's initial dash attack
        /// </summary>
        private void CreateDashAttack()
        {
            currentAttack = this.ChaosInst<Attack>(Attack.CirclePrefab, parentTransform: parent.attackOriginTrans);
            // Starts at level 3; FinalHitEnemy raises it to 4 for the landing hit.
            currentAttack.SetAttackInfo(parent.skillCategory, skillID, 3);
            currentAttack.entityCollisionEventHandlers += SetHitTarget;
            currentAttack.knockbackOverwriteVector = inputVector;

            currentAttackObj = currentAttack.gameObject;
            if (IsEmpowered == true)
            {
                // Empowered dash hitbox is 1.5 times the size.
                currentAttackObj.transform.localScale *= 1.5f;
            }
        }

        /// <summary>
        /// Delegate method coming from ThrownItem script. After parent has landed from the throw portion, we re-enable everything
        /// </summary>
        public void OnLanding()
        {
            // Also called from OnExit when the leap is cut short, so it must stay safe to run
            // before a real landing.
            hasLanded = true; 
            ToggleObjects(true);

            landingStopwatch.IsRunning = true;
            CameraController.ShakeCamera(odPauseValue);
        }

        /// <summary>
        /// Executes the logic on the attack after the player has landed
        /// </summary>
        private void FinalHitEnemy()
        {
            parent.anim.PlayDirectional(parent.GSlamAnimStr, animExecTime);

            if (targetGrabbed == true && targetEntity != null)
            {
                // increase damage of landing attack
                targetEntity.transform.position = parent.transform.position;
                currentAttack.ChangeAttackInfoLevel(4);
                currentAttack.atkInfo.knockbackVector = inputVector * currentAttack.atkInfo.knockbackMultiplier;
                targetEntity.ignorePrevHitStunDuration = true;

                if (Vector2.Distance(targetEntity.transform.position, parent.transform.position) < 4)
                {
                    targetEntity.health.TakeDamage(currentAttack.atkInfo);
                }
            }
        }

        /// <summary>
        /// Utility method for toggling extraneous things that need to be toggled in the skill
        /// </summary>
        /// <param name="status">True to restore, false to hide while airborne</param>
        public void ToggleObjects(bool status)
        {
            // False hides the player and grabbed target while airborne: airborne mod on, hurtbox
            // and floor contact off, sorting layer "UI". True restores all of it.
            parent.airborneStat.Modify(airborneStatMod, !status);
            parent.TogglePreventFallCollider(status);
            parent.spriteRenderer.sortingLayerName = status ? "Actor" : "UI";
            parent.hurtBoxObj.SetActive(status);
            parent.floorContact.SetActive(status);
            // Each part of the target is null-checked separately, since not every entity has all
            // of them.
            if(targetGrabbed && targetEntity != null)
            {
                targetEntity.airborneStat.Modify(airborneStatMod, !status);
                targetEntity.TogglePreventFallCollider(status);
                if (targetEntity.spriteRenderer != null)
                {
                    targetEntity.spriteRenderer.sortingLayerName = status ? "Actor" : "UI";
                }
                if (targetEntity.shadowSprite != null)
                {
                    targetEntity.shadowSprite.gameObject.SetActive(status);
                }
                if (targetEntity.hurtBoxTransform != null)
                {
                    targetEntity.hurtBoxTransform.gameObject.SetActive(status);
                }
                if (targetEntity.floorContact != null)
                {
                    targetEntity.floorContact.SetActive(status);
                }
            }
        }

        /// <summary>
        /// Creates the tornado behind player and a wind pillar, ignoring the grabbed target
        /// </summary>
        /// <param name="ignoreObj">Object the tornado should not hit</param>
        private void CreateTornado(GameObject ignoreObj)
        {
            currentTK = this.ChaosInst<TornadoKick>(TornadoKick.Prefab, parent.transform.position);
            currentTK.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            currentTK.hitDelay = 0.2f;
            currentTK.maxHitCount = 5;
            // Keeps the grabbed target on the ignore list even after the last hit.
            currentTK.clearIgnoreOnLastHit = false;
            if (ignoreObj != null)
            {
                // Ignored by the instance ID of the target's hurtbox object.
                currentTK.attackBox.ignoreTargetsList.Add(ignoreObj.GetInstanceID());
            }
            this.ChaosInst<GameObject>(TornadoKick.WindPillarPrefab, parent.transform.position);
        }

        /// <summary>
        /// Utility method for cleaning up the dash attack and the tornado
        /// </summary>
        private void CleanUpObjects()
        {
            currentAttack.entityCollisionEventHandlers -= SetHitTarget;
            if (currentAttackObj != null)
            {
                Object.Destroy(currentAttackObj);
            }
            // The tornado is stopped only when nothing was hit; after a grab it is left to run its
            // own course.
            if (targetHit == false && currentTK != null)
            {
                currentTK.StopTornado();
            }
        }

        /// <summary>
        /// Helper method for moving target using rigidbody position. Moves based on the given position
        /// </summary>
        /// <param name="givenPosition">Position to move the target to</param>
        private void MoveTargetEntity(Vector2 givenPosition)
        {
            // targetGrabbed is true only when health is set, so the health access here comes after
            // that check.
            if (targetGrabbed == false || targetEntity == null || targetEntity.health.IgnoreKnockback) return;
            targetEntity.rigidbody2D.MovePosition(givenPosition);
        }
    }
}
