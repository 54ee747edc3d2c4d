/*
 * Player melee summon state for skeleton minions. A normal cast sets skill level 1 and uses the
 * base summon logic with maxSummonCount 2. The ultimate sets level 2 and keeps a single larger ult
 * minion with slower animation and several status immunities, replacing any previous live one.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonSkeletonMinionState : BaseSummonState
    {
        public static string staticID = "SummonSkeletonMinion";

        /// <summary>
        /// The single ultimate minion; it is kept between casts so the next ultimate can replace
        /// it.
        /// </summary>
        private BasicMinion ultMinion;

        /// <summary>
        /// Multiplicative -0.25 modifier applied to the ult minion's animation speed handler.
        /// </summary>
        private NumVarStatMod animSpeedMod;

        private float ultMinionScale = 1.25f;

        public SummonSkeletonMinionState(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            hasSignatureVariant = true;

            animSpeedMod = new NumVarStatMod(staticID, -0.25f, 10, VarStatModType.Multiplicative, false, false);

            minionPrefab = ChaosBundle.Get("Assets/Prefabs/Allies/SkeletonMinion.prefab");
            maxSummonCount = 2;
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void SummonAllMinions()
        {
            if (isUltimate)
            {
                SetSkillLevel(2);

                // If there's already a summoned ult minion, destroy it first
                if (ultMinion != null && ultMinion.currentStateName != "Dead")
                {
                    ultMinion.DestroyMinion();
                }

                ultMinion = SummonMinion();
                // The scale multiplies the prefab's own scale, so a scale of 1 becomes 1.25.
                ultMinion.transform.localScale *= ultMinionScale;
                ultMinion.animSpeedHandler.Modify(animSpeedMod);

                // The ult minion is made to ignore hurt plus poison, burn, slow, freeze and shock.
                ultMinion.health.ignoreHurtVarStat.AddMod(Health.baseIgnoreMod);
                ultMinion.health.ignorePoison = true;
                ultMinion.health.ignoreBurn = true;
                ultMinion.health.ignoreSlow = true;
                ultMinion.health.ignoreFrozenState = true;
                ultMinion.health.ignoreShock = true;

                // Returning here skips the base summon, so an ultimate cast creates only this one
                // minion.
                return;
            }

            SetSkillLevel(1);
            base.SummonAllMinions();
        }
    }
}
