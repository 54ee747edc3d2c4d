/*
 * Defines the player's water and wind skill states. The player's FSM drives each one through
 * OnEnter, then a per-frame Update, ExecuteSkill or FixedUpdate, then OnExit. Most states spawn
 * attack prefabs or pooled effects near the player along inputVector, tagging them with
 * skillCategory, skillID and an index passed to SetAttackInfo or SetSkillData. Per-use flags are
 * reset in OnEnter, and coroutines started on the parent poll a flag that OnExit sets so they stop
 * early. IsEmpowered selects the stronger variants, which change spawn counts, speeds, ricochets,
 * shields or durations.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    #region StateClass Definitions

    #region Charge States

    public partial class UseWaterBall : ProjectileChargeAttackState
    {
        public static new string staticID = "UseWaterBall";

        /// <summary>
        /// Starts audioStopwatch, which later scales the charge sound, then keeps the base
        /// projectile as a WaterBallProjectile. It seeds that projectile's charge range so
        /// AddProjectileCharge counts up from minCharge.
        /// </summary>
        public override Projectile CreateHoldProjectile()
        {
            audioStopwatch.IsRunning = true;
            currentWB = (WaterBallProjectile)base.CreateHoldProjectile();

            currentWB.currentCharge = minCharge;
            currentWB.maxCharge = maxCharge;

            return currentWB;
        }

        /// <summary>
        /// Only acts while a held ball exists. Once fully charged, it keeps one looping source on
        /// the ball through PlayIfNotPlaying. Before that, it fires a fresh positional clip on
        /// every call.
        /// </summary>
        public override void PlayChargeEffects()
        {
            if (currentWB != null)
            {
                if (fullyCharged)
                {
                    chargeAudioSource = SoundManager.PlayIfNotPlaying
                    (
                        fullyCharged ? fullChargeAudioID : chargeAudioID,
                        chargeAudioSource,
                        currentWB.transform,
                        false, -1
                    );
                }
                else
                {
                    // The argument after 24 grows with the stopwatch's progress p as (p + 0.25) *
                    // 0.15. It is 0.0375 at p = 0, 0.1125 at p = 0.5 and 0.1875 at p = 1.
                    SoundManager.PlayAudioWithDistance(chargeAudioID, currentWB.transform.position, null, 24,
                        (audioStopwatch.TimePercentage + 0.25f) * 0.15f, 1.25f, false);
                }
            }
        }

        /// <summary>
        /// Adds one charge per call to the held ball. This code does not compare the count with
        /// maxCharge.
        /// </summary>
        public override void AddProjectileCharge()
        {
            if (currentWB != null)
            {
                currentWB.currentCharge++;
            }
        }
    }

    #endregion Charge
    #region Move

    /// <summary>
    /// Summons three water blasts in a fan in front of the player, then kicks and detonates them
    /// together. When empowered, it also places a larger central blast and grants a temporary
    /// shield bonus.
    /// </summary>
    public class UseWaterBlast : SkillState
    {
        public static new string staticID = "UseWaterBlast";

        private const int blastCount = 3;

        public NumVarStatMod attackMoveSpeedMod;

        /// <summary>
        /// Holds whichever blast CreateWaterBlast built last. The per-slot references live in
        /// waterBlasts and empoweredWB.
        /// </summary>
        private WaterBlast currentWB;
        private Vector2 attackVec;
        private Vector2 perpendVec;
        /// <summary>
        /// spawnVectors and waterBlasts are indexed together: slot i's blast is spawned along
        /// spawnVectors[i].
        /// </summary>
        private Vector2[] spawnVectors = new Vector2[blastCount];
        private WaterBlast[] waterBlasts = new WaterBlast[blastCount];
        /// <summary>
        /// Set by the summon coroutine when it finishes, and by a dash cancel or OnExit. The
        /// coroutine checks it before each spawn, so setting it early stops further summons.
        /// </summary>
        private bool summonComplete;

        private bool kickStarted;

        private Vector2 currentPosition;

        private WaterBlast empoweredWB;

        /// <summary>
        /// The shield value before the empowered bonus, so ResetShieldValue can take the bonus back
        /// once. shieldValueReset makes that happen at most once per use.
        /// </summary>
        private int shieldOriginalValue;
        private bool shieldValueReset;

        private const float summonRange = 2.75f;
        /// <summary>
        /// Scales the aim direction before it is combined with the perpendicular, so the outer
        /// blasts lean toward the aim. With a unit aim and an equal-length perpendicular, they sit
        /// about 34° either side of it.
        /// </summary>
        private const float inputWeight = 1.5f;

        private WaitForSeconds waitForSummonDelay = new WaitForSeconds(0.0625f);
        private float spawnRange = 0.875f;
        private int shieldIncrease = 50;

        public UseWaterBlast(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.8f, 0.9f);

            attackMoveSpeedMod = new NumVarStatMod(staticID , 12, 10, VarStatModType.OverrideWithMods, false , false);
        }

        public override string OnEnterAnimStr => parent.ForehandAnimStr;
        public override void OnEnter()
        {
            base.OnEnter();

            // attackVec is fixed at entry. The coroutine later builds the outer spawn directions
            // from it, while the middle blast uses the inputVector current at that time.
            attackVec = inputVector;
            parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);

            summonComplete = false;
            kickStarted = false;

            if (IsEmpowered)
            {
                // The empowered blast sits 0.25 units ahead of the attack origin at 1.25 times its
                // normal scale. It is created at once, before any of the fan blasts.
                empoweredWB = CreateWaterBlast(parent.attackOriginTrans.position + (Vector3)inputVector * 0.25f, inputVector);
                empoweredWB.transform.localScale *= 1.25f;

                shieldOriginalValue = parent.health.CurrentShieldValue;
                // The bonus adds 50 to the current shield. For example, 20 becomes 70.
                parent.health.CurrentShieldValue += shieldIncrease;
                shieldValueReset = false;
            }

            parent.StartCoroutine(SummonWaterBlasts());
        }

        public override void ExecuteSkill()
        {
            // A dash cancel marks summoning complete so the coroutine spawns nothing further.
            if (CancelToDash(false))
            {
                summonComplete = true;
                return;
            }

            // Phase one waits for summoning to finish. Phase two starts the kick once and moves
            // along the current input. Phase three runs after the kick reaches animExecTime and
            // detonates every blast that exists.
            if (!kickStarted)
            {
                if (!summonComplete)
                {
                    return;
                }

                kickStarted = true;
                parent.anim.PlayDirectional(parent.KickAnimStr);
                parent.movement.moveVector = inputVector;
                parent.movement.MoveToMoveVector(0, false);
                return;
            }

            if (parent.anim.AnimPlayed(animExecTime))
            {
                if (IsEmpowered)
                { 
                    if (empoweredWB != null)
                    {
                        empoweredWB.Blast();
                        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(8 , empoweredWB.transform.position , WaterDropEmitter.LargeWaterExplosionOverride);
                    }
                }

                // Slots can be null when summoning was cut short, so each slot is checked before
                // Blast and the droplet burst.
                for (int i = 0; i < blastCount; i++)
                {
                    if (waterBlasts[i] != null)
                    {
                        waterBlasts[i].Blast();
                        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(8, waterBlasts[i].transform.position, WaterDropEmitter.LargeWaterExplosionOverride);
                    }
                }

                CameraController.ShakeCamera(odPauseValue);
                base.ExecuteSkill();

                // The empowered shield bonus ends at detonation, not when the state exits.
                ResetShieldValue();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.movement.moveSpeedStat.RemoveMod(attackMoveSpeedMod);
            // Stops the summon coroutine at its next check. Any blast still in a slot is
            // dissipated, and the empowered one too.
            summonComplete = true;

            for (int i = 0; i < blastCount; i++)
            {
                if (waterBlasts[i] != null)
                {
                    waterBlasts[i].Dissipate();
                }
            }

            if (IsEmpowered && empoweredWB != null)
            {
                empoweredWB.Dissipate();
            }

            // When the next state's name contains "Hurt" or "Dead", the shield is not reset here.
            // In that case the bonus is taken back only if ExecuteSkill already reset it.
            if (!fsm.nextStateName.Contains("Hurt") && !fsm.nextStateName.Contains("Dead"))
            {
                ResetShieldValue();
            }
        }

        /// <summary>
        /// Does nothing unless empowered and not yet reset. It only lowers the shield to the stored
        /// value and never raises it. With an original of 20: a shield of 70 or 40 drops to 20,
        /// while 10 stays 10.
        /// </summary>
        private void ResetShieldValue()
        {
            if (!IsEmpowered || shieldValueReset)
            {
                return;
            }
            
            shieldValueReset = true;

            if (parent.health.CurrentShieldValue > shieldOriginalValue)
            {
                parent.health.CurrentShieldValue = shieldOriginalValue;
            }
        }

        /// <summary>
        /// Waits 0.0625 s before the first spawn and again after each one, so the three blasts
        /// appear 0.0625 s apart. The whole sequence takes about 0.25 s before summoning completes
        /// and the camera shakes.
        /// </summary>
        private IEnumerator SummonWaterBlasts()
        {
            yield return waitForSummonDelay;

            perpendVec = Globals.GetPerpendicular(attackVec , true);
            attackVec *= inputWeight;

            // Facing left mirrors the order of the outer directions, so slot 0 and slot 2 swap
            // sides. The middle slot is the same either way.
            switch(parent.facingDirection)
            {
                case FacingDirection.Left:
                {
                    spawnVectors[0] = (attackVec + perpendVec).normalized;
                    spawnVectors[1] = inputVector;
                    spawnVectors[2] = (attackVec - perpendVec).normalized;
                    break;
                }

                default:
                {
                    spawnVectors[0] = (attackVec - perpendVec).normalized;
                    spawnVectors[1] = inputVector;
                    spawnVectors[2] = (attackVec + perpendVec).normalized;
                    break;
                }
            }

            // All three blasts are placed 2.75 units from the attack origin as it stood when this
            // line ran, each along its own spawn vector.
            currentPosition = parent.attackOriginTrans.position;

            for (int i = 0; i < blastCount; i++)
            {
                if (summonComplete)
                {
                    yield break;
                }

                waterBlasts[i] = CreateWaterBlast(currentPosition + spawnVectors[i] * summonRange, spawnVectors[i]);
                yield return waitForSummonDelay;
            }

            summonComplete = true;
            CameraController.ShakeCamera(0.3f);
        }

        /// <summary>
        /// Instantiates a blast rotated to face givenVector and sets its attack info to index 1.
        /// Overwriting its knockback with givenVector makes a hit push along that blast's spawn
        /// direction. The blast is given blastSkillLevel 2, and ten droplets burst at its spot.
        /// </summary>
        private WaterBlast CreateWaterBlast(Vector2 givenPosition, Vector2 givenVector)
        {
            currentWB = ChaosInst<WaterBlast>(WaterBlast.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
            currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentWB.attack.knockbackOverwriteVector = givenVector;
            currentWB.blastSkillLevel = 2;

            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(10, givenPosition, WaterDropEmitter.MedWaterExplosionOverride);

            return currentWB;
        }
    }

    /// <summary>
    /// Fires a ricocheting water projectile at enemies. The state may re-enter itself and repeat,
    /// so the shot can be chained.
    /// </summary>
    public class UseWaterBounce : ProjectileAttackState
    {
        public static new string staticID = "UseWaterBounce";
        private WaterBounceProjectile currentWB;

        public UseWaterBounce(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            allowSelfTransition = true;
            allowRepeating = true;
            hasEmpowered = true;

            SetAnimTimes(0.22f, 0.2f, 0.3f, 0.4f, 0.8f);

            InitChargeSkillSettings(5, 0, skillData, this);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The camera shakes only on the first shot of a chain, not when the state re-enters
            // from itself.
            if (parent.fsm.previousStateName != staticID)
            {
                CameraController.ShakeCamera(0.3f);
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            SoundManager.PlayAudioWithDistance
            (
                "AquaPrisonImpact",
                parent.transform.position,
                null
            );

            currentWB = (WaterBounceProjectile)CreateProjectile(WaterBounceProjectile.Prefab);
            currentWB.targetGroup = GameController.enemies;
            // Empowered shots travel at 24 and ricochet 8 times; normal shots travel at 20 and
            // ricochet 6 times.
            if (IsEmpowered)
            {
                currentWB.moveSpeed = 24f;
                currentWB.ricochetAmount = 8;
            }
            else
            {
                currentWB.moveSpeed = 20f;
                currentWB.ricochetAmount = 6;
            }

            FireProjectile(currentWB, inputVector, true);

            // Droplets burst 0.4 units ahead of the attack origin, and the hit flash plays 0.66
            // units ahead, rotated to the aim.
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, parent.attackOriginTrans.position + (Vector3)inputVector * 0.4f , WaterDropEmitter.MedWaterExplosionOverride);

            PoolManager.GetPoolItem<ParticleEffect>("WaterHitSmallEffect").Emit
            (
                1,
                parent.attackOriginTrans.position + (Vector3)inputVector * 0.66f,
                null,
                Globals.GetRotationVector(inputVector)
            );
        }
    }

    /// <summary>
    /// Configures the shared summon state to spawn WaterMinion prefabs, with maxSummonCount set to
    /// 2 and the area animation.
    /// </summary>
    public class UseWaterMinion : BaseSummonState
    {
        public static new string staticID = "UseWaterMinion";

        public UseWaterMinion(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            isMeleeSkill = true;
            minionPrefab = WaterMinion.Prefab;
            maxSummonCount = 2;
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;
    }

    /// <summary>
    /// Leaps upward, throws a vortex bomb at the target, dives onto the target during the fall, and
    /// slams down a water bomb on landing. When empowered, four smaller bombs are also thrown in a
    /// ring around the target.
    /// </summary>
    public class UseWaterSlam : BaseJumpState
    {
        public static new string staticID = "UseWaterSlam";

        /// <summary>
        /// jumpRange is 0 for the base jump; this value is used only to find the landing target.
        /// </summary>
        private float jumpRangeActual = 6;

        private bool fallAnimPlayed;

        /// <summary>
        /// attackQueued is raised by OnLanding and spans two Update frames. attackFirstFrame
        /// separates the first of these, which starts the slam animation, from the second, which
        /// spawns the bombs.
        /// </summary>
        private bool attackQueued;
        private bool attackFirstFrame;

        private AquaVortexBomb currentAV;

        private WaterBomb currentWB;
        private Vector2 targetPosition;

        private string fallAnimName = "Fall";

        private int empSpawnCount = 4;
        private float empSpawnRange = 2.5f;

        private float secondaryScale = 0.75f;

        public UseWaterSlam(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isMeleeSkill = true;
            hasEmpowered = true;

            SetAnimTimes(0, 0.2f, 0.3f, 0.6f, 0.8f);

            jumpRange = 0;
            jumpTime = 0.875f;
            jumpHeight = 4.25f;
            jumpBalance = 0.5f;

            landingDelay = 0.35f;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional(parent.KickAnimStr, -1, 1);

            startPosition = parent.transform.position;
            SoundManager.PlayAudioWithDistance
            (
                "StandardJump",
                startPosition,
                null,
                24, -1,
                SoundManager.StandardPitchRange
            );

            attackQueued = false;
            attackFirstFrame = true;

            fallAnimPlayed = false;
            // Casts up to 6 units along the input against walls and then steps 0.5 units back
            // toward the player, so the landing point stays off the wall.
            targetPosition = Globals.GetLinecastVector(startPosition, startPosition + inputVector * jumpRangeActual, ChaosCollisions.layerAllWall) - inputVector * 0.5f;

            ThrowVortexBomb(targetPosition);

            CameraController.ShakeCamera(0.2f);
        }

        public override void Update()
        {
            if (!hasLanded)
            {
                // When the rise turns into a fall, the throw is rebuilt once as a 0.125 s arc at
                // half height toward targetPosition. This turns the descent into a quick dive onto
                // the target.
                if (!fallAnimPlayed && parentThrow.isFalling)
                {
                    fallAnimPlayed = true;
                    // The animation name is "Fall" joined with the facing enum's name, for example
                    // "FallLeft".
                    parent.anim.PlayDirectional(fallAnimName + parent.facingDirection, -1, 1);
                    SetThrowValues(0.125f, jumpHeight * 0.5f);
                    parentThrow.ThrowToTargetVector(targetPosition);
                }
            }
            else
            {
                if (attackQueued)
                {
                    if (attackFirstFrame)
                    {
                        attackFirstFrame = false;
                        parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);
                    }
                    else
                    {
                        attackQueued = false;
                        DropWaterBomb();
                        if (IsEmpowered)
                        {
                            for (int i = 0; i < empSpawnCount; i++)
                            {
                                // Each of the four bombs lands 2.5 units from targetPosition, at
                                // point i of a four-point circle rotated by inputVector.
                                ThrowWaterBomb(targetPosition + Globals.GetRotatedCircleVector(empSpawnCount, i, inputVector) * empSpawnRange);
                            }
                        }

                        CameraController.ShakeCamera(1);
                    }

                    // Returning here skips base.Update on both slam frames.
                    return;
                }
                else if (landingStopwatch.IsRunning && parent.anim.AnimPlayed(cancelThreshold))
                {
                    // While the landing stopwatch runs and the animation is past cancelThreshold,
                    // the slam restarts at cancelThreshold on each such frame.
                    parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, cancelThreshold);
                }
                base.Update();
            }
        }

        /// <summary>
        /// Queues the two-frame slam for the next Updates and removes the airborne modifier.
        /// </summary>
        public override void OnLanding()
        {
            base.OnLanding();
            attackQueued = true;
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
        }

        private void SetThrowValues(float givenTime, float givenHeight)
        {
            parentThrow.baseFlightTime = givenTime;
            parentThrow.throwHeight = givenHeight;
        }

        /// <summary>
        /// The vortex bomb uses attack index 1 and reaches the target in 0.3 s at height 2.
        /// </summary>
        private void ThrowVortexBomb(Vector2 givenLocation)
        {
            currentAV = ChaosInst<AquaVortexBomb>(AquaVortexBomb.Prefab, parent.transform.position);
            currentAV.SetSkillData(parent.skillCategory, skillID, 1);
            currentAV.baseFlightTime = 0.3f;
            currentAV.throwHeight = 2f;
            currentAV.ThrowToTargetVector(givenLocation);
        }

        /// <summary>
        /// Secondary bombs use attack index 3 and are thrown from the player's position over 0.625
        /// s at height 4. They are scaled to 0.75, with a blast scale to match, and draw no cast
        /// circle.
        /// </summary>
        private void ThrowWaterBomb(Vector2 givenLocation)
        {
            currentWB = ChaosInst<WaterBomb>(WaterBomb.Prefab, parent.transform.position);
            currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 3);
            currentWB.initiateOnStart = true;
            currentWB.baseFlightTime = 0.625f;
            currentWB.throwHeight = 4;
            currentWB.useCastCircle = false;
            currentWB.transform.localScale *= secondaryScale;
            currentWB.blastScale = secondaryScale;
            currentWB.ThrowToTargetVector(givenLocation);
        }

        /// <summary>
        /// The main bomb uses attack index 2. Its flight time of 0 sets it off where the player
        /// stands.
        /// </summary>
        private void DropWaterBomb()
        {
            currentWB = ChaosInst<WaterBomb>(WaterBomb.Prefab, parent.transform.position);
            currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentWB.initiateOnStart = true;
            currentWB.baseFlightTime = 0;
        }
    }

    /// <summary>
    /// Raises a wall of five waves across the aim direction a short way in front of the player,
    /// once per use.
    /// </summary>
    public class UseWaterWall : SkillState
    {
        public static new string staticID = "UseWaterWall";

        private Vector2 directionalVector;

        private float spawnDistance = 1.75f;
        private float spacing = 0.75f;
        private int waveCount = 5;
        private float duration = 3.5f;

        private bool spawned;

        public UseWaterWall(FSM parentFSM, Player parentEntity) : base (staticID , parentFSM , parentEntity)
        {
            isWaveSkill = true;

            animStartTime = 0.15f;
            animExecTime = 0.3f;
            cancelThreshold = 0.5f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            inputVector = GetInputVector(true, true, true);
            parent.anim.PlayDirectional(parent.isFacingRight ? parent.ForehandAnimStr : parent.BackhandAnimStr , -1 , animStartTime);

            // Rotates the input 90° counterclockwise. For example, input (1, 0) gives (0, 1),
            // which is the line the waves are laid along.
            directionalVector = new Vector2(-inputVector.y, inputVector.x);
            spawned = false;
        }

        public override void Update()
        {
            // spawned makes the wall appear only once, on the first Update that reaches
            // animExecTime.
            if (!spawned && parent.anim.AnimPlayed(animExecTime))
            {
                spawned = true;

                // The spawn point is 1.75 units ahead, moved back floor(5 * 0.5) = 2 spacings, or
                // 1.5 units, along directionalVector. Five waves 0.75 apart from that point reach
                // +1.5, centring them on the aim.
                WaterWall currentWW = GameObject.Instantiate
                (
                    WaterWall.Prefab,
                    (Vector2)parent.attackOriginTrans.position + inputVector * spawnDistance - directionalVector * Mathf.FloorToInt(waveCount * 0.5f) * spacing,
                    Quaternion.identity,
                    null
                ).GetComponent<WaterWall>();
                
                currentWW.parentObject = parent.gameObject;

                currentWW.SetSkillData(parent.skillCategory, skillID);
                currentWW.wavePoolSize = waveCount;
                currentWW.maxWaveCount = waveCount;
                currentWW.spacing = spacing;
                currentWW.moveVector = directionalVector;
                currentWW.givenNormalVector = inputVector;
                currentWW.destroyDelay = duration;

                // Returning here skips ExitToSkillOrRunOrIdle on the spawn frame; every other
                // frame calls it.
                return;
            }

            ExitToSkillOrRunOrIdle();
        }
    }

    public partial class UseWhirlwind : SkillState
    {
        /// <summary>
        /// Spins the player along the input for a fixed number of hit intervals with a circular
        /// attack attached. It then hands off to PlayerSlide and can be cancelled into other skills
        /// near the end.
        /// </summary>
        public static new string staticID = "UseWhirlwind";

        private float duration = 1.0f;
        private int hitStopwatchID = -1;
        /// <summary>
        /// Together with duration, this sets the interval length. With a duration of 1, hitDelay is
        /// 1 / 8 = 0.125 s.
        /// </summary>
        private int maxHitCount = 8;
        /// <summary>
        /// Cancelling into skills is allowed once the remaining intervals are no more than a
        /// quarter of maxHitCount: 2 of 8.
        /// </summary>
        private float intervalThreshold = 0.25f;
        private float moveSpeedOverride = 14;

        public UseWhirlwind(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMeleeSkill = true;
            isMovementSkill = true;
            hasEmpowered = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f);

            durationTimer = new ChaosQuickStopwatch(duration);

            InitSkillSettings();
        }

        private bool onExitCalled;
        private ChaosQuickStopwatch durationTimer;
        private float hitDelay;
        private bool intervalThresholdHit;
        private bool movementDone;

        private NumVarStatMod moveSpeedMod;

        private GameObject currentAttackObj;
        private Attack currentAttack;

        private ParticleEffect vortexEffect0 , vortexEffect1 , vortexEffect2;
        private ParticleEffect twirlEffect0, twirlEffect1;
        private AudioSource spinAudio;

        /// <summary>
        /// The three effect overrides are static and built lazily on first read, so every instance
        /// shares one object for each.
        /// </summary>
        private static ParticleSystemOverride _vortexOverride;
        public static ParticleSystemOverride VortexOverride
        {
            get
            {
                if (_vortexOverride == null)
                {
                    _vortexOverride = new ParticleSystemOverride
                    {
                        sortingLayer = "Trail",
                        startLifetime = 0.66f,
                        startColor = new Color(1, 1, 1, odPauseValue)
                    };
                }

                return _vortexOverride;
            }
        }

        private static ParticleSystemOverride _vortexOverrideBG;
        public static ParticleSystemOverride VortexOverrideBG
        {
            get
            {
                if (_vortexOverrideBG == null)
                {
                    _vortexOverrideBG = new ParticleSystemOverride
                    {
                        sortingLayer = "Trail",
                        startLifetime = odPauseValue,
                        startColor = new Color(1, 1, 1, 0.25f)
                    };
                }

                return _vortexOverrideBG;
            }
        }

        private static ParticleSystemOverride _vortexOverrideBGWorld;
        public static ParticleSystemOverride VortexOverrideBGWorld
        {
            get
            {
                if (_vortexOverrideBGWorld == null)
                {
                    _vortexOverrideBGWorld = new ParticleSystemOverride
                    {
                        sortingLayer = "Trail",
                        startLifetime = odPauseValue,
                        startColor = new Color(1, 1, 1, 0.15f),
                        simulationSpace = ParticleSystemSimulationSpace.World
                    };
                }

                return _vortexOverrideBGWorld;
            }
        }

        /// <summary>
        /// Rebuilds duration and moveSpeedMod after any change to the empowered state, so the next
        /// OnEnter uses the matching values.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            InitSkillSettings();
        }

        private void InitSkillSettings()
        {
            if (IsEmpowered)
            {
                duration = odPauseValue;
                // The empowered speed override is 14 * 1.1 = 15.4, against 14 when normal.
                moveSpeedMod = new NumVarStatMod(skillID, moveSpeedOverride * 1.1f, 10, VarStatModType.Override, false, false);
            }
            else
            {
                duration = 1;
                moveSpeedMod = new NumVarStatMod(skillID, moveSpeedOverride, 10, VarStatModType.Override, false, false);
            }
        }

        private IEnumerator PlayDelayedAirVortex()
        {
            while (true)
            {
                if (onExitCalled)
                {
                    yield break;
                }

                // The air vortex waits until the sprite has shrunk below 0.2 on x. Leaving the state
                // first ends the wait without playing anything.
                if (parent.spriteRenderer.transform.localScale.x < 0.2f)
                {
                    break;
                }

                yield return null;
            }

            // These two effects are placed at the attack origin's position at this moment and are
            // given no follow transform, unlike vortexEffect0.
            vortexEffect1 = PoolManager.GetPoolItem<ParticleEffect>("AirVortex");
            vortexEffect1.Play(7, parent.attackOriginTrans.position, VortexOverride, null, null);

            vortexEffect2 = PoolManager.GetPoolItem<ParticleEffect>("AirVortexAreaSmall");
            vortexEffect2.Play(5, parent.attackOriginTrans.position, ParticleEffectOverrides.StartLifeTime0p25, null, null);
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            onExitCalled = false;
            intervalThresholdHit = false;
            // The interval stopwatch runs maxHitCount intervals of hitDelay each. Its ID is later
            // passed to CheckInterval and GetRemainingIntervals.
            hitDelay = duration / maxHitCount;
            hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
            movementDone = false;
            durationTimer.SetDelay(duration, false , false);
            durationTimer.IsRunning = true;
            inputVector = GetInputVector(true, false, true);
            parent.movement.dashVector = inputVector;

            // Leftward input plays the reversed spin clip.
            if (inputVector.x < 0)
            {
                parent.anim.Play("SpinReverse", -1, 0);
            }
            else
            {
                parent.anim.Play("Spin", -1, 0);
            }
            // Floor collisions with enemies are turned off for the spin and turned back on in
            // OnExit.
            parent.ToggleEnemyFloorCollisions(false);
            

            parent.movement.moveVector = inputVector;
            parent.movement.moveSpeedStat.AddMod(moveSpeedMod);

            // The hit circle is parented to the attack origin and given a radius of 3. It uses
            // attack index 2 when empowered and 1 otherwise.
            currentAttackObj = GameObject.Instantiate
            (
                Attack.CirclePrefab,
                parent.transform.position,
                Quaternion.identity,
                parent.attackOriginTrans
            );

            currentAttack = currentAttackObj.GetComponent<Attack>();
            currentAttack.SetAttackInfo(parent.skillCategory, skillID, IsEmpowered ? 2 : 1);
            (currentAttack.collider as CircleCollider2D).radius = 3;

            vortexEffect0 = PoolManager.GetPoolItem<ParticleEffect>("AirVortex");
            vortexEffect0.reqFollowTrans = true;
            vortexEffect0.Play(24, parent.attackOriginTrans.position, VortexOverrideBG, null, parent.attackOriginTrans, null);

            twirlEffect0 = PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect");
            twirlEffect0.reqFollowTrans = true;
            twirlEffect0.Play(2 , parent.attackOriginTrans.position, ParticleEffectOverrides.StartLifeTime0p25 , null, parent.attackOriginTrans, new Vector3(0, 0, 25));

            // Starts the coroutine that plays the second vortex once the sprite has shrunk. It
            // stops by itself when OnExit runs first.
            parent.StartCoroutine(PlayDelayedAirVortex());

            CameraController.ShakeCamera(0.3f);
            SetAudioStatus(true);
        }

        public override void Update()
        {
            inputVector = GetInputVector(true, false, true);
            parent.FaceTarget(parent.transform.position + (Vector3)inputVector);
            
            // A skill cancel is checked only after the final-quarter threshold has been reached.
            if (intervalThresholdHit && CancelToSkills(true))
            {
                return;
            }

            // When the intervals are done, the state moves into a slide along the latest input.
            if (movementDone)
            {
                parent.movement.dashVector = inputVector;
                fsm.ChangeState("PlayerSlide" , false);
            }
        }

        public override void FixedUpdate()
        {
            if (movementDone)
            {
                return;
            }

            // Keeps the hit circle on the attack origin and moves the player along the input on
            // every physics tick until the intervals finish.
            currentAttack.transform.position = parent.attackOriginTrans.position;

            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector();

            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Running:
                    {
                        currentAttack.collider.enabled = true;
                        break;
                    }

                case StopwatchState.Ready:
                    {
                        // On each interval boundary the collider is turned off and the threshold
                        // is checked again. For example, with 2 of 8 intervals remaining, 0.25 ≤
                        // 0.25 sets the flag. The collider is turned back on on the next running
                        // tick.
                        intervalThresholdHit = ((float)ChaosStopwatch.GetRemainingIntervals(hitStopwatchID) / (float)maxHitCount) <= intervalThreshold;
                        currentAttack.collider.enabled = false;
                        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, -1, -1, parent.transform.position);
                        break;
                    }

                case StopwatchState.Done:
                    {
                        movementDone = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Stops the spin effects, removes the speed modifier and destroys the hit circle.
        /// onExitCalled ends the delayed-vortex coroutine at its next check.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
            CleanUpObjects();
            onExitCalled = true;

            SetAudioStatus(false);
        }

        private void SetAudioStatus(bool givenStatus)
        {
            if (givenStatus)
            {
                spinAudio = SoundManager.PlayAudioWithDistance(
                    "TornadoLoop",
                    null,
                    parent.transform,
                    24, -1,
                    1.2f);

                SoundManager.PlayAudioWithDistance(
                    "TornadoStart",
                    parent.transform.position,
                    null,
                    24, -1,
                    1.2f);
            }
            else
            {
                // The end sound plays only if the loop was still playing; otherwise nothing is
                // stopped or played.
                if (spinAudio != null && spinAudio.isPlaying)
                {
                    spinAudio.Stop();
                    spinAudio = null;
                    SoundManager.PlayAudioWithDistance(
                    "TornadoEnd",
                    parent.transform.position,
                    null,
                    24, -1,
                    1);
                }
            }
        }

        private void CleanUpObjects()
        {
            if (twirlEffect0 != null)
            {
                twirlEffect0.Stop();
            }

            if (twirlEffect1 != null)
            {
                twirlEffect1.Stop();
            }

            if (vortexEffect0 != null)
            {
                vortexEffect0.Stop();
            }
            if (vortexEffect1 != null)
            {
                vortexEffect1.Stop();
            }
            if (vortexEffect2 != null)
            {
                vortexEffect2.Stop();
            }

            // The modifier is removed by its ID rather than by the instance.
            parent.movement.moveSpeedStat.RemoveMod(moveSpeedMod.ID);

            if (currentAttackObj != null)
            {
                GameObject.Destroy(currentAttackObj);
            }
        }
    }
    #endregion Move
    #endregion StateClasses
}
