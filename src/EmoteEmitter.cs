/*
 * Maps each emote type to a particle effect assigned on the component and forwards emit, play and
 * stop requests to it. The map is built lazily on first access of EmoteDict and captures the
 * fourteen fields as they are at that moment; reassigning a field afterwards does not change it.
 * Emit adds a pair of music-note effects for the Hum emote when a position is given, and None is
 * ignored by Emit and Play.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmoteEmitter : MonoBehaviour {

    #region Variables

    public ParticleEffect evilLaughEmitter;
    public ParticleEffect awwYisEmitter;
    public ParticleEffect alertEmitter;
    public ParticleEffect laughEmitter;
    public ParticleEffect hmmEmitter;
    public ParticleEffect aaahhEmitter;
    public ParticleEffect humEmitter;
    public ParticleEffect urghEmitter;
    public ParticleEffect omgEmitter;
    public ParticleEffect noEmitter;
    public ParticleEffect wooEmitter;
    public ParticleEffect heartEmitter;
    public ParticleEffect correctEmitter;
    public ParticleEffect wrongEmitter;

    /// <summary>
    /// Protected and read through EmoteDict, which keeps any non-null dictionary, so a subclass can
    /// fill or replace it before first use.
    /// </summary>
    protected Dictionary<EmoteType, ParticleEffect> _emoteDict;

    #endregion
    #region Properties

    public Dictionary<EmoteType, ParticleEffect> EmoteDict {
        get {
            // Built once; a type missing from these assignments throws KeyNotFoundException on
            // lookup, while a listed type whose field was left empty yields a null effect.
            if (_emoteDict == null) {
                _emoteDict= new Dictionary<EmoteType, ParticleEffect>();
                _emoteDict[EmoteType.Aaahh] = aaahhEmitter;
                _emoteDict[EmoteType.Alert] = alertEmitter;
                _emoteDict[EmoteType.AwwYis] = awwYisEmitter;
                _emoteDict[EmoteType.EvilLaugh] = evilLaughEmitter;
                _emoteDict[EmoteType.Hmm] = hmmEmitter;
                _emoteDict[EmoteType.Hum] = humEmitter;
                _emoteDict[EmoteType.Laugh] = laughEmitter;
                _emoteDict[EmoteType.OMG] = omgEmitter;
                _emoteDict[EmoteType.Urgh] = urghEmitter;
                _emoteDict[EmoteType.No] = noEmitter;
                _emoteDict[EmoteType.Woo] = wooEmitter;
                _emoteDict[EmoteType.Heart] = heartEmitter;
                _emoteDict[EmoteType.Correct] = correctEmitter;
                _emoteDict[EmoteType.Wrong] = wrongEmitter;
            }

            return _emoteDict;
        }
    }

    #endregion
    #region Initialization / Update

    /// <summary>
    /// Virtual so a subclass can change how emotes are emitted; the nullable arguments are passed
    /// straight through to ParticleEffect.Emit.
    /// </summary>
    public virtual void Emit(EmoteType emoteType, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null,
        Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Transform followTransform = null) {

        if (emoteType == EmoteType.None) {
            return;
        }

        EmoteDict[emoteType].Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform);

        // The notes need a point to offset from, so Hum without a position emits only the emote
        // itself.
        if (emoteType == EmoteType.Hum && position != null) {
            // Both notes sit 0.75 away from the emote on every axis: one is emitted at once, and a
            // second pooled emitter is played with 1 and 0.25 in the slots Play below fills with
            // emission rate and play time.
            PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter").Emit(1, (Vector3)position + Vector3.one * 0.75f, ParticleEffectOverrides.StartSpeed1p5);
            PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter").Play(1, (Vector3)position + Vector3.one * 0.75f, ParticleEffectOverrides.StartSpeed1p5, 0.25f);
        }
    }

    public void Play(EmoteType emoteType, float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null,
        float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, bool loop = true) {

        if (emoteType == EmoteType.None) {
            return;
        }

        EmoteDict[emoteType].Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop);
    }

    public void Stop(EmoteType emoteType) {
        EmoteDict[emoteType].Stop();
    }

    #endregion
}
