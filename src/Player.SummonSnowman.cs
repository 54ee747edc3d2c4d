/*
 * Player skill state that spawns a Snowman ally near the player when the skill executes. The
 * snowman's attack uses this skill's ID at level 1, and when empowered its lifetime, attack range
 * and animation speed are modified.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonSnowman : SkillState
    {
        public static string staticID = "SummonSnowman";
        private Snowman currentSM;

        private Vector2 spawnLocation;
        private NumVarStatMod empoweredAnimMod;

        public SummonSnowman(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.4f, 0.8f, 0.9f, 1f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // A zero vector is treated as "no spot found", and the snowman then spawns on the
            // player instead.
            spawnLocation = GetAvailableNearbyLocation(parent.transform.position);
            if (spawnLocation == Vector2.zero)
            {
                spawnLocation = parent.transform.position;
            }

            currentSM = this.ChaosInst<Snowman>(Snowman.Prefab, spawnLocation);
            currentSM.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentSM.parentObject = parent.gameObject;

            // Empowered snowmen get 1.5 times the lifetime and attack range, so a 10 second
            // lifetime becomes 15.
            if (IsEmpowered)
            {
                currentSM.lifeTime *= 1.5f;
                currentSM.attackRange *= 1.5f;

                // The animation speed modifier is created lazily on the first empowered cast and
                // reused for every later snowman.
                if (empoweredAnimMod == null)
                {
                    empoweredAnimMod = new NumVarStatMod(skillID, 0.5f, 10,
                        VarStatModType.Multiplicative, false, false);
                }

                currentSM.animSpeedHandler.Modify(empoweredAnimMod);
            }
        }
    }
}
