/*
 * Tints leaf particles from a fixed palette, then hands emission to the base effect. EmitSingle
 * and both PlaySingle overloads first run ApplyLeafColor, which fills in a start color only when
 * the caller's override lacks one. They then pass that override to the inherited Emit or Play.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeafEmitter : ParticleEffect
{
    public enum LeafColor
    {
        Green,
        Purple,
        YellowGreen,
        LightGreen,
    };

    /// <summary>
    /// ApplyLeafColor indexes this dictionary directly, so any LeafColor value without an entry
    /// here throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<LeafColor, Color32> leafColors = new Dictionary<LeafColor, Color32>() {
        { LeafColor.Green, new Color32(123, 193, 82, 255) },
        { LeafColor.YellowGreen, new Color32(158, 171, 102, 255) },
        { LeafColor.Purple, new Color32(197, 126, 192, 255) },
        { LeafColor.LightGreen, new Color32(115, 161, 97, 255) },
    };

    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, float? sortYOffset = null, LeafColor leafColor = LeafColor.Green)
    {
        overrides = ApplyLeafColor(overrides, leafColor);
        Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    }

    public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, bool loop = true)
    {
        // Forwards to the leafColor overload below with LeafColor.Green.
        PlaySingle(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, LeafColor.Green);
    }

    public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, LeafColor leafColor = LeafColor.Green)
    {
        overrides = ApplyLeafColor(overrides, leafColor);
        Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime);
    }

    public ParticleSystemOverride ApplyLeafColor(ParticleSystemOverride pSysOverride = null, LeafColor leafColor = LeafColor.Green)
    {
        // Brightens the base color by a random factor between 1.0 and 1.2, so leaves differ
        // slightly. For Green, red 123 becomes between 123 and 147 (147.6 truncated by the byte
        // cast). The brightest channel, Purple's 197, peaks at 236, so no channel passes 255.
        float colorMultiplier = Random.Range(1.0f, 1.2f);
        Color32 startColor = new Color32((byte)(leafColors[leafColor].r * colorMultiplier), (byte)(leafColors[leafColor].g * colorMultiplier), (byte)(leafColors[leafColor].b * colorMultiplier), leafColors[leafColor].a);


        // A null override becomes a new one carrying only this color. A given override keeps its
        // own start color if set; otherwise that same object is filled in and returned.
        if (pSysOverride == null)
        {
            pSysOverride = new ParticleSystemOverride { startColor = startColor };
        }
        else
        {
            if (pSysOverride.startColor == null)
            {
                pSysOverride.startColor = startColor;
            }
        }

        return pSysOverride;
    }
}
