/*
 * Implements a set of player skill states, nested in Player, that a finite state machine drives
 * through OnEnter, Update, FixedUpdate, ExecuteSkill and OnExit overrides. Each state spawns its
 * attack objects with ChaosInst or CreateProjectile and tags them with the player's skill
 * category, the skill id and an attack level. Each also fires camera shake, pooled particles or
 * sounds. Several states keep state between calls: the tornado kick moves through flags and
 * stopwatches across frames, tremor waves chain delayed repeat waves through stop-wave events and
 * a coroutine, the vine whip runs timed swings before a final hit, and void shift keeps its
 * spawned portals so a later cast can detonate them.
 */
using Chaos.AnimatorExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public partial class Player : Entity {
    public partial class UseTornadoKick : SkillState {
        public static string staticID = nameof(UseTornadoKick);

        /// <summary>
        /// Runs in two phases. Before the kick starts, the windup frame at animStartTime is
        /// replayed each frame and the tornado is spawned once. Once kickStopwatch is no longer
        /// running, the dash starts with its shake, effects, hitbox and execute animation. After
        /// that, the state stays in a looping pose until the dash has finished and postStopwatch
        /// has stopped, and only then does it change to SlideState.
        /// </summary>
        public override void Update() {
            if (!kickStarted) {
                parent.anim.PlayDirectional(animStr, -1, animStartTime);

                // The flag keeps the tornado from being spawned again on the later frames spent
                // waiting for kickStopwatch.
                if (!tornadoCreated) {
                    tornadoCreated = true;
                    CreateTornado();
                }

                // The dash begins on the first frame that kickStopwatch is not running; until then
                // only the windup pose is replayed.
                if (!kickStopwatch.IsRunning) {
                    CameraController.ShakeCamera(0.4f);

                    kickStarted = true;
                    finishedDashing = false;

                    // dashStopwatch's TimePercentage drives the knockback interpolation in
                    // FixedUpdate, so it must be started before the dash hitbox moves.
                    dashStopwatch.IsRunning = true;
                    // The effects are placed relative to this position captured once: the air
                    // burst at one inputVector ahead, the shockwave at half of it, and the wind
                    // trail out to five times inputVector.
                    currentPosition = parent.attackOriginTrans.position;

                    DashAirBurstPool.Burst(currentPosition + inputVector, inputVector);
                    PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, currentPosition + inputVector * 0.5f, default, Globals.GetRotationVector(inputVector));
                    PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(currentPosition, currentPosition + inputVector * 5, -1, false, -1, true);
                    
                    // Runs after CreateTornado, so currentTK already exists and CreateDashAttack
                    // can make it follow the new hitbox.
                    CreateDashAttack();
                    parent.anim.PlayDirectional(animStr, -1, animExecTime);
                }
                return;
            }
            
            // Each time AnimPlayed reports 0.60 reached, playback restarts at 0.45, which holds
            // the kick pose while dashing or during the post-hit window.
            if (!finishedDashing || postStopwatch.IsRunning) {   // Don't hit AnimPlayed during cancel timeframe
                if (parent.anim.AnimPlayed(0.60f)) {
                    parent.anim.PlayDirectional(animStr, -1, 0.45f);
                }
                return;
            }

            // Reached only when the dash is finished and postStopwatch has stopped, either after
            // DashToTarget completes or after the post-hit window ends.
            fsm.ChangeState(SlideState.staticID);
        }

        /// <summary>
        /// Moves the player each physics step until DashToTarget reports completion. The dash
        /// hitbox is moved to AttackPosition through its rigidbody, and its knockback is
        /// interpolated by the dash's elapsed fraction. For example, with dashForceStart 1 and
        /// dashForceEnd 3, halfway through the dash the multiplier is 2.
        /// </summary>
        public override void FixedUpdate() {
            if (!finishedDashing) {
                if (parent.movement.DashToTarget()) {
                    finishedDashing = true;
                }

                if (currentAtk != null) {
                    currentAtk.rigidbody2D.MovePosition(AttackPosition);
                    currentAtk.knockbackMultiplierOverride = Mathf.Lerp(dashForceStart, dashForceEnd, dashStopwatch.TimePercentage);
                }
            }
        }

        /// <summary>
        /// Re-enables the prevent-fall collider and enemy floor collisions and removes the dash
        /// speed and duration mods before destroying the skill objects.
        /// </summary>
        public override void OnExit() {
            base.OnExit();
            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);

            CleanUpObjects();
        }

        private void CleanUpObjects() {
            if (currentAtk != null && currentAtk.gameObject != null) {
                Destroy(currentAtk.gameObject);
            }

            // After a hit, the tornado has been handed the target through SetHitTarget, so it is
            // stopped here only if no target was hit.
            if (!targetHit && currentTK != null) {
                currentTK.StopTornado();
            }
        }

        /// <summary>
        /// Registered as the dash hitbox's collision handler. It ignores repeat hits, null
        /// entities, Destructibles and entities without a hurt box. The first valid hit ends the
        /// dash, starts the post-hit window and pushes the player along inputVector at speed 20. It
        /// also widens the hitbox from 1 to 1.75, moves it onto the target's hurt box and destroys
        /// it 0.05 seconds later.
        /// </summary>
        private void OnTargetHit(Entity ent) {
            if (targetHit || ent == null || ent is Destructible || ent.hurtBoxTransform == null) {
                return;
            }

            targetHit = true;
            finishedDashing = true;
            // postStopwatch keeps Update in its looping branch, so the state does not switch to
            // SlideState on the very next frame.
            postStopwatch.IsRunning = true;

            parent.movement.EndMovement();
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(20);
            if (currentAtkCol != null) {
                currentAtkCol.radius = 1.75f;
            }

            if (currentAtk != null) {
                currentAtk.transform.position = ent.hurtBoxTransform.position;
                if (currentAtk.gameObject != null) {
                    Destroy(currentAtk.gameObject, 0.05f);
                }
            }

            if (currentTK != null) {
                currentTK.SetHitTarget(ent);
            }
        }
        /// <summary>
        /// Builds a level 2 circle attack whose knockback direction is fixed to inputVector and
        /// which also negates projectiles. dashForceStart is read after SetAttackInfo, so the
        /// interpolation starts from the attack's own configured multiplier.
        /// </summary>
        private void CreateDashAttack() {
            currentAtk = ChaosInst<Attack>(Attack.CirclePrefab, AttackPosition);
            currentAtk.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentAtk.knockbackOverwriteVector = inputVector;
            currentAtk.entityCollisionEventHandlers += OnTargetHit;
            currentAtk.gameObject.AddComponent<NegateProjectiles>();

            currentAtkCol = currentAtk.GetComponent<CircleCollider2D>();
            currentAtkCol.radius = 1f;

            dashForceStart = currentAtk.atkInfo.knockbackMultiplier;

            if (currentTK != null) {
                currentTK.followTrans = currentAtk.transform;
            }
        }

        /// <summary>
        /// Spawns the tornado at the attack origin as a level 1 attack; empowered casts give it 10
        /// hits instead of 7.
        /// </summary>
        private void CreateTornado() {
            currentTK = ChaosInst<TornadoKickBase>(TornadoKickBase.Prefab, parent.attackOriginTrans.position);
            currentTK.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentTK.hitCount = IsEmpowered ? 10 : 7;
        }
    }

    /// <summary>
    /// Fires five ground waves in a fan, each of which spawns one delayed repeat wave when it
    /// stops.
    /// </summary>
    public class UseTremorWave : SkillState {
        public static string staticID = nameof(UseTremorWave);
        private TremorWave currentTW;
        private Vector2 spawnPosition;
        private int repeatCounter;
        private int waveSpreadCount = 5;
        private int repeatCount = 1;

        private WaitForSeconds waveDelay = new WaitForSeconds(1f);

        public UseTremorWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isWaveSkill = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, (0.8f), 0.9f, 1f);
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // With repeatCount 1 and waveSpreadCount 5 this is 5, exactly enough for the five
            // initial waves to each subscribe to their stop event.
            repeatCounter = repeatCount * waveSpreadCount;

            spawnPosition = parent.transform.position;

            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(spawnPosition, 0, odPauseValue, 0.5f, FloorCrackEffectType.Medium);
            // i runs from -2 to 2, producing five directions rotated step by step around
            // inputVector on a 32-step circle.
            for (int i = -2; i <= 2; i++) {
                CreateWave(spawnPosition, Globals.GetRotatedCircleVector(32, i, inputVector));
            }
            CameraController.ShakeCamera(1f);

            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(10, Globals.GetRotationVector(inputVector).z, odPauseValue, -1, 1.5f, parent.transform.position);
        }

        /// <summary>
        /// Each call replaces currentTW with the newest wave. While repeatCounter is positive, the
        /// wave decrements it and gets OnStopWave attached. The five initial waves take the counter
        /// from 5 to 0, so repeat waves find it at 0 and never chain further. Repeat waves are
        /// enlarged to 12 wave segments.
        /// </summary>
        public void CreateWave(Vector2 givenPosition, Vector2 givenVector, bool isRepeat = false) {
            currentTW = ChaosInst<TremorWave>(TremorWave.Prefab, givenPosition);
            currentTW.moveVector = givenVector.normalized;
            currentTW.SetSkillData(parent.skillCategory, skillID, -1);
            if (isRepeat) {
                currentTW.maxWaveCount = 12;
                currentTW.wavePoolSize = 12;
            }
            currentTW.isRepeatWave = isRepeat;
            if (repeatCounter > 0) {
                repeatCounter--;
                currentTW.stopWaveEventHandler += OnStopWave;
            }
        }

        /// <summary>
        /// A stopped wave's last position and direction seed the repeat wave; the coroutine runs on
        /// the player so the delay can elapse outside this state's update.
        /// </summary>
        private void OnStopWave(Wave givenWave) {
            if (givenWave != null) {
                parent.StartCoroutine(DelayedWave(givenWave.transform.position, givenWave.moveVector));
            }
        }

        /// <summary>
        /// The single cached WaitForSeconds is shared by every pending repeat, each waiting one
        /// second.
        /// </summary>
        private IEnumerator DelayedWave(Vector2 givenPosition, Vector2 givenVector) {
            yield return waveDelay;
            CreateWave(givenPosition, givenVector, true);
        }
    }

    /// <summary>
    /// Fires one twister projectile from half an inputVector ahead of the attack origin.
    /// </summary>
    public class UseTwister : ProjectileAttackState {
        public static string staticID = nameof(UseTwister);

        private Twister currentTW;
        Vector2 atkPosition;

        public UseTwister(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            SetAnimTimes(0f, 0.2f, 0.25f, 0.55f, odPauseValue, 1f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void ExecuteSkill() {
            base.ExecuteSkill();

            atkPosition = parent.attackOriginTrans.position;

            currentTW = (Twister)CreateProjectile(Twister.Prefab, atkPosition + inputVector * 0.5f);
            // The empowered flag is copied onto the projectile before it is fired.
            currentTW.isEmpowered = IsEmpowered;
            FireProjectile(currentTW, inputVector);

            // The twirl effect gets a random angle: Random.Range with ints gives -30 to 29
            // degrees, plus 180 on about half the casts.
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, atkPosition, ParticleEffectOverrides.FlipX, new Vector3(0, 0, Random.Range(-30, 30) + (Globals.RandBool ? 0f : 180)));

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, -1, -1, parent.transform.position);
            CameraController.ShakeCamera(0.4f);
        }
    }

    /// <summary>
    /// A charge-and-release projectile skill whose hold projectile's charge grows by one per charge
    /// tick from 5 toward 10.
    /// </summary>
    public class UseVacuumFlame : ProjectileChargeAttackState {
        public static string staticID = nameof(UseVacuumFlame);
        private VacuumFlame currentVF;

        public UseVacuumFlame(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            SetAnimTimes(0f, 0.2f, 0.25f, (0.8f), 0.9f, 1f);
            projectilePrefab = VacuumFlame.Prefab;
            chargeAudioID ="IgnitionOrbLoop";
            fireAudioID = "FireballCast";
            holdRange = 1f;
            minCharge = 5;
            maxCharge = 10;
            chargeTime = 0.2f;
            
        }
        public override void OnEnter() {
            // Recomputed on every entry, so a change in empowered status between casts applies;
            // empowered charging ticks every 0.1 seconds instead of 0.2, and it is set before
            // base.OnEnter runs.
            chargeTime = IsEmpowered ? 0.1f : 0.2f;

            base.OnEnter();
        }

        /// <summary>
        /// The base creates the held projectile; it is then given a starting charge of minCharge 5,
        /// a maxCharge of 10 and a base damage of 5.
        /// </summary>
        public override Projectile CreateHoldProjectile() {
            currentVF = (VacuumFlame)base.CreateHoldProjectile();
            currentVF.currentCharge = minCharge;
            currentVF.maxCharge = maxCharge;
            currentVF.baseDamage = 5;

            return currentVF;
        }
        /// <summary>
        /// Marks the held flame as released only when one exists, adding a small shake.
        /// </summary>
        public override void ExecuteSkill() {
            base.ExecuteSkill();
            if(currentVF != null) {
                currentVF.released = true;
                CameraController.ShakeCamera(0.2f);
            }
        }

        /// <summary>
        /// Each call adds exactly one to the held flame's charge.
        /// </summary>
        public override void AddProjectileCharge() {
            if(currentVF != null) {
                currentVF.currentCharge++;
            }
        }
    }

    /// <summary>
    /// Raises vine waves that run sideways from a point in front of the player.
    /// </summary>
    public class UseVineWave : SkillState {
        public static string staticID = nameof(UseVineWave);
        private VineWave currentVW;
        private Vector2 spawnPosition;
        private Vector2 perpendVec;
        int vineCount = 3;
        float vineSpacing = 1.25f;
        float vineDuration = 2f;
        float spawnRange = 1.5f;

        public UseVineWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isWaveSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, odPauseValue, 0.9f, 1f);
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            // Normal casts spawn 1.5 × 1.25 = 1.875 units ahead, and empowered casts spawn 1.5
            // units ahead.
            spawnPosition = parent.transform.position + (Vector3)inputVector * spawnRange * (IsEmpowered ? 1f : 1.25f);
            perpendVec = Globals.GetPerpendicular(inputVector);

            // The two waves start 0.625 units, half of vineSpacing, to either side of the spawn
            // point and travel outward in opposite directions with three vines each.
            CreateVineWave(spawnPosition + perpendVec * 0.625f, perpendVec, vineCount);
            CreateVineWave(spawnPosition - perpendVec * 0.625f, -perpendVec, vineCount);

            // Empowered casts add a second row one inputVector further out: three vines one way
            // and two the other, with the second wave not spawning at its own origin.
            if (IsEmpowered) {
                CreateVineWave(spawnPosition + inputVector , perpendVec, vineCount);
                CreateVineWave(spawnPosition + inputVector , -perpendVec, vineCount - 1, false);
            }
            CameraController.ShakeCamera(1f);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.25f, -1, -1, parent.transform.position);
            SoundManager.PlayAudioWithDistance("VineWaveEnd", parent.transform.position);
        }

        /// <summary>
        /// Both maxWaveCount and wavePoolSize take givenCount. Vines appear every 0.1 seconds,
        /// vineSpacing apart, and are removed in sequence after vineDuration of 2 seconds. The
        /// attack level is 2 when empowered and 1 otherwise.
        /// </summary>
        private void CreateVineWave(Vector2 givenPosition, Vector2 givenVector, int givenCount, bool spawnAtPosition = true) {
            currentVW = ChaosInst<VineWave>(VineWave.Prefab, givenPosition);
            currentVW.SetSkillData(parent.skillCategory, skillID, IsEmpowered ? 2 : 1);
            currentVW.maxWaveCount = givenCount;
            currentVW.wavePoolSize = givenCount;
            currentVW.moveVector = givenVector;
            currentVW.spawnAtOrigin = spawnAtPosition;
            currentVW.spawnRate = 0.1f;
            currentVW.spacing = vineSpacing;
            currentVW.destroyDelay = vineDuration;
            currentVW.destroyInSequence = true;
        }
    }

    /// <summary>
    /// Swings a vine whip several times in alternating directions, then lands one heavier final hit
    /// before exiting.
    /// </summary>
    public class UseVineWhip : SkillState {
        public static string staticID = nameof(UseVineWhip);
        /// <summary>
        /// Shared by every instance of this state, so the bundle lookup in OnEnter happens only
        /// while it is still null.
        /// </summary>
        private static GameObject vinePrefab;
        private GameObject whipObj;
        private Attack atk;
        private Collider2D col;
        private Animator vineAnim;


        private int hitCDStopwatchID = -1;
        private int finalHitCDStopwatchID = -1;
        private int finalHitDelayTimer = -1;
        private Vector3 inputVec;
        private bool forehand = true;
        private bool finalHit = false;
        private bool finalHitDone = false;
        private bool atkReady = false;
        private int maxHitCount = 4;

        public UseVineWhip(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            cancelThreshold = 0.1f;
        }


        /// <summary>
        /// Picks the forehand or backhand clip, plays it on the player with the facing suffix, and
        /// restarts the vine's own animation from zero. It also moves the whip to half an input
        /// vector ahead of the attack origin. Level 1 swings play the quick swing sound and any
        /// other level the whip sound.
        /// </summary>
        public void ExecuteVineAttack(Vector3 knockbackOverwriteVector, int atkLevel = 1) {
            string animStr = forehand ? forehandAnimStr : backhandAnimStr;
            parent.anim.PlayDirectional(animStr + parent.facingDirection);

            atk.SetAttackInfo(parent.skillCategory, staticID, atkLevel);
            atk.knockbackOverwriteVector = knockbackOverwriteVector;
            vineAnim.Play(animStr, -1, 0f);
            PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(8, parent.attackOriginTrans.position + inputVec * 3f, leafColor: LeafEmitter.LeafColor.Green);
            whipObj.transform.position = parent.attackOriginTrans.position + inputVec / 2;

            if (atkLevel == 1)
                SoundManager.PlayAudioWithDistance("QuickSwing", parent.transform.position);
            else
                SoundManager.PlayAudioWithDistance("WhipSwing", parent.transform.position);
        }
        public override void OnEnter() {
            base.OnEnter();
            if (vinePrefab == null) {
                vinePrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/VineWhip.prefab");
            }

            // With maxHitCount 4 this is even, so the first swing is forehand.
            if (maxHitCount % 2 == 0) {
                forehand = true;
            } else { 
                forehand = false;
            }

            // inputVec is captured once on entry; every swing and the final hit use this
            // direction.
            inputVec = GetInputVector(true, true);

            parent.movement.EndMovement();

            whipObj = Instantiate(vinePrefab, parent.attackOriginTrans.position + inputVec / 2, Quaternion.identity);
            vineAnim = whipObj.GetComponent<Animator>();
            atk = whipObj.GetComponentInChildren<Attack>();
            col = whipObj.GetComponentInChildren<Collider2D>();

            // Its interval results drive the swings in Update: Ready triggers a swing and Done
            // starts the final hit.
            hitCDStopwatchID = ChaosStopwatch.Begin(0.1f, true, 0.1f, 3);

            col.enabled = false;
            finalHit = false;
            finalHitDone = false;
            atkReady = false;
            whipObj.transform.localEulerAngles = Globals.GetRotationVector(inputVec);
            parent.anim.PlayDirectional((forehand ? forehandAnimStr : backhandAnimStr) + parent.facingDirection);
        }

        /// <summary>
        /// The collider is disabled every frame and enabled only on the frame where a pending
        /// swing's vine animation reaches 0.33. It stays active until the next Update, so each
        /// swing hits during a single frame.
        /// </summary>
        public override void Update() {
            col.enabled = false;
            if(atkReady && vineAnim.AnimPlayed(0.33f)) {
                col.enabled = true;
                atkReady = false;                    
            }

            // After the final hit, dash or skill input can cancel the state. Otherwise it waits
            // for the 0.4 second delay and then exits.
            if (finalHitDone) {
                if (CancelToDash() || CancelToSkills()) {
                    return;
                }
                if (ChaosStopwatch.Check(finalHitDelayTimer) ) {
                    ExitToSkillOrRunOrIdle();
                }
                return;
            }

            // The final hit waits 0.2 seconds after the interval ends, then swings at level 2 with
            // knockback straight along inputVec.
            if (finalHit) {
                if (ChaosStopwatch.Check(finalHitCDStopwatchID)) {
                    ExecuteVineAttack(inputVec, 2);
                    finalHitDone = true;
                    finalHitDelayTimer = ChaosStopwatch.Begin(0.4f, false);
                    CameraController.ShakeCamera(1f);
                    atkReady = true;
                }
                return;
            }

            switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID)) {
                case StopwatchState.Ready:
                    atk.knockbackOverwriteVector = Globals.GetPerpendicular(inputVec);
                    // Ordinary swings knock back sideways, on the side given by forehand, and
                    // flipping forehand afterwards makes consecutive swings alternate.
                    ExecuteVineAttack(Globals.GetPerpendicular(inputVec, forehand));
                    forehand = !forehand;
                    atkReady = true;
                    break;
                case StopwatchState.Done:
                    col.enabled = false;
                    finalHit = true;
                    finalHitCDStopwatchID = ChaosStopwatch.Begin(0.2f, false);
                    break;
            }
        }
        public override void OnExit() {
            Destroy(whipObj);
        }
    }

    /// <summary>
    /// Throws void shift portals that a second cast can detonate, with a cooldown that starts only
    /// once detonation is no longer available.
    /// </summary>
    public class UseVoidShift : ProjectileAttackState {
        public static string staticID = nameof(UseVoidShift);
        VoidShift currentVS;
        Vector2 currentPosition;
        Vector2 attackPosition;
        Vector2 throwVector;

        float vsDelayIncrement = 0.125f;
        float openTime = 2f;
        float throwRange = 7f;

        const int VSIndexMax = 6;
        int vsIndexCount;
        VoidShift[] vsArray = new VoidShift[VSIndexMax];

        bool useDetonate = false;

        /// <summary>
        /// Returns the first non-null portal among the first vsIndexCount slots, or null.
        /// </summary>
        private VoidShift ActiveVS {  
            get {
                for (int i = 0; i < vsIndexCount; i++) {
                    if(vsArray[i] != null) {
                        return vsArray[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Also caches the found portal in currentVS; true only when a portal exists that has not
        /// already queued its detonation.
        /// </summary>
        private bool DetonateAvailable {
            get {
                currentVS = ActiveVS;
                return currentVS != null && !currentVS.detonateQueued;
            }
        }

        public UseVoidShift(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            // Empowered is forced on here and SetEmpowered is overridden to do nothing, so it
            // stays on.
            empoweredStat.CurrentValue = true;
            hasSignatureVariant = true;
            disableStartCooldown = true;
            SetAnimTimes(0.25f, 0.2f, 0.3f, 0.5f, 0.55f, 1f);
            // Removing before adding keeps CleanUpVS from being registered twice on the same
            // player.
            parent.onSurvivalRoomEnterHandlers -= CleanUpVS;
            parent.onSurvivalRoomEnterHandlers += CleanUpVS;
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            // Can't be turned off
        }

        public override string OnEnterAnimStr => useDetonate ? parent.PBAoEAnimStr : parent.BackhandAnimStr;

        /// <summary>
        /// An ultimate cast uses all 6 slots and detonates any existing portals first. A normal
        /// cast uses one slot and becomes a detonation whenever a live portal can still be
        /// detonated. This flag also selects the animation.
        /// </summary>
        public override void OnEnter() {

            if (isUltimate) {
                vsIndexCount = VSIndexMax;
                useDetonate = false;
                DetonateVS();
            }
            else {
                vsIndexCount = 1;
                useDetonate = DetonateAvailable;
            }

            base.OnEnter();
        }
        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // A detonating cast only stops the cast bar and detonates; it spawns nothing and
            // starts no new cooldown coroutine.
            if (useDetonate) {
                parent.hud.castBar.StopCasting();
                DetonateVS();
                return;
            }

            attackPosition = parent.attackOriginTrans.position;

            parent.hud.castBar.StartCountDown(openTime);

            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, attackPosition + inputVector * .5f);
            SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", attackPosition, null, 24f, -1f, SoundManager.StandardPitchRange, false);
            CreateVoidShift();
            // Because disableStartCooldown is set, the cooldown is started by this coroutine
            // instead, once DetonateAvailable turns false.
            parent.StartCoroutine(HandleCooldown());
        }

        /// <summary>
        /// Spawns vsIndexCount portals. Each opens 0.125 seconds after the previous one, so an
        /// ultimate gives 2.0, 2.125 and so on up to 2.625 seconds. Each is thrown along a
        /// direction rotated around inputVector, and its target is cut short by a linecast against
        /// walls and obstacles within 7 units. Only the last portal spawns a chaos pillar.
        /// </summary>
        private void CreateVoidShift() {
            currentPosition = parent.transform.position;
            attackPosition = parent.attackOriginTrans.position;

            for (int i = 0; i < vsIndexCount; i++) {
                currentVS = ChaosInst<VoidShift>(VoidShift.Prefab, currentPosition);
                currentVS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
                currentVS.isMain = true;
                currentVS.openTime = openTime + (i * vsDelayIncrement);

                throwVector = Globals.GetRotatedCircleVector(vsIndexCount - 1, i, inputVector);
                currentVS.targetPosition = Globals.GetLinecastVector(currentPosition, currentPosition + throwVector * throwRange, ChaosCollisions.layerAllWallAndObst);
                currentVS.throwStartPos = attackPosition + throwVector * 0.5f;

                currentVS.spawnChaosPillar = i + 1 == vsIndexCount;

                currentVS.CreateExitVS();
                // The first portal follows the player. Each later one starts hidden and follows
                // the previous portal's exit, forming a chain.
                if (i == 0) {
                    currentVS.followTrans = parent.transform;
                }
                else {
                    currentVS.followTrans = vsArray[i - 1].exitVS.transform;
                    currentVS.anim.Play("Hidden");
                }
                vsArray[i] = currentVS;
            }
        }

        private IEnumerator HandleCooldown() {
            while (DetonateAvailable) {
                yield return null;
            }
            StartCooldownTimer();
        }
        /// <summary>
        /// Runs when the player enters a survival room and pulls every stored portal and its exit
        /// back to the player's position.
        /// </summary>
        private void CleanUpVS() {
            for (int i = 0; i < vsIndexCount; i++) {
                currentVS = vsArray[i];
                if (currentVS == null) {
                    continue;
                }
                currentVS.transform.position = parent.transform.position;
                if (currentVS.exitVS != null) {
                    currentVS.exitVS.transform.position = parent.transform.position;
                }
            }
        }

        /// <summary>
        /// Does nothing if there is no first portal or it is already detonating. It detonates slot
        /// 0 and gives each later portal an open delay of i × 0.125 seconds before clearing its
        /// slot. Slot 0 stays set but is now queued, which makes DetonateAvailable false.
        /// </summary>
        void DetonateVS() {
            if (vsArray[0] == null || vsArray[0].detonateQueued) {
                return;
            }
            vsArray[0].Detonate();
            for (int i = 1; i < VSIndexMax; i++) {
                if (vsArray[i] == null) {
                    continue;
                }

                vsArray[i].OpenStopwatchID = ChaosStopwatch.Begin(i * vsDelayIncrement, false);
                vsArray[i] = null;
            }
        }
    }

    /// <summary>
    /// Summons volt splinters that orbit the player's hurt box and ricochet.
    /// </summary>
    public class UseVoltSplinter : ProjectileAttackState {
        public static string staticID = nameof(UseVoltSplinter);

        VoltSplinterProjectile currentVS;
        Transform spawnTrans;
        Vector2 spawnPosition;

        int spawnCount = 3;
        float flyTime = 4f;
        int ricochetCount = 5;

        public UseVoltSplinter(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            hasSignatureVariant = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        /// <summary>
        /// Empowered splinters fly 6 seconds with 7 ricochets; otherwise they fly 4 seconds with 5
        /// ricochets.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);
            if (IsEmpowered) {
                flyTime = 6f;
                ricochetCount = 7;
            }
            else {
                flyTime = 4f;
                ricochetCount = 5;
            }
        }
        public override void OnEnter() {

            base.OnEnter();

            SummonAllSplinters();
            CameraController.ShakeCamera(0.5f);

            // The skill counts as executed as soon as the state is entered, since the splinters
            // are summoned right here.
            SkillExecuted = true;

            var currentPosition = parent.attackOriginTrans.position;
            // The lightning burst's scale is 4 for the ultimate and 3 otherwise.
            var radius = isUltimate ? 4f : 3f;

            LightningBurst.CreateBurst(currentPosition, givenScale: radius);
        }

        /// <summary>
        /// Places three splinters at evenly spaced circle positions around the hurt box. An
        /// ultimate adds a second set of three at the same positions.
        /// </summary>
        void SummonAllSplinters() {
            spawnTrans = parent.hurtBoxTransform;
            spawnPosition = spawnTrans.position;

            for (int i = 0; i < spawnCount; i++) {
                SummonSplinter(spawnPosition + Globals.GetCirclePositionVector(spawnCount, i));
            }
            if (isUltimate) {
                for (int i = 0; i < spawnCount; i++) {
                    SummonSplinter(spawnPosition + Globals.GetCirclePositionVector(spawnCount, i), true);
                }
            }
        }

        /// <summary>
        /// Each splinter follows the hurt box. Ultimate splinters fly 1.25 times longer, for
        /// example 4 to 5 seconds or 6 to 7.5, and orbit at radius 2. The extra ultimate set orbits
        /// at radius 3 in the opposite direction.
        /// </summary>
        void SummonSplinter(Vector2 givenPosition, bool useUltOffset = false) {
            currentVS = (VoltSplinterProjectile)CreateProjectile(VoltSplinterProjectile.Prefab, givenPosition);
            currentVS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentVS.followTrans = spawnTrans;
            currentVS.flyTime = flyTime;
            currentVS.ricochetAmount = ricochetCount;

            if (isUltimate) {
                currentVS.flyTime *= 1.25f;
                currentVS.movement.orbitRadius = 2f;
            }

            if (useUltOffset) {
                currentVS.movement.orbitRadius = 3f;
                currentVS.clockwiseOrbit = !currentVS.clockwiseOrbit;
            }
        }
    }

    public partial class UseWaterBall : ProjectileChargeAttackState {

        WaterBallProjectile currentWB;
        ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(1f);
        string fullChargeAudioID = "WaterLoop";

        /// <summary>
        /// Configures the charge attack: a WaterBallProjectile held while charging, with charge
        /// ranging from 5 to 10 and a charge tick whose length is reset on each entry.
        /// </summary>
        public UseWaterBall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            SetAnimTimes(0f, 0.2f, 0.25f, 0.8f, 0.9f, 1f);
            projectilePrefab = WaterBallProjectile.Prefab;
            chargeAudioID = "AquaVortex";
            fireAudioID = "AquaBeamStart";
            holdRange = 1f;
            maxCharge = 10;
            minCharge = 5;
            chargeTime = 0.2f;
        }
        public override void OnEnter() {

            // Empowered casts charge every 0.1 seconds instead of 0.2; the value is set before
            // base.OnEnter runs.
            chargeTime = IsEmpowered ? 0.1f : 0.2f;

            base.OnEnter();
        }

        public override void ExecuteSkill() {

            // Releases the held water ball only when one is referenced, with a light camera shake.
            base.ExecuteSkill();
            if(currentWB != null) {
                currentWB.released = true;
                CameraController.ShakeCamera(0.3f);
            }
        }
    }
}
