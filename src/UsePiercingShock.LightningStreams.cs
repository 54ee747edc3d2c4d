/*
 * Spawns the lightning streams for the piercing shock skill from a point half a unit ahead of the
 * attack origin along the input direction. HandleLightningStreams uses targetHitCount to decide
 * whether to build only the main stream or extra streams as well, and fires the start effects.
 * CreateLightningStream configures each stream, stores it in currentLS and adds it to lsList. The
 * trail effect uses the main stream's target location, so that stream must exist before the trail
 * is emitted.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity {
    public partial class UsePiercingShock : SkillState {
        #region Custom Variables
        public static string staticID = "UsePiercingShock";
        #endregion

        #region Class Methods
        private void HandleLightningStreams() {
            // Nothing is created when no targets were counted, so the empowered bonus and the cap
            // below only apply to a positive count.
            if (targetHitCount <= 0) {
                return;
            }

            // Empowered adds one target before the cap: 3 becomes 4, while 5 becomes 6 and is
            // clamped back to 5.
            if (IsEmpowered) {
                targetHitCount++;
            }
            targetHitCount = Mathf.Min(5, targetHitCount);

            atkPosition = parent.attackOriginTrans.position + (Vector3)inputVector * 0.5f;

            // create main lightning stream
            mainLS = CreateLightningStream(atkPosition, streamHitCount);

            LightningBurst.CreateBurst(atkPosition);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, atkPosition, LightningAuraEffect.SmallMedAuraOverride);

            // Reads mainLS.targetLocation, so this must come after the main stream is created.
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail").Emit(atkPosition, mainLS.targetLocation, delayTime:0);

            lightningStartEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningStart");
            lightningStartEffect.Play(emissionRate:8f, position:atkPosition + (inputVector * odPauseValue), 
            localEulerAngles:Globals.GetRotationVector(inputVector));

            // A single target stops after the main stream; only two or more targets add the extra
            // streams.
            if (targetHitCount <= 1) {
                return;
            }

            // Extra streams hit no more often than the main stream: with streamHitCount 3 and
            // targetHitCount 5 this gives 3.
            calcHitCount = Mathf.Min(streamHitCount, targetHitCount);
            perpendVec = Globals.GetPerpendicular(inputVector) * 0.25f;

            // create parent stream
            CreateLightningStream(atkPosition, calcHitCount, LightningStreamType.CompactSectionedTrail);

            // create side streams
            CreateLightningStream(atkPosition, calcHitCount, LightningStreamType.Default, false);
        }

        private LightningStream CreateLightningStream(Vector2 givenPosition, int givenCount, 
        LightningStreamType streamType = LightningStreamType.Default, bool emitParticles = true) {
            currentLS = this.ChaosInst<LightningStream>(LightningStream.Prefab, 
                                                          givenPosition,
                                                          Globals.GetRotationQuaternion(inputVector));
            // The end point comes from a linecast against the upper wall layer over streamRange
            // along the input direction.
            currentLS.targetLocation = Globals.GetLinecastVector(givenPosition, givenPosition + inputVector * streamRange, ChaosCollisions.layerUpperWall);
            currentLS.hitCount = givenCount;
            currentLS.hitInterval = streamInterval;
            currentLS.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentLS.attack.knockbackOverwriteVector = inputVector;
            currentLS.emitParticles = emitParticles;
            currentLS.streamType = streamType;
            // Only default-type streams use the end emitter.
            if (streamType == LightningStreamType.Default) {
                currentLS.useEndEmitter = true;
            }

            // Streams that hit more than once get a wider attack of 1.2.
            if (givenCount > 1) {
                currentLS.attackWidth = 1.2f;
            }

            lsList.Add(currentLS);

            return currentLS;
        }
        #endregion
    }
}
