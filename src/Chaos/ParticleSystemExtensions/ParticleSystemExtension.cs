/*
 * Captures a particle system's transform, start values, emission, looping, renderer sorting, shape
 * and main-module settings into a plain object, and writes them back or applies partial overrides.
 * GetSnapshot builds a ParticleSystemSnapshot through its constructor, and LoadSnapshot writes
 * every captured field back. ApplyOverrides writes only the non-null fields of a
 * ParticleSystemOverride. The shape and sorting helpers skip null values, so both the restore path
 * and the override path call them unconditionally.
 */
using UnityEngine;

namespace Chaos.ParticleSystemExtensions
{
    public static class ParticleSystemExtension
    {
        /// <summary>
        /// Reads the system's current values through the snapshot constructor; pass the result to
        /// LoadSnapshot to put them back later.
        /// </summary>
        public static ParticleSystemSnapshot GetSnapshot(this ParticleSystem pSys)
        {
            return new ParticleSystemSnapshot(pSys);
        }
        public static void LoadSnapshot(this ParticleSystem pSys, ParticleSystemSnapshot pSnapshot)
        {
            // A null system or a null snapshot makes this a no-op.
            if(pSys == null || pSnapshot == null)
                return;
            // Position is restored in world space while rotation and scale are restored as local
            // values, matching what the snapshot constructor read.
            pSys.transform.position = pSnapshot.position;
            pSys.transform.localEulerAngles = pSnapshot.localEulerAngles;
            pSys.startRotation = pSnapshot.startRotation;
            pSys.startRotation3D = pSnapshot.startRotation3D;
            pSys.startColor = pSnapshot.startColor;
            pSys.startSize = pSnapshot.startSize;
            pSys.startSpeed = pSnapshot.startSpeed;
            pSys.transform.localScale = pSnapshot.localScale;
            pSys.emissionRate = pSnapshot.emissionRate;
            pSys.loop = pSnapshot.loop;
            
            SetSortingLayer(pSys, pSnapshot.sortingLayer, pSnapshot.sortingOrder);
            SetRadius(pSys, pSnapshot.radius);
            SetBoxThickness(pSys, pSnapshot.boxThickness);
            SetAngle(pSys, pSnapshot.angle);

            // MainModule is a struct that forwards to the system, so assigning through this local
            // copy still changes the particle system.
            ParticleSystem.MainModule main = pSys.main;

            main.simulationSpace = pSnapshot.simulationSpace;
            main.startLifetime = pSnapshot.startLifetime;
        }
        /// <summary>
        /// Each override field left null keeps the system's current value, and a null override
        /// changes nothing.
        /// </summary>
        public static void ApplyOverrides(this ParticleSystem pSys, ParticleSystemOverride pOverride)
        {
            if(pOverride == null)
                return;
            if(pOverride.position != null)
                pSys.transform.position = (Vector3)pOverride.position;
            if(pOverride.localEulerAngles != null)
                pSys.transform.localEulerAngles = (Vector3)pOverride.localEulerAngles;
            if(pOverride.startRotation != null)
                pSys.startRotation = (float)pOverride.startRotation;
            if(pOverride.startRotation3D != null)
                pSys.startRotation3D = (Vector3)pOverride.startRotation3D;
            if(pOverride.startColor != null)
                pSys.startColor = (Color32)pOverride.startColor;
            if(pOverride.startSize != null)
                pSys.startSize = (float)pOverride.startSize;
            if(pOverride.startSpeed != null)
                pSys.startSpeed = (float)pOverride.startSpeed;
            if(pOverride.localScale != null)
                pSys.transform.localScale = (Vector3)pOverride.localScale;
            if(pOverride.emissionRate != null)
                pSys.emissionRate = (float)pOverride.emissionRate;
            if(pOverride.loop != null)
                pSys.loop = (bool)pOverride.loop;

            //Shape related
            SetRadius(pSys, pOverride.radius);
            // These helpers return early on null, so they are called without a check here.
            SetBoxThickness(pSys, pOverride.boxThickness);
            SetAngle(pSys, pOverride.angle);

            // A null sortingOrder leaves the renderer's order as it is, and a null layer name
            // leaves the layer as it is.
            SetSortingLayer(pSys, pOverride.sortingLayer, pOverride.sortingOrder);

            //Main:
            ParticleSystem.MainModule main = pSys.main;
            if(pOverride.simulationSpace != null)
                main.simulationSpace = (ParticleSystemSimulationSpace)pOverride.simulationSpace;
            if(pOverride.startLifetime != null)
            {
                // The ratio is the new lifetime over the current maximum, so the minimum scales
                // with the maximum. For example, a max of 2 overridden to 4 gives 2, and a max
                // of 4 overridden to 2 gives 0.5.
                float lifeChangePerc = (main.startLifetime.constantMax == 0f) ?
                    0f :
                    (float)pOverride.startLifetime / main.startLifetime.constantMax;

                // The result is a two-constant range from the scaled minimum to the new maximum;
                // with a min of 1 and a max of 2, an override of 4 gives a range of 2 to 4. When
                // the current max is 0 the ratio is 0, so the minimum becomes 0.
                main.startLifetime = new ParticleSystem.MinMaxCurve(main.startLifetime.constantMin * lifeChangePerc, (float)pOverride.startLifetime);
            }
        }

