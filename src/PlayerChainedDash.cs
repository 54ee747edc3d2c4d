/*
 * Makes a dash that leaves a chain of orbs behind. OnEnter starts a shared chain stopwatch and, if
 * no live orbs remain, places a non-attacking anchor orb at the attack origin. OnExit drops an
 * attacking orb at the landing point. Every orb receives the same stopwatch and the same list, so
 * the orbs and this state work on one chain. If the landing point has line of sight to the first
 * orb, no charges remain and the chain has more than two orbs, a closing orb is placed back on the
 * first orb and the stopwatch is stopped.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos.ListExtensions;

public partial class Player
{
    public class ChainedDash : BaseDashState
    {
        public static new string staticID = "ChainedDash";
        /// <summary>
        /// Base hit count, before the empowered and chain-length bonuses.
        /// </summary>
        int hitCount = 4;
        Vector2 lastPosition;
        float chainDelay = 1;
        ChainedDashOrb currentDO;

        ChaosQuickStopwatch chainStopwatch = new ChaosQuickStopwatch(0f);
        List<Transform> chainTransList = new List<Transform>();

        Vector2 chainPos;
        Vector2 attackPos;

        public ChainedDash(FSM fsm, Player parentPlayer)
        : base(staticID, fsm, parentPlayer)
        {
            hasEmpowered = true;

            InitChargeSkillSettings(3, 0, skillData, this);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (cooldownReady)
            {
                // The window grows with stored charges. For example, 2 charges give 1 + 2 * 0.25 =
                // 1.5 seconds.
                chainStopwatch.SetDelay(chainDelay + cooldownRef.chargeCount * 0.25f);
                chainStopwatch.IsRunning = true;
                // Removes entries whose orbs were destroyed, so Count and the last element refer
                // to live orbs only.
                chainTransList.RemoveNullValues();
                if (chainTransList.Count == 0)
                {
                    CreateChain(parent.attackOriginTrans.position, false);
                }
                // The next attacking orb starts its attack from this point.
                lastPosition = chainTransList[chainTransList.Count - 1].transform.position;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (cooldownReady)
            {
                attackPos = parent.attackOriginTrans.position;
                CreateChain(attackPos);

                if (chainTransList[0] != null)
                {
                    chainPos = chainTransList[0].transform.position;
                    // The loop closes only when nothing on the upper wall and obstacle layer
                    // blocks the line between the first orb and the landing point.
                    if (Entity.HasLineOfSight(chainPos, attackPos, 16, ChaosCollisions.layerUpperWallAndObst))
                    {
                        if (cooldownRef.chargeCount == 0 && chainTransList.Count > 2)
                        {
                            // The closing orb attacks from the landing point back to the first
                            // orb.
                            lastPosition = attackPos;
                            CreateChain(chainPos);

                            //deactivate the chain stopwatch to prevent more chains
                            chainStopwatch.IsRunning = false;
                        }
                    }
                }
            }
        }

        void CreateChain(Vector2 givenPosition, bool givenStatus = true)
        {
            currentDO = ChaosInst<ChainedDashOrb>(ChainedDashOrb.Prefab, givenPosition);
            currentDO.chainStopwatch = chainStopwatch;
            currentDO.createAttack = givenStatus;
            currentDO.parentChainList = chainTransList;
            currentDO.parentID = parent.playerID;
            if (givenStatus)
            {
                currentDO.SetAttackVars(lastPosition, parent.skillCategory, skillID);
                // Hit count grows with chain length. For example, empowered with 3 orbs already
                // listed: 4 + 2 + ceil(3 * 1.48) = 4 + 2 + 5 = 11. It is set per player ID, not
                // per orb.
                ChainedDashOrb.SetHitCount(parent.playerID, hitCount + (IsEmpowered ? 2 : 0) + Mathf.CeilToInt(chainTransList.Count * 1.48f));
            }

            // The orb is added after the hit count is set, so the count does not include the new
            // orb.
            chainTransList.Add(currentDO.transform);
        }
    }
}
