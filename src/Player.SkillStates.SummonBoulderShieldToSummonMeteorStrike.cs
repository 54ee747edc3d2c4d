/*
 * Nested Player skill states that each summon one or more game objects (boulders, bubbles, earth
 * waves, a decoy, fire walls, homing missiles, ice seekers, an ice sword, ice waves, a lightning
 * storm or meteors) and set them up from skillData and the IsEmpowered and isUltimate flags. Each
 * state does its work either on entry (OnEnter) or in ExecuteSkill, usually after calling the base
 * method, and then reads inputVector, parent and skillData. Summons get the parent's skillCategory
 * and skillID so their hits are credited to this skill, and several states clean up or add to
 * parent.playerSummonsList. Most casts also trigger camera shake, pooled particles and
 * distance-scaled sounds. The SHOW_FEEDBACK_MESSAGE symbol is defined for this file only, as C#
 * #define always is.
 */
#define SHOW_FEEDBACK_MESSAGE

using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.VectorExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class Player : Entity
{
    public partial class SummonBoulderShield : SkillState
    {
        public static string staticID = "SummonBoulderShield";

        /// <summary>
        /// The boulders are spawned as soon as the state is entered, after base entry has run, and
        /// SkillExecuted is set only once they all exist.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            CreateBoulders();
            SkillExecuted = true;
        }

        /// <summary>
        /// Builds a ring of boulders around the player's hurt box. Boulders from the previous cast
        /// are reset and forgotten first, so a recast replaces the ring instead of adding a second
        /// one.
        /// </summary>
        private void CreateBoulders()
        {
            // Null slots, such as boulders already destroyed, are skipped; the list is cleared
            // afterwards whether or not any boulder was reset.
            for (int i = bsList.Count - 1; i >= 0; i--) 
            {
                if (bsList[i] != null)
                {
                    bsList[i].Reset();
                }
            }
            bsList.Clear();
            // Empowered casts make a larger, denser ring: 12 boulders at radius 2.5 instead of 8
            // at 1.75.
            summonCount = IsEmpowered ? 12 : 8;
            orbitRadius = IsEmpowered ? 2.5f : 1.75f;
            parent.CleanUpPlayerSummonsList();
            // Angle between neighbouring boulders in radians, e.g. 2π / 8 ≈ 0.785 for the normal
            // ring.
            angleCoefficient = 2 * Mathf.PI / summonCount;
            hurtBoxPosition = parent.hurtBoxTransform.position;
            // Counts from 1, so the first boulder sits one step around the circle and the last
            // lands at 2π, the same spot as angle 0. With 8 boulders, i = 2 gives π/2, which
            // yields offset (0, -1) and places that boulder 1.75 units below the hurt box.
            for (int i = 1; i <= summonCount; i++)
            {
                spawnAngle = angleCoefficient * i;
                spawnOffset.x = Mathf.Cos(spawnAngle);
                // Negating the angle for the sine means that increasing i moves clockwise in
                // Unity's y-up space.
                spawnOffset.y = Mathf.Sin(-spawnAngle);
                // Every boulder is placed relative to the hurt box position captured once before
                // the loop, not its live position.
                currentBS = ChaosInst<BoulderShield>(BoulderShield.Prefab, hurtBoxPosition + spawnOffset * orbitRadius);
                bsList.Add(currentBS);
                currentBS.parentEntity = parent;
                currentBS.parentTrans = parent.hurtBoxTransform;
                currentBS.name += parent.skillCategory;
                // Registered after CleanUpPlayerSummonsList has run above, so the new boulders are
                // added to the already tidied list.
                parent.playerSummonsList.Add(currentBS.gameObject);
                currentBS.spawnAngle = spawnAngle;
                // Each boulder gets the same orbit lifetime, speed and radius. Only spawnAngle
                // differs, which keeps the boulders evenly spaced as they orbit.
                currentBS.maxOrbitTime = summonDuration;
                currentBS.initOrbitSpeed = orbitSpeed;
                currentBS.movement.orbitRadius = orbitRadius;
                currentBS.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

                // One puff of debris is emitted at each boulder's own spawn point. The sounds,
                // shake and dust below run once per cast.
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Default, 4, currentBS.transform.position, RockDebrisEmitter.FloorExplosionOverrideShort);
            }
            SoundManager.PlayAudioWithDistance("BoulderShield", hurtBoxPosition, null);
            SoundManager.PlayAudioWithDistance("EarthExplosion", hurtBoxPosition, null);
            CameraController.ShakeCamera(0.5f);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, odPauseValue, -1.0f, -1.0f, parent.transform.position);
        
        }
    }

    public class SummonBubbleBarrageState : ProjectileChainAttackState
    {
        /// <summary>
        /// shotDelay sets the spacing between shots of the chain; the base chain state calls
        /// FireChainProjectile for each bubble.
        /// </summary>
        public SummonBubbleBarrageState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.15f, 0.2f, 0.35f, 0.6f, 0.8f, 1f);
            shotDelay = 0.0625f;
        }

        public override string OnEnterAnimStr => parent.ForehandAnimStr;
        public override string OnHoldAnimStr => parent.ForehandAnimStr;

        public static string staticID = "SummonBubbleBarrage";
        float accuracyOffsetValue = 0.35f;
        Vector2 accuracyOffsetVec = Vector2.zero;
        float minSpeed = 8.0f, maxSpeed = 12.0f;
        Vector2 spawnPosition;
        BubbleProjectile currentBP;

        /// <summary>
        /// The base call updates IsEmpowered first, so the skill level is then set to 2 when
        /// empowered and 1 otherwise.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            SetSkillLevel(IsEmpowered ? 2 : 1);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            CameraController.ShakeCamera(0.3f);
        }

        public override void FireChainProjectile()
        {
            // Two points along inputVector: spawnPositionMod is half of inputVector out from the
            // attack origin, for the muzzle effects, and spawnPosition is the full inputVector
            // out, for the bubble. For inputVector (1, 0) these are x + 0.5 and x + 1, and the
            // water drops go to x + 1.5.
            Vector3 spawnPositionMod;
            spawnPositionMod = parent.attackOriginTrans.position + ((Vector3)inputVector * 0.5f);
            spawnPosition = parent.attackOriginTrans.position + ((Vector3)inputVector);
            currentBP = (BubbleProjectile)CreateProjectile(BubbleProjectile.Prefab, spawnPosition);
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(2, spawnPositionMod + ((Vector3)inputVector), WaterDropEmitter.MedWaterExplosionLightOverride);
            // Empowered bubbles are flagged large and use a different splash effect; both splashes
            // are rotated to face inputVector.
            if(IsEmpowered)
            {
                currentBP.isLarge = true;
                PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, spawnPositionMod, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(inputVector));
            }
            else
            {
                PoolManager.GetPoolItem<ParticleEffect>("WaterHitSmallEffect").Emit(1, spawnPositionMod, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(inputVector));
            }
            // The aim is inputVector plus a random offset from accuracyOffsetVec.Randomize(0.35),
            // normalized so the jitter changes only the direction. The speed is a random float
            // between 8 and 12, so the bubbles of one chain spread out in both angle and range.
            FireProjectile(currentBP, (inputVector + accuracyOffsetVec.Randomize(accuracyOffsetValue)).normalized, false, Random.Range(minSpeed, maxSpeed), 0.0f, "BubblePop");
        }
    }

    public class SummonChurningEarth : SkillState
    {
        public SummonChurningEarth(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // Flags this as a wave skill that also has an empowered form.
            isWaveSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public static string staticID = "SummonChurningEarth";

        ChurningEarth currentCE;
        int waveCount, hitCount;
        float hitInterval;
        Vector2 currentPosition;

        /// <summary>
        /// All three skillData values are read before CreateChurningEarth, because that method
        /// copies them from these fields. Empowered casts add 4 waves and 4 hits.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            waveCount = skillData.GetValue<int>("spawnCount");
            hitCount = skillData.GetValue<int>("hitCount");
            hitInterval = skillData.GetValue<float>("damageInterval");
            if (IsEmpowered)
            {
                waveCount += 4;
                hitCount += 4;
            }
            CreateChurningEarth(inputVector);
            // The effects use the player position taken after the earth object has been created at
            // that same position.
            currentPosition = parent.transform.position;
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, -1.0f, -1.0f, currentPosition);
            PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(4, currentPosition, RockDebrisEmitter.FloorExplosionOverride);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().Emit(2, currentPosition, RockDebrisEmitter.FloorExplosionOverride);
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition, 0.0f, 0.25f, 0.5f, FloorCrackEffectType.Default);
            CameraController.ShakeCamera(0.6f);
        }

        /// <summary>
        /// Creates the moving earth effect at the player's feet, heading along the given vector.
        /// destroyDelay is the total length of the damage ticks: for example a damageInterval of
        /// 0.5 with 6 hits keeps the object for 3 seconds.
        /// </summary>
        private void CreateChurningEarth(Vector2 givenVector)
        {
            currentCE = ChaosInst<ChurningEarth>(ChurningEarth.Prefab, parent.transform.position);
            currentCE.SetSkillData(parent.skillCategory, skillID);
            currentCE.moveVector = givenVector;
            currentCE.wavePoolSize = waveCount;
            currentCE.maxWaveCount = waveCount;
            currentCE.hitCount = hitCount;
            currentCE.hitInterval = hitInterval;
            currentCE.destroyDelay = currentCE.hitInterval * currentCE.hitCount;
        }
    }

    public class SummonDecoyDash : SkillState
    {
        /// <summary>
        /// The decoy prefab is loaded once, when this state is built, not on every cast.
        /// </summary>
        public SummonDecoyDash(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            cancelThreshold = 0.5f;
            decoyDashPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/DecoyDash.prefab");
        }

        GameObject decoyDashPrefab, currentDecoy;
        bool isStealthed;
        int stealthStopwatchID;
        float stealthDuration = 1.5f;

        public static string staticID = "SummonDecoy";

        /// <summary>
        /// The decoy is spawned on entry, one inputVector ahead of the player, so inputVector is
        /// fetched here first. It takes its duration and base health from skillData and copies the
        /// player's outfit palette and dash direction.
        /// </summary>
        public override void OnEnter()
        {
            BaseOnEnter();
            inputVector = GetInputVector();
            parent.CleanUpPlayerSummonsList();
            currentDecoy = GameObject.Instantiate(decoyDashPrefab, parent.transform.position + (Vector3)(inputVector), Quaternion.identity);
            currentDecoy.name = decoyDashPrefab.name + parent.skillCategory;
            DecoyDash dd = currentDecoy.GetComponent<DecoyDash>();
            dd.parentPlayer = parent;
            dd.paletteIndex = parent.outfitColorIndex;
            dd.dashVector = inputVector;
            dd.summonDuration = skillData.GetValue<float>("duration");
            dd.health.healthStat.BaseValue = skillData.GetValue<int>("baseHealth");
            dd.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            // The stealth coroutine runs on the Player component rather than in this state, so it
            // keeps going after the state has been exited.
            parent.StartCoroutine(StealthPlayer(parent, stealthDuration));
        }

        /// <summary>
        /// Each frame the state only checks whether it can leave for another skill, running or
        /// idle.
        /// </summary>
        public override void Update()
        {
            ExitToSkillOrRunOrIdle();
        }

        /// <summary>
        /// Hides the player by setting light intensity and sprite alpha to 0 and starting a new
        /// stopwatch, then removes the player from GameController.allies until the stopwatch ends.
        /// A second call while stealthed hides the player again and replaces stealthStopwatchID,
        /// then exits. The first coroutine, which watches that shared field, therefore waits on the
        /// new stopwatch, so recasting extends stealth.
        /// </summary>
        private IEnumerator StealthPlayer(Player player, float stealthDur)
        {
            Color spriteColor = Color.white;
            if (parent.playerLight != null) parent.playerLight.intensity = 0;
            if (parent.spriteRenderer != null)
            {
                spriteColor = parent.spriteRenderer.color;
                spriteColor.a = 0;
                parent.spriteRenderer.color = spriteColor;
            }
            stealthStopwatchID = ChaosStopwatch.Begin(stealthDur);
            if(isStealthed)
            {
                yield break;
            }
            isStealthed = true;
            GameController.allies.Remove(player.gameObject);
            while (!ChaosStopwatch.Check(stealthStopwatchID))
            {
                yield return null;
            }
            isStealthed = false;
            // The player is added back to allies only if the object still exists and the current
            // FSM state name does not contain "Dead".
            if (player.gameObject != null && !player.fsm.currentStateName.Contains("Dead"))
            {
                GameController.allies.Add(player.gameObject);
            }
            // Fades back in only when both the light and the sprite exist: intensity rises by 5
            // per second and alpha by 2 per second. For a target intensity of 1 this takes about
            // 0.2 s and alpha reaches about 0.4. If stealth restarts mid-fade, the loop stops and
            // the newer coroutine takes over.
            if (parent.playerLight != null && parent.spriteRenderer != null)
            {
                while (!isStealthed && parent.playerLight.intensity <= parent.currentLightIntensity)
                {
                    parent.playerLight.intensity += Time.deltaTime * 5.0f;
                    spriteColor.a += Time.deltaTime * 2.0f;
                    parent.spriteRenderer.color = spriteColor;
                    yield return null;
                }
            }
            // Snaps to full light and opacity at the end, which also covers the case where one of
            // the two is missing and the fade loop was skipped.
            if (!isStealthed)
            {
                if (parent.playerLight != null)
                {
                    parent.playerLight.intensity = parent.currentLightIntensity;
                }
                if (parent.spriteRenderer != null)
                {
                    spriteColor.a = 1.0f;
                    parent.spriteRenderer.color = spriteColor;
                }
            }
            yield break;
        }
    }

    public class SummonFireWall : SkillState
    {
        public SummonFireWall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;
            SetAnimTimes(0.15f, 0.2f, 0.25f, 0.6f, 0.8f, 1f);
            hasEmpowered = true;
        }
        /// <summary>
        /// Empowered casts use the area animation. Otherwise the forehand or backhand swing is
        /// chosen from the facing side.
        /// </summary>
        public override string OnEnterAnimStr => IsEmpowered ? parent.PBAoEAnimStr : (parent.isFacingRight ? parent.ForehandAnimStr : parent.BackhandAnimStr);

        public static string staticID = "SummonFireWall";

        FireWall currentFW;
        Vector2 spawnPosition, directionalVector, empOffset;
        int waveCount;
        float spacing = 0.75f; // Spread of X amount in front of the character
        float spawnDistance = 2.25f; // How close to the character in meters should the fire be summoned
        float spawnRate = 0.05f; // How fast fire should spawn from the center

        /// <summary>
        /// directionalVector is perpendicular to the aim and is the axis along which the flames
        /// spread.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            CameraController.ShakeCamera(0.5f);
            directionalVector = Globals.GetPerpendicular(inputVector);
            waveCount = skillData.GetValue<int>("spawnCount");
            // Empowered casts split into two walls that start half a spacing on either side of the
            // aim point. Each wall runs outward along ± directionalVector, tilted back toward the
            // caster by an eighth of inputVector. Each wall has one wave fewer and spawns faster.
            if (IsEmpowered)
            {
                waveCount--;
                spawnRate = 0.03f;
                spawnPosition = parent.transform.position + ((Vector3)inputVector * spawnDistance);
                empOffset = directionalVector * spacing * 0.5f;
                CreateFireWall(spawnPosition + empOffset, (directionalVector - (inputVector * 0.125f)).normalized);
                CreateFireWall(spawnPosition - empOffset, (-directionalVector - (inputVector * 0.125f)).normalized);
            }
            else
            {
                // spawnRate is a field, so it is reset here; otherwise the empowered value of 0.03
                // would carry over.
                spawnRate = 0.05f;
                // Starts the wall back along the perpendicular by floor(waveCount / 2) spacings so
                // that it grows centered on the aim point. With 7 waves, floor(3.5) = 3, and 3 ×
                // 0.75 = 2.25 back; six more steps of 0.75 end at +2.25.
                spawnPosition = parent.transform.position + (Vector3)(inputVector * spawnDistance - directionalVector * Mathf.FloorToInt(waveCount * 0.5f) * spacing);
                CreateFireWall(spawnPosition, directionalVector);
            }
        }

        /// <summary>
        /// Copies waveCount and spawnRate from the fields, so ExecuteSkill must set them before
        /// calling this. The wall stops on walls and obstacles.
        /// </summary>
        private void CreateFireWall(Vector2 givenPosition, Vector2 givenDirection)
        {
            currentFW = ChaosInst<FireWall>(FireWall.Prefab, givenPosition);
            currentFW.wavePoolSize = waveCount;
            currentFW.maxWaveCount = waveCount;
            currentFW.moveVector = givenDirection;
            currentFW.spawnRate = spawnRate;
            currentFW.spacing = spacing;
            currentFW.SetSkillData(parent.skillCategory, skillID);
            currentFW.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
            currentFW.ignoreSoundTimeRestriction = false;
        }
    }

    public class SummonHomingMissilesState : ProjectileAttackState
    {
        public SummonHomingMissilesState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }
        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public static string staticID = "SummonHomingMissiles";

        HomingMissile currentHM;
        int spawnCount, spawnSeed;
        float duration, homingDelay = 0.25f;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Empowered casts add 3 missiles and last 1.5 times as long.
            spawnCount = skillData.GetValue<int>("spawnCount");
            duration = skillData.GetValue<float>("duration");
            if (IsEmpowered)
            {
                spawnCount += 3;
                duration *= 1.5f;
            }
            // Random integer from 0 to spawnCount - 1 (the upper bound is exclusive for ints). It
            // rotates which ring slot the first missile takes, so the rings do not always start at
            // the same angle.
            spawnSeed = Random.Range(0, spawnCount);
            SummonHomingMissileRing(spawnCount, 2.0f, 2.5f);
            // Ultimate casts add an outer ring with 1.5 times as many missiles, truncated (5
            // becomes 7), at radius 3 and speed 3. That ring reuses the same seed.
            if (isUltimate)
            {
                SummonHomingMissileRing((int)(spawnCount * 1.5f), 3.0f, 3.0f);
            }
            CameraController.ShakeCamera(0.3f);
            SoundManager.PlayAudioWithDistance("HomingMissile", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        /// <summary>
        /// Spawns summonCount missiles evenly around the orbit, offset by spawnSeed. Each missile
        /// starts homing 0.05 s later than the one before: missile 0 at 0.25 s and missile 4 at
        /// 0.45 s, so they peel off one after another.
        /// </summary>
        public void SummonHomingMissileRing(int summonCount, float orbitRadius, float orbitSpeed)
        {
            for (int i = 0; i < summonCount; i++)
            {
                currentHM = (HomingMissile)CreateProjectile(HomingMissile.Prefab, null, null, null, true);
                currentHM.movement.orbitRadius = orbitRadius;
                currentHM.movement.orbitSpeed = orbitSpeed;
                currentHM.movement.InitOrbitAngle(Globals.GetCirclePositionVector(summonCount, i + spawnSeed), true);
                currentHM.flyTime = duration;
                currentHM.homingDelay = homingDelay + (i * 0.05f);
                currentHM.anim.Play("Spawn", -1, 0.0f);
            }
        }
    }

    public class SummonIceSeekersState : SkillState
    {
        public SummonIceSeekersState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            // odPauseValue is passed as the fifth animation time here instead of a fixed number.
            SetAnimTimes(0.0f, 0.2f, 0.2f, 0.55f, odPauseValue, 1f);
        }
        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public static string staticID = "SummonIceSeekers";

        int spawnCount;
        Vector2 spawnLoc;
        float throwRange = 1.5f;
        IceSeeker currentIS, previousIS;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Empowered casts throw one extra seeker.
            spawnCount = skillData.GetValue<int>("spawnCount");
            if (IsEmpowered)
            {
                spawnCount += 1;
            }
            spawnLoc = parent.transform.position;
            // Cleared before the loop so the chain of links starts fresh on each cast.
            previousIS = null;
            for (int i = 0; i < spawnCount; i++)
            {
                // All seekers start at the player and are thrown to evenly spaced points on a
                // circle of radius 1.5 around the player.
                currentIS = ChaosInst<IceSeeker>(IceSeeker.Prefab, spawnLoc);
                currentIS.ClusterID = parent.skillCategory;
                currentIS.attack.SetAttackInfo(parent.skillCategory, skillID);
                currentIS.thrownItem.targetPosition = spawnLoc + Globals.GetCirclePositionVector(spawnCount, i) * throwRange;
                PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(4, (Vector3)(spawnLoc + Vector2.up));
                currentIS.name += parent.skillCategory;
                // The first seeker is given the player's transform twice and the summons list.
                // Each later seeker gets the previous seeker's transform and no list, so the
                // seekers are linked in spawn order.
                if (i == 0)
                {
                    currentIS.SetTransforms(parent.transform, parent.transform, parent.playerSummonsList);
                }
                else
                {
                    currentIS.SetTransforms(parent.transform, previousIS.transform, null);
                }
                previousIS = currentIS;
            }
            SoundManager.PlayAudioWithDistance("StandardThrow", spawnLoc);
            SoundManager.PlayAudioWithDistance("IceSwordSwing", spawnLoc);
            CameraController.ShakeCamera(0.3f);
        }
    }

    public class SummonIceSwordState : SkillState
    {
        public SummonIceSwordState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            // Cooldown does not start on entry for this skill.
            startCooldownOnEnter = false;
            SetAnimTimes(0.0f, 0.2f, 0f, 0.6f, 0.8f, 1f);
        }
        public override string OnEnterAnimStr => parent.ForehandAnimStr;
        public static string staticID = "SummonIceSword";

        Transform rotatorTrans;
        IceSword currentIS;
        bool swingStarted;
        BoolVarStatMod skillIgnoreMod = new BoolVarStatMod("iceSwordIgnoreMod", true, 10);

        /// <summary>
        /// The ignore-hurt modifier turned on here is turned off in OnExit, and the two must stay
        /// paired or the player would remain immune to hurt after the swing.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.health.ToggleIgnoreHurt(skillIgnoreMod, true);
            swingStarted = false;
        }

        /// <summary>
        /// A dash cancel is checked before the base update, so dashing can cut the swing short.
        /// </summary>
        public override void Update()
        {
            if (CancelToDash()) return;
            base.Update();
        }

        /// <summary>
        /// Until the swing begins, the forehand animation is replayed from animStartTime on every
        /// physics step, which holds the player's pose. currentIS is set only in ExecuteSkill; once
        /// it exists and its AnimPlayed(1) check passes, the Swing clip starts at speed 1.25 and
        /// the hold ends.
        /// </summary>
        public override void FixedUpdate()
        {
            if (!swingStarted)
            {
                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);

                if (currentIS != null && currentIS.anim.AnimPlayed(1))
                {
                    swingStarted = true;
                    currentIS.anim.speed = 1.25f;
                    currentIS.anim.Play("Swing", -1, 0f);
                    SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position);
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.health.ToggleIgnoreHurt(skillIgnoreMod, false);
            // The sword is told to end its swing only if it still exists when the state exits.
            if(currentIS != null && currentIS.gameObject != null)
            {
                currentIS.EndSwing();
            }
        }

        /// <summary>
        /// A new rotator object at the attack origin is turned toward -inputVector and the sword is
        /// attached to it, so the swing arc is aimed by rotating the rotator. Unless the player
        /// faces left, the rotator is mirrored on X. The sword's animation plays at double speed
        /// until the swing switches it to 1.25.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            rotatorTrans = new GameObject("IceSwordRotator").transform;
            rotatorTrans.position = parent.attackOriginTrans.position;
            rotatorTrans.localEulerAngles = Globals.GetRotationVector(-inputVector);
            currentIS = ChaosInst<IceSword>(IceSword.Prefab, null, null, rotatorTrans);
            currentIS.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentIS.anim.speed = 2f;
            if (parent.facingDirection != FacingDirection.Left)
            {
                rotatorTrans.localScale = new Vector3(-1.0f, 1f, 1f);
            }
        }
    }

    public class SummonIceWaveState : SkillState
    {
        public SummonIceWaveState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;
            hasSignatureVariant = true;
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }
        public static string staticID = "SummonIceWave";

        IceWaveBase currentIW;
        Vector2 spawnPosition, perpendVec;
        float spawnRange = 1.25f;
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Ultimate casts use skill level 2 and also add two more waves, one perpendicular
            // spawnRange on each side of the main one, all moving the same way.
            SetSkillLevel(isUltimate ? 2 : 1);
            spawnPosition = (Vector2)(parent.transform.position) + inputVector * spawnRange;
            SummonIceWave(spawnPosition, inputVector);
            if (isUltimate)
            {
                perpendVec = Globals.GetPerpendicular(inputVector) * spawnRange;
                SummonIceWave(spawnPosition + perpendVec, inputVector);
                SummonIceWave(spawnPosition - perpendVec, inputVector);
            }
        }

        /// <summary>
        /// Each wave starts at its origin with spacing 1.25 and a 0.0625 spawn rate. Its length
        /// comes from skillData, plus 2 when empowered, and it sends back a return wave, 3 of them
        /// on ultimate casts. The camera shakes once per wave, so ultimate casts shake three times.
        /// </summary>
        private void SummonIceWave(Vector3 givenPosition, Vector2 givenVector)
        {
            currentIW = ChaosInst<IceWaveBase>(IceWaveBase.Prefab, givenPosition);
            currentIW.moveVector = givenVector;
            currentIW.SetSkillData(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentIW.spawnAtOrigin = true;
            currentIW.spacing = 1.25f;
            currentIW.spawnRate = 0.0625f;
            currentIW.maxWaveCount = skillData.GetValue<int>("spawnCount");
            currentIW.spawnReturnWave = true;
            if (IsEmpowered)
            {
                currentIW.maxWaveCount += 2;
            }
            if (isUltimate)
            {
                currentIW.returnWaveCount = 3;
            }
            CameraController.ShakeCamera(0.4f);
        }
    }

    public class SummonLightningStormState : SkillState
    {
        public SummonLightningStormState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            cancelThreshold = 0.35f;
            // alwaysOn marks the storm as a persistent skill; cancelThreshold is set to 0.35 here.
            alwaysOn = true;
        }

      
        public static string staticID = "SummonLightningStorm";

        LightningStorm stormInstance;
        bool instanceExists, overdriveMode;
        bool overdriveStatus, overdriveStatusCache;
        float strikeChance = 0.12f, strikeDelay = 0.2f;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is (overdriveReady &amp;&amp;
        /// isSignature) || isUltimate. The live storm is updated only when the result differs from
        /// the cached value: overdrive sets its animation speed to 4, and leaving overdrive sets it
        /// back to 1. The same result is returned as readiness.
        /// </summary>
        public override bool IsReady()
        {
            overdriveStatus = parent.overdriveReady && isSignature || isUltimate;
            if (stormInstance != null && overdriveStatus != overdriveStatusCache)
            {
                overdriveStatusCache = overdriveStatus;
                if (overdriveStatus)
                {
                    stormInstance.overdriveReady = true;
                    stormInstance.SetAnimSpeed(4.0f);
                }
                else
                {
                    stormInstance.overdriveReady = false;
                    stormInstance.SetAnimSpeed(1.0f);
                }
            }
            return overdriveStatus;
        }

        public override void OnEnter()
        {
            // With a storm already active, entering again only fires BoltDeluge on ultimate casts
            // and returns before base.OnEnter, so no second storm is created.
            if (stormInstance != null && instanceExists)
            {
                if (isUltimate)
                {
                    parent.anim.Play("SummonDown");
                    stormInstance.BoltDeluge();
                }
                return;
            }

            // A new storm is attached to the player. It is handed skill data, the parent's health
            // and entity, and the summons list object as its do-not-target list, so summons added
            // later are covered too. base.OnEnter runs last, after instanceExists is set.
            stormInstance = Globals.ChaosInst<LightningStorm>(LightningStorm.Prefab, parent.transform, parent.transform.position);
            stormInstance.skillCategory = parent.skillCategory;
            stormInstance.skillID = skillID;
            stormInstance.skillLevel = currentLevel;
            stormInstance.parentHealth = parent.health;
            stormInstance.parentEntity = parent;
            stormInstance.doNotTargetList = parent.playerSummonsList;
            stormInstance.strikeChance = strikeChance;
            stormInstance.strikeDelay = strikeDelay;
            instanceExists = true;
            stormInstance.transform.SetParent(parent.transform);
            base.OnEnter();
        }

        public override void Update()
        {
            // On ultimate casts, the state first tries to cancel into another skill and otherwise
            // stays until the parent's AnimPlayed(1) check passes; only then may it exit normally.
            if(isUltimate)
            {
                if (CancelToSkills(false))
                {
                    return;
                }
                else if(!parent.anim.AnimPlayed(1))
                {
                    return;
                }
            }
            ExitToSkillOrRunOrIdle();
        }

        public override void OnExit()
        {
            // Ultimate casts leave the storm running on exit. Other casts destroy it and reset the
            // overdrive cache to false, so that the next storm gets its overdrive speed applied by
            // IsReady when overdrive is active.
            if (isUltimate)
            {
                return;
            }
            if (stormInstance != null && instanceExists)
            {
                stormInstance.DestroySelf();
                instanceExists = false;
                overdriveStatusCache = false;
            }
        }
    }

    public partial class SummonMeteorStrikeState : SkillState
    {
        public SummonMeteorStrikeState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }
        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        MeteorStrike currentMS;
        MeteorWave currentMW;
        string dropDirectionStr;
        float spawnDist = 3.5f, animSpeed = 1.25f;
        float ultSpawnRate = 0.125f;
        int ultSpawnCount = 4;

        /// <summary>
        /// The base call updates IsEmpowered first; empowered casts then use an animation speed of
        /// 10 instead of 1.25.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            animSpeed = IsEmpowered ? 10 : 1.25f;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Ultimate casts use skill level 2.
            SetSkillLevel(isUltimate ? 2 : 1);
            // The drop animation name is the opposite of the facing side: facing right gives
            // "DropLeft", facing left gives "DropRight", and any other facing gives plain "Drop".
            switch(parent.facingDirection)
            {
                case FacingDirection.Right:
                    dropDirectionStr = "DropLeft";
                    break;
                case FacingDirection.Left:
                    dropDirectionStr = "DropRight";
                    break;
                default:
                    dropDirectionStr = "Drop";
                    break;
            }

            // Ultimate casts start a meteor wave at the player's feet. Other casts drop one meteor
            // spawnDist (3.5) times inputVector ahead of the player.
            if(isUltimate)
            {
                SummonMeteorWave(parent.transform.position);
            }
            else
            {
                SummonMeteor((Vector2)parent.transform.position + (inputVector * spawnDist));
            }
        }
    }
}