        /// <summary>
        /// Uses the first Renderer found on the system's own object or its children, and writes
        /// only the values that are not null.
        /// </summary>
        public static void SetSortingLayer(this ParticleSystem pSys, string sortingLayer, int? sortingOrder = null)
        {
            Renderer r = pSys.GetComponentInChildren<Renderer>();
            if(sortingLayer != null)
            {
                r.sortingLayerName = sortingLayer;
            }
            if(sortingOrder != null)
            {
                r.sortingOrder = (int)sortingOrder;
            }
        }

        /// <summary>
        /// Shape is a struct handle like the main module, so setting radius on the local copy
        /// updates the system.
        /// </summary>
        public static void SetRadius(ParticleSystem pSys, float? radius)
        {
            if(radius == null)
                return;
            ParticleSystem.ShapeModule shapeModule = pSys.shape;
            shapeModule.radius = (float)radius;
        }
        /// <summary>
        /// Writes the value into the shape module's box size; null leaves the shape unchanged.
        /// </summary>
        public static void SetBoxThickness(ParticleSystem pSys, Vector3? boxThickness)
        {
            if(boxThickness == null)
                return;
            ParticleSystem.ShapeModule shapeModule = pSys.shape;
            shapeModule.box = (Vector3)boxThickness;
        }
        /// <summary>
        /// Sets the shape module's angle; null leaves it unchanged.
        /// </summary>
        public static void SetAngle(ParticleSystem pSys, float? angle)
        {
            if(angle == null)
                return;
            ParticleSystem.ShapeModule shapeModule = pSys.shape;
            shapeModule.angle = (float)angle;
        }
    }
    /// <summary>
    /// Plain copy of a system's state, filled only by its constructor; the public fields can be
    /// edited before the snapshot is passed to LoadSnapshot.
    /// </summary>
    public class ParticleSystemSnapshot
    {
        public Vector3 position;
        public Vector3 localEulerAngles;
        public float startRotation;
        public Vector3 startRotation3D;
        public Color32 startColor;
        public ParticleSystem.MinMaxCurve startLifetime;
        public float startSize;
        public float startSpeed;
        public float radius;
        public Vector3 boxThickness;
        public float angle;
        public Vector3 localScale;
        public float emissionRate;
        public bool loop;
        public string sortingLayer;
        public int sortingOrder;
        public ParticleSystemSimulationSpace simulationSpace;

        public ParticleSystemSnapshot(ParticleSystem pSys)
        {
            position = pSys.transform.position;
            startRotation = pSys.startRotation;
            startRotation3D = pSys.startRotation3D;
            startColor = pSys.startColor;
            startSize = pSys.startSize;
            startSpeed = pSys.startSpeed;
            localScale = pSys.transform.localScale;
            localEulerAngles = pSys.transform.localEulerAngles;

            emissionRate = pSys.emissionRate;
            loop = pSys.loop;

            // Uses the same first-Renderer lookup as SetSortingLayer, so a later restore writes to
            // the renderer that was read here.
            Renderer r = pSys.GetComponentInChildren<Renderer>();
            sortingLayer = r.sortingLayerName;
            sortingOrder = r.sortingOrder;

            ParticleSystem.ShapeModule shapeModule = pSys.shape;
            radius = shapeModule.radius;
            boxThickness = shapeModule.box;
            angle = shapeModule.angle;

            ParticleSystem.MainModule main = pSys.main;

            simulationSpace = main.simulationSpace;
            // The whole MinMaxCurve is kept, so LoadSnapshot restores the lifetime exactly as
            // read. ApplyOverrides instead rebuilds it from two constants.
            startLifetime = main.startLifetime;
        }
    }
}
