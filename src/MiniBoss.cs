/*
 * Builds a mini-boss on top of Enemy: health scaled by difficulty, a claimed health bar, an aura,
 * a palette swap and nested states for readying, hurt, death and regeneration. Whether it can be
 * hurt is toggled through AllowHurtState, which sets one shared modifier on the health component's
 * ignore-hurt and ignore-knockback stats. The Ready state and hurt resets turn hurting off, while
 * the Regen and Dead states turn it on. The Hurt state keeps a combo counter across back-to-back
 * hurt entries and extends its stopwatch by a shrinking amount for each hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Chaos.AnimatorExtensions;


public class MiniBoss : Enemy
{
    [HideInInspector]
    public EnemyHealthBar healthBar;
    [HideInInspector]
    public MiniBossAura auraEmitter;
    [HideInInspector]
    public string bossDisplayName = string.Empty;
    /// <summary>
    /// When the boss enters its dead state, each entry here is killed and null entries are skipped.
    /// </summary>
    protected List<Entity> summonedEnemies = new List<Entity>();

    /// <summary>
    /// AllowHurtState passes this one instance to both ignore stats.
    /// </summary>
    private BoolVarStatMod bossIgnoreMod = new BoolVarStatMod("BossIgnoreMod", true);

    public override void InitComponents()
    {
        base.InitComponents();

        // Example: a DifficultyValue of 0.5 gives a mod value of 75.
        health.healthStat.AddMod(new NumVarStatMod("MiniBossHP", 150 * DifficultyValue));

        healthBar = Globals.ChaosInst<EnemyHealthBar>(EnemyHealthBar.Prefab);
        healthBar.Claim(this);
        healthBar.gameObject.SetActive(false);
        // bossDisplayName is read here, so it must be set before InitComponents runs.
        healthBar.SetName(bossDisplayName);
        healthBar.FadeIn();
    }

    public override void Start()
    {
        base.Start();

        targetGroup = GameController.players;
        onlyTargetPlayers = true;
        chestLootTableID = "TreasureChestMiniBoss";
        lineOfSightLayerMask = 0;

        if (spriteRenderer.material.HasProperty("_PaletteCount"))
        {
            int palCount = (int)spriteRenderer.material.GetFloat("_PaletteCount");

            // Palette 6 is used only when the material holds more palettes than EnemyElementCount
            // + 1; otherwise the palette index is left unchanged.
            if (palCount > EnemyElementCount + 1)
            {
                spriteRenderer.material.SetFloat("_PaletteIndex", 6);
                paletteIndex = 6;
            }
        }

        auraEmitter = PoolManager.GetPoolItem<MiniBossAura>("MiniBossAura");
        StartAura();
    }

    public void StartAura()
    {
        auraEmitter.Play(2f, transform.position, hurtBoxTransform);
    }

    public virtual void AllowHurtState(bool status = true, bool skipBreakEffect = false, bool skipOutline = false)
    {
        if (health == null)
            return;

        // The modifier value is the opposite of status, so passing false makes the boss ignore
        // hurt and knockback.
        health.ignoreHurtVarStat.Modify(bossIgnoreMod, !status);

        health.ignoreKnockbackVarStat.Modify(bossIgnoreMod, !status);

        health.flashRedOnHit = status;
        health.faceHurtDirection = status;

        if (!skipOutline)
        {
            SetOutlineColor(!status);
        }

        // Armor break particles appear only when the boss becomes hurtable, the effect isn't
        // skipped and the current state name does not contain "Dead".
        if (status && !skipBreakEffect && !fsm.currentStateName.Contains("Dead"))
        {
            PoolManager.GetPoolItem<ParticleEffect>("ArmorDissipateEffect").Emit(15, transform.position);
        }
    }

    public virtual void SetOutlineColor(bool status)
    {
        // A running flash is stopped first, so two coroutines never write the outline at the same
        // time.
        if (armorFlashInCoroutine != null)
            StopCoroutine(armorFlashInCoroutine);

        if (spriteRenderer != null)
        {
            if (status)
                armorFlashInCoroutine = StartCoroutine(flashInOutline(armorCastColor, armorCastColor2));
            else
            {
                spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
                spriteRenderer.material.SetColor("_OutlineColor2", Color.clear);
            }
        }
    }

    private void OnDestroy()
    {
        if (auraEmitter != null)
            auraEmitter.Stop();
    }

    public class MiniBossReadyState : State<MiniBoss>
    {
        public int readyStopwatchID;
        public string animName = string.Empty;

        public MiniBossReadyState(string newName, FSM newFSM, MiniBoss newEnt)
            : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            if (animName != string.Empty)
            {
                parent.anim.PlayDirectional(animName);
            }

            // Mathf.Lerp clamps its t value: difficulty 0 waits 0.75, 0.5 waits 0.625 and 1 waits
            // 0.5.
            readyStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0.75f, 0.5f, parent.DifficultyValue));
            parent.AllowHurtState(false);
        }

        public override void Update()
        {
            if (ChaosStopwatch.Check(readyStopwatchID))
            {
                parent.HandleExitTransitions();
            }
        }
    }

    public class MiniBossHurtState : Enemy.EnemyHurtState
    {
        public float baseHurtDuration;
        public float maxHurtDuration;
        public int hurtStopwatchID;
        public AttackInfo lastAttackInfo;
        public NumVarStatMod kbMod;
        public int hitCounter;

        private bool varsSet;
        public MiniBoss parent;

        public string animName = "Hurt";
        public float durationIncreaseMultiplier = 0.75f;
        public float stunOverrideValue = 2f;
        public float hitToDmgRatio = 0.02f;

        public int minComboCount = 5;

        public MiniBossHurtState(string newName, FSM newFSM, MiniBoss newEnt)
            : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            kbMod = new NumVarStatMod("BossKnockback", 0.25f, 10, VarStatModType.Override, false, false);
            Reset();
        }

        public virtual void SetHurtVars()
        {
            // Example: difficulty 0 gives base 1 and max 2, and difficulty 1 gives 0.625 and 1.25.
            baseHurtDuration = Mathf.Lerp(1f, 0.625f, parent.DifficultyValue);
            maxHurtDuration = baseHurtDuration * 2;
            parent.health.knockbackModifierStat.AddMod(kbMod);
        }

        public override void OnEnter()
        {
            // The values are set on the first entry only, so kbMod is added to the knockback stat
            // once rather than on every hit.
            if (!varsSet)
            {
                varsSet = true;
                SetHurtVars();
            }

            if (animName != string.Empty)
            {
                parent.anim.Play(animName);
            }

            PlayHurtAudio();
            lastAttackInfo = parent.health.lastAttack;
            // Entering from another state starts a new combo, while re-entering Hurt from Hurt
            // extends the running stopwatch.
            HandleDurationIncrease(fsm.previousStateName != name);
            HandleStunEffect();

            if (parent.health != null)
            {
                parent.ApplyKnockback(lastAttackInfo);
            }

            if (hitCounter >= minComboCount)
            {
                // The notice shows from the fifth consecutive counted hit onward.
                GameUI.BroadcastNoticeMessage(hitCounter + TextManager.GetUIText("bossRoom-comboCounter"), 3f);
            }
        }

        public override void Update()
        {
            exitHurtState = ChaosStopwatch.Check(hurtStopwatchID);
            
            if (exitHurtState)
            {
                if (hitCounter >= minComboCount)
                {
                    GameController.stageTitleUI.AnnounceCombo(hitCounter);

                    // The achievement needs a combo of at least 50 hits when the hurt state ends.
                    if (hitCounter >= 50)
                    {
                        AchievementManager.UnlockAchievement(Achievement.HitSpellCombo);
                    }
                }

                ExitTransition();
            }
        }

        public override void OnExit()
        {
            // Reset runs only when the next state is not a hurt state, so chained hits keep
            // hitCounter and the stun effect.
            if (!parent.fsm.nextStateName.Contains("Hurt"))
            {
                Reset();
            }
        }

        public override void ExitTransition()
        {
            if (fsm.HasState("Ready"))
            {
                fsm.ChangeState("Ready");
            }
            else
            {
                parent.HandleExitTransitions();
            }
        }

        public virtual void Reset()
        {
            hitCounter = 0;
            parent.AllowHurtState(false);

            if (stunEffect != null)
            {
                // The flag is false when the next state name contains "Dead" or "Fall".
                stunEffect.Stop(!parent.fsm.nextStateName.Contains("Dead") && !parent.fsm.nextStateName.Contains("Fall"));
                stunEffect = null;
            }
        }

        public virtual void HandleDurationIncrease(bool first = false)
        {
            if (first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration);
                return;
            }

            // Hits from skills whose ID contains "Status" extend the timer but do not raise the
            // combo count.
            if (lastAttackInfo != null && !lastAttackInfo.skillID.Contains("Status"))
                hitCounter++;

            // Example at base 1 and max 2: a third hit with 0.4 remaining restarts the timer at
            // 0.75 * 1 / 3 + 0.4 = 0.65; later hits add less each time.
            hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, durationIncreaseMultiplier * baseHurtDuration / (float)hitCounter + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
        }

        public virtual void HandleStunEffect()
        {
            if (stunEffect == null)
            {
                stunEffect = PoolManager.GetPoolItem<StunEffect>();
                stunEffect.fullStunOverride = stunOverrideValue;
                stunEffect.Play(hurtStopwatchID, parent.transform, Vector3.up * 3.25f);
            }
            else
            {
                // An existing effect is retimed to the new stopwatch instead of spawning another
                // effect.
                stunEffect.Readjust(-1f, hurtStopwatchID);
            }
        }
    }

    public class MiniBossDeadState : Enemy.EnemyDeadState
    {
        public MiniBoss parent;

        public MiniBossDeadState(string newName, FSM newFSM, MiniBoss newEnt)
            : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            if (parent.auraEmitter != null)
            {
                parent.auraEmitter.Stop();
            }

            parent.AllowHurtState(true);
            base.OnEnter();

            foreach (Entity e in parent.summonedEnemies)
            {
                if (e == null)
                    continue;

                // Setting health to -1 and queuing Dead kills each remaining summon along with the
                // boss.
                e.health.CurrentHealthValue = -1;
                e.fsm.QueueChangeState("Dead");
            }
        }
    }

    public class MiniBossRegenState : Enemy.RegenState
    {
        private NumVarStatMod shieldMod;

        public MiniBoss parent;
        public int shieldValue = 100;

        public MiniBossRegenState(string newName, FSM newFSM, MiniBoss newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
            // With these values, 10 health every 0.25 comes to 40 per second of regen.
            healThreshold = 0.75f;
            healthPerInterval = 10;
            intervalTime = 0.25f;

            // shieldValue is read in the constructor, so changing the field later does not change
            // this modifier.
            shieldMod = new NumVarStatMod("FinalBossShield", shieldValue, 10, VarStatModType.Override);
        }

        public override void OnEnter()
        {
            parent.AllowHurtState(true);
            base.OnEnter();

            // The shield override is added after base OnEnter and removed when the state exits.
            parent.health.shieldStat.AddMod(shieldMod);
            SoundManager.PlayAudioWithDistance("ChaosBarrier", parent.transform.position);
        }

        public override void OnExit()
        {
            base.OnExit();
            StartCooldown();
            parent.health.shieldStat.RemoveMod(shieldMod);
            // After the override is removed, any shield left is set to zero.
            parent.health.shieldStat.CurrentValue = 0;
        }

        public override void ExitTransition()
        {
            base.ExitTransition();

            parent.AllowHurtState(false);
            parent.health.shieldStat.RemoveMod(shieldMod);
            parent.health.shieldStat.CurrentValue = 0;
        }
    }
}
