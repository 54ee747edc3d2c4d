/*
 * Holds the boulder shield summon's setup: eight boulders, 3.75 duration, orbit radius 1.75 and
 * speed 4, a list for spawned shields, and the ground-slam entry animation. PSysSettings builds
 * one particle override the first time it is read (start speed -20, radius 6, lifetime 0.25).
 * Every instance shares it afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

//Custom
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public partial class SummonBoulderShield : SkillState
    {
        int summonCount = 8;
        float summonDuration = 3.75f;
        float orbitRadius = 1.75f;
        float orbitSpeed = 4f;

        List<BoulderShield> bsList = new List<BoulderShield>();
        float angleCoefficient;
        float spawnAngle;
        Vector2 spawnOffset;
        BoulderShield currentBS;

        /// <summary>
        /// Static, so all instances share one override.
        /// </summary>
        static ParticleSystemOverride _pSysSettings;

        ParticleEffect formEffect;

        Vector2 hurtBoxPosition;

        public SummonBoulderShield(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
        }

        static ParticleSystemOverride PSysSettings
        {
            get
            {
                // Created only on first access; later reads return the same object.
                if (_pSysSettings == null)
                {
                    _pSysSettings = new ParticleSystemOverride();
                    _pSysSettings.startSpeed = -20f;
                    _pSysSettings.radius = 6f;
                    _pSysSettings.startLifetime = 0.25f;
                }

                return _pSysSettings;
            }
        }

        public override string OnEnterAnimStr { get => parent.GSlamAnimStr; }
    }
}
