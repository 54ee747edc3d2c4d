/*
 * Fires charged chaos balls, with at most three alive at once. IsReady prunes destroyed balls
 * before counting, so a slot frees up when a ball is gone. ExecuteSkill fires one ball at the
 * current chargeLevel and pushes the player back on charged shots. It also starts the
 * ChargeChaosBuster coroutine on the player.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player
{
    // UseChaosBuster
    public partial class UseChaosBuster : ProjectileAttackState
    {
        private List<ChaosBall> currentCBs = new List<ChaosBall>(maxProjectiles);
        private const int maxProjectiles = 3;

        // other params
        private float moveSpeed = 10f;

        // charge params
        private float chargeTime;

        private int chargeLevel;

        private int maxChargeLevel;

        /// <summary>
        /// Four thresholds give a maxChargeLevel of 3.
        /// </summary>
        private float[] chargeThresholds = { 0.5f, 1.25f, 1.5f, 2f };

        private ChaosQuickStopwatch chargeTimer;

        public UseChaosBuster(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isBasic = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, odPauseValue, 1f);

            allowSelfTransition = true;
            allowRepeating = false;

            chargeTimer = new ChaosQuickStopwatch(1);

            maxChargeLevel = chargeThresholds.Length - 1;
        }

        public override bool IsReady()
        {
            // Destroyed balls compare equal to null under Unity, so this removes them before the
            // limit check.
            currentCBs.RemoveAll(p => p == null);
            return base.IsReady() && currentCBs.Count < maxProjectiles;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CreateChaosBall();

            if (chargeLevel > 0)
            {
                parent.movement.moveVector = -inputVector;
                // Recoil speed scales with charge: level 1 gives 10 * 1 / 3, about 3.33, and level
                // 3 gives the full 10.
                parent.movement.MoveToMoveVector(moveSpeed * chargeLevel / maxChargeLevel);
            }

            parent.StartCoroutine(ChargeChaosBuster());
        }

        private void CreateChaosBall()
        {
            SoundManager.PlayAudioWithDistance("ChaosBall", parent.transform.position, null, 24f);

            ChaosBall cb = (ChaosBall)CreateProjectile(ChaosBall.Prefab, parent.attackOriginTrans.position);
            cb.attackBox.SetAttackInfo(parent.skillCategory, skillID, chargeLevel);
            // Sub-projectiles grow with the square of charge: level 0 gives 0, level 2 gives 4,
            // level 3 gives 9.
            cb.subProjCount = (int)Mathf.Pow(chargeLevel, 2f);

            FireProjectile(cb, inputVector);

            currentCBs.Add(cb);
        }
    }
}
