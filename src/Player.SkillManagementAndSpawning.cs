/*
 * Manages a player's skills, state machine, registration in the global player arrays, visibility,
 * reset and teardown. Skills live in skillsDict. InitSkills copies them into the skillIDs and
 * skillStates arrays and fills the six assignedSkills slots from playerData. PickUpSkill,
 * HandleSkillDrop, RemoveSkill and AssignSkillSlot then move skills between those slots, the
 * single stockSkill and dropped loot, raising the matching event handlers on the way. Static
 * helpers spawn players, keep GameController.playerScripts and activePlayers in step, and snap raw
 * stick input to four or eight directions. ModifySkills works through the shared static field
 * modifiedSkillState and clears it before returning.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Chaos.ListExtensions;

public partial class Player : Entity
{
    #region Skill Management
    /// <summary>
    /// Copying Keys and Values separately keeps skillIDs[i] paired with skillStates[i], because a
    /// dictionary's key and value collections enumerate in matching order.
    /// </summary>
    public void InitSkills()
    {
        skillIDs = new string[skillsDict.Keys.Count];
        skillStates = new SkillState[skillsDict.Values.Count];

        skillsDict.Keys.CopyTo(skillIDs, 0);
        skillsDict.Values.CopyTo(skillStates, 0);

        //Set every skill level to 1 at the beginning
        foreach (SkillState skillState in skillsDict.Values)
        {
            // Every call resets all skills, not only the assigned ones, to level 1 and
            // non-ultimate, so running InitSkills again discards levels gained since.
            skillState.SetSkillLevel(1);
            skillState.isUltimate = false;
        }


        // The loops below read playerData.skills[0] through [5], so playerData.skills must hold at
        // least six entries.
        assignedSkills = new SkillState[6];//Magic number...

        //Do a quick check to make sure the skills are assigned properly
        for (int i = 0; i < assignedSkills.Length; ++i)
        {
            // Null or empty IDs count as empty slots and pass the check. An ID fails if it is
            // unknown, or if it sits in the signature slot without a signature variant.
            string curSkillID = playerData.skills[i];
            if (curSkillID != null && curSkillID != string.Empty)
            {
                if (!skillsDict.ContainsKey(curSkillID) || (i == playerData.signatureSkillIndex && !skillsDict[curSkillID].hasSignatureVariant))
                {
                    // A single bad slot resets the whole loadout rather than only that slot.
                    playerData.ResetSkills();
                    break;//No need to do the check for any of the skills, if a discrepancy was found
                }
            }
        }

        // In museum mode the slots stay null from the fresh array, so no skill is assigned or
        // entered.
        if (!Globals.IsMuseum)
        {
            for (int i = 0; i < assignedSkills.Length; ++i)
            {
                // Only the signature slot passes setSignature true, and signatureStatus true marks
                // that skill signature and empowered. For example, with signatureSkillIndex 2,
                // slot 2 calls AssignSkillSlot(2, id, true, true). The other slots leave their
                // skill's signature flag as it is.
                AssignSkillSlot(i, playerData.skills[i], playerData.signatureSkillIndex == i, true);
            }
        }

        //Set cooldown UI
        if (lowerHUD != null && lowerHUD.cooldownUI != null)
        {
            // The cooldown UI is rebuilt after all slots are filled, so it sees the final loadout.
            lowerHUD.cooldownUI.RefreshEntries();
        }
    }

    public void InitData()
    {
        // For example, playerID 0 gives "Player0" for both skillCategory and the GameObject name.
        skillCategory = "Player" + playerID;
        name = skillCategory;

        StatManager.LoadPlayerSkills(playerID.ToString());
    }

    /// <summary>
    /// An empty or unknown skillID leaves newSkill null, which clears the slot. The slot's previous
    /// occupant is exited only if it is alwaysOn and no longer appears in any slot after the
    /// overwrite.
    /// </summary>
    public void AssignSkillSlot(int skillSlotNum, string skillID, bool setSignature = false, bool signatureStatus = false)
    {
        SkillState newSkill = null;
        SkillState lastSkill = null;
        bool checkAlwaysOn = false;

        if (!string.IsNullOrEmpty(skillID) && skillsDict.ContainsKey(skillID))
        {
            newSkill = skillsDict[skillID];
        }

        // The old occupant has to be captured before the next line overwrites the slot.
        if (assignedSkills[skillSlotNum] != null && assignedSkills[skillSlotNum].alwaysOn)
        {
            lastSkill = assignedSkills[skillSlotNum];
            checkAlwaysOn = true;
        }

        assignedSkills[skillSlotNum] = newSkill;

        if (checkAlwaysOn)
        {
            // This search runs after the overwrite, so it looks only at the new loadout. An
            // alwaysOn skill still held in another slot keeps running.
            foreach (var skill in assignedSkills)
            {
                //If skill is still on active list, skip
                if (skill == lastSkill)
                {
                    checkAlwaysOn = false;
                    break;
                }
            }

            if (checkAlwaysOn)
            {
                lastSkill.OnExit();
            }
        }

        if (newSkill != null)
        {
            // When setSignature is false, the skill's isSignature and empowered state are left
            // unchanged.
            if (setSignature)
            {
                newSkill.isSignature = signatureStatus;
                newSkill.SetEmpowered(signatureStatus, EmpowerStatMods.DefaultEmpowerMod);
            }

            // The slot index stored on the skill is what PickUpSkill reads back through
            // GetSkill(...).skillSlot.
            assignedSkills[skillSlotNum].skillSlot = skillSlotNum;

            if (newSkill.alwaysOn)
            {
                newSkill.OnEnter();
            }
        }

        // Handlers are raised even when the slot was cleared, receiving a null skill.
        if (assignSkillSlotEventHandlers != null)
        {
            assignSkillSlotEventHandlers(newSkill, skillSlotNum);
        }

        if (skillSlotNum == -1 || newSkill == null)
        {
            return;
        }

        // NewSpellManager.Remove is reached only for a non-null skill. It receives the skill's ID
        // and signature flag, which pair with the NewSpellManager.Add call in HandleSkillUnlock.
        NewSpellManager.Remove(newSkill.skillID, newSkill.isSignature);
    }

    /// <summary>
    /// A signature pickup is always treated as empowered and first unlocks the signature variant.
    /// If the skill is already owned, a plain pickup drops the owned copy as loot, and an empowered
    /// one keeps its current slot. A new basic or dash skill replaces the current basic or dash and
    /// reuses the slot of the dropped skill. Any other new skill takes the first empty slot, or
    /// goes to stock when no slot is free.
    /// </summary>
    public void PickUpSkill(string givenID, bool isSignature = false, bool isEmpowered = false)
    {
        int skillSlotNum = -1;

        if (isSignature)
        {
            isEmpowered = true;

            HandleSkillUnlock(givenID, true);
        }

        if (HasSkill(givenID))
        {
            if (!isEmpowered)
            {
                HandleSkillDrop(GetSkill(givenID));
            }
            else
            {
                skillSlotNum = GetSkill(givenID).skillSlot;
            }
        }
        else
        {
            // The skillsDict indexer requires givenID to be a key. An unknown ID fails here rather
            // than being ignored.
            if (skillsDict[givenID].isBasic)
            {
                skillSlotNum = HandleSkillDrop(GetBasicSkill());
            }
            else if (skillsDict[givenID].isDash)
            {
                skillSlotNum = HandleSkillDrop(GetDashSkill());
            }
            else
            {
                skillSlotNum = GetEmptySkillSlot();
            }

            if (skillSlotNum > -1)
            {
                AssignSkillSlot(skillSlotNum, givenID);
            }
            else
            {
                // The previous stock skill, if any, is dropped as loot, because the stock holds
                // one skill. For example, with every optional slot full, picking up a third extra
                // skill drops the stocked one and stocks the new one.
                HandleSkillDrop(stockSkill);

                stockSkill = skillsDict[givenID];
            }
        }

        // Empowerment is applied to the dictionary entry, so it also covers a skill that went to
        // stock instead of a slot.
        skillsDict[givenID].SetEmpowered(isEmpowered, EmpowerStatMods.DefaultEmpowerMod);

        lowerHUD.cooldownUI.RefreshEntries();

        // skillSlotNum is still -1 after a stocked pickup or a plain re-pickup, and that value is
        // passed on for the key sprite.
        newItemNoticeUI.Display(TextManager.GetSkillName(givenID), IconManager.GetSkillIcon(givenID), CooldownUI.GetKeySpriteFromSkillSlot(skillSlotNum, inputDevice), true, isSignature, isEmpowered, true);

        if (isEmpowered)
        {
            SoundManager.PlayAudio("BuyEmpoweredArcana");
        }
        else
        {
            SoundManager.PlayAudio("Powerup");
        }

        if (skillPickUpEventHandlers != null)
        {
            skillPickUpEventHandlers(skillsDict[givenID]);
        }
    }

    /// <summary>
    /// A null skill returns -1 without raising events or spawning loot. The caller treats the
    /// returned value as the freed slot to reuse.
    /// </summary>
    private int HandleSkillDrop(SkillState givenSkill)
    {
        if (givenSkill == null)
        {
            return -1;
        }

        if (skillDropEventHandlers != null)
        {
            skillDropEventHandlers(givenSkill);
        }

        Vector3 spawnPos = transform.position;
        int count = 1;
        string skillID = givenSkill.skillID;
        // The empowered flag is read before SetEmpowered(false) below, so the dropped loot keeps
        // the empowerment that the skill state loses.
        bool isEmpowered = givenSkill.IsEmpowered;
        // PvP is detected by a substring of the loaded scene name.
        bool isPvP = Application.loadedLevelName.Contains("PvP");

        LootManager.DropSkill(spawnPos, count, skillID, 0f, 0f, null, isPvP, isEmpowered);

        givenSkill.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);

        // The result of SetSkillSlot() becomes the return value. PickUpSkill assigns the new basic
        // or dash skill into that slot.
        return givenSkill.SetSkillSlot();
    }

    /// <summary>
    /// Unlike HandleSkillDrop, no loot is spawned. A negative slot from SetSkillSlot clears the
    /// stock only if the stock holds this same skill ID. Otherwise the slot is emptied through
    /// AssignSkillSlot with an empty ID, which also exits an alwaysOn skill.
    /// </summary>
    public void RemoveSkill(SkillState givenSkillState)
    {
        if (givenSkillState == null)
        {
            return;
        }

        string skillID = givenSkillState.skillID;

        int slotNum = givenSkillState.SetSkillSlot();

        //If the skill is being stocked
        if (slotNum < 0)
        {
            if (stockSkill.skillID == skillID)
            {
                stockSkill = null;
            }
        }
        else
        {
            // Passing string.Empty makes AssignSkillSlot store null and raise its handlers with a
            // null skill.
            AssignSkillSlot(slotNum, string.Empty);
        }

        givenSkillState.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);

        lowerHUD.cooldownUI.RefreshEntries();

        newItemNoticeUI.Display(TextManager.GetSkillName(skillID), IconManager.GetSkillIcon(skillID), null, true, givenSkillState.isSignature, givenSkillState.IsEmpowered, false);

        SoundManager.PlayAudio("Powerup");

        if (removeSkillEventHandlers != null)
        {
            removeSkillEventHandlers(givenSkillState);
        }
    }

    /// <summary>
    /// If GetAssignedSkill finds nothing, the null is absorbed by the overload's null check.
    /// </summary>
    public void RemoveSkill(string givenID)
    {
        RemoveSkill(GetAssignedSkill(givenID));
    }

    public void HandleSkillUnlock(string givenID, bool isSignature)
    {
        // Unknown IDs are ignored silently.
        if (!skillsDict.ContainsKey(givenID)) return;
        HandleSkillUnlock(skillsDict[givenID], isSignature);
    }

    /// <summary>
    /// The normal unlock and the signature unlock are tracked separately. The signature unlock
    /// needs isSignature, an existing variant and a variant not yet unlocked. If neither flag
    /// flips, nothing is saved, notified or added. For example, the first signature pickup of a
    /// locked skill flips both flags and produces one Signature notice.
    /// </summary>
    public void HandleSkillUnlock(SkillState givenSkill, bool isSignature)
    {
        if (givenSkill == null) return;

        bool normalSkillUnlocked = false, signatureUnlocked = false;

        if (!givenSkill.isUnlocked)
        {
            givenSkill.isUnlocked = true;

            normalSkillUnlocked = true;
        }

        if (isSignature && givenSkill.hasSignatureVariant && !givenSkill.signatureUnlocked)
        {
            givenSkill.signatureUnlocked = true;

            signatureUnlocked = true;
        }

        if (signatureUnlocked || normalSkillUnlocked)
        {
            // The notice type follows the isSignature argument, not which flag actually changed.
            GameController.unlockNotifier.Notify(givenSkill.skillID, isSignature ? UnlockNotifier.NoticeType.Signature : UnlockNotifier.NoticeType.NewArcana);

            // Progress is saved first, and skill data is then pulled back from gameData.
            GameDataManager.Save();
            GameDataManager.gameData.PullSkillData();

            // Both achievements are requested on every new unlock. This code does not count
            // unlocked skills itself.
            AchievementManager.UnlockAchievement(Achievement.UnlockHalfArcana);
            AchievementManager.UnlockAchievement(Achievement.UnlockAllArcana);

            SpellBookUI.SkillEquipType skillSlot;

            // The basic and dash categories take precedence over signature, so a signature basic
            // skill is still reported as Basic.
            if (givenSkill.isBasic)
            {
                skillSlot = SpellBookUI.SkillEquipType.Basic;
            }
            else if (givenSkill.isDash)
            {
                skillSlot = SpellBookUI.SkillEquipType.Dash;
            }
            else
            {
                skillSlot = isSignature ? SpellBookUI.SkillEquipType.Signature : SpellBookUI.SkillEquipType.Optional;
            }

            NewSpellManager.Add(givenSkill.skillID, givenSkill.element, normalSkillUnlocked, signatureUnlocked, skillSlot, this);
        }
    }
    #endregion

    public void CleanUpPlayerSummonsList()
    {
        // Clears entries for summons that are null or destroyed, using the Chaos.ListExtensions
        // helper.
        playerSummonsList.RemoveNullValues();
    }

    /// <summary>
    /// Each state is built with this fsm and this player. Generic states receive an explicit name,
    /// while SlideState and the skill states supply their own. Skill data is pulled only after
    /// every state is registered, and the machine then enters the default state.
    /// </summary>
    private void InitFSM()
    {
        //Create states
        fsm = new FSM();
        // "Idle" must match the name given to IdleState below, because ChangeState and ResetPlayer
        // go through defaultStateName.
        fsm.defaultStateName = "Idle";

        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new RunState("Run", fsm, this));
        fsm.AddState(new PlayerHurtState("Hurt", fsm, this));
        fsm.AddState(new DeadState("Dead", fsm, this));
        fsm.AddState(new PlayerFallState("Fall", fsm, this));
        fsm.AddState(new PlayerTeleToLocState("TeleToLoc", fsm, this));
        fsm.AddState(new PlayerFrozenState("Frozen", fsm, this));
        fsm.AddState(new SlideState(fsm, this));
        fsm.AddState(new PausedState("Paused", fsm, this));

#region Add Skill States
        //Chaos skills
        fsm.AddState(new UseChaosBasic(fsm, this));
        fsm.AddState(new ChaosDashState(fsm, this));
        fsm.AddState(new UseMortalCoil(fsm, this));
        fsm.AddState(new UseVoidShift(fsm, this));
        fsm.AddState(new UseChaosCluster(fsm, this));
        fsm.AddState(new UseChaosBeam(fsm, this));
        fsm.AddState(new UsePhantomKnights(fsm, this));
        fsm.AddState(new UseChaosEraser(fsm, this));

        //Fire skills
        fsm.AddState(new FlameStrikeBasic(fsm, this));
        fsm.AddState(new FireBounceBasic(fsm, this));
        fsm.AddState(new FireDashState(fsm, this));
        fsm.AddState(new FireMineDash(fsm, this));
        fsm.AddState(new BerserkState(fsm, this));
        fsm.AddState(new UseFireBlastState(fsm, this));
        fsm.AddState(new UseCircleBurner(fsm, this));
        fsm.AddState(new UseFlameSwirl(fsm, this));
        fsm.AddState(new UseFlameLeap(fsm, this));
        fsm.AddState(new UseExplosiveCharge(fsm, this));
        fsm.AddState(new UseBlazingBlitz(fsm, this));
        fsm.AddState(new UseBlazingCombo(fsm, this));
        fsm.AddState(new SummonHomingMissilesState(fsm, this));
        fsm.AddState(new UseFlameReturner(fsm, this));
        fsm.AddState(new ShootFireArc(fsm, this));
        fsm.AddState(new ShootFireball(fsm, this));
        fsm.AddState(new UseFlameSlash(fsm, this));
        fsm.AddState(new UseFlameBuster(fsm, this));
        fsm.AddState(new UseVacuumFlame(fsm, this));
        fsm.AddState(new UseCombustionWave(fsm, this));
        fsm.AddState(new SummonFireWall(fsm, this));
        fsm.AddState(new SummonMeteorStrikeState(fsm, this));
        fsm.AddState(new UseFireMinion(fsm, this));
        fsm.AddState(new UseFireWard(fsm, this));

        //Wind skills
        fsm.AddState(new WindSlashBasic(fsm, this));
        fsm.AddState(new AirSpinBasic(fsm, this));
        fsm.AddState(new DashState(fsm, this));
        fsm.AddState(new AirChannelDash(fsm, this));
        fsm.AddState(new UseWindDefense(fsm, this));
        fsm.AddState(new SummonTumbleFistState(fsm, this));
        fsm.AddState(new UseDragonBreath(fsm, this));
        fsm.AddState(new SummonTornadoState(fsm, this));
        fsm.AddState(new UseBabylonScales(fsm, this));
        fsm.AddState(new UseMindControlCloud(fsm, this));
        fsm.AddState(new UseWindSlam(fsm, this));
        fsm.AddState(new UseHeroicLeap(fsm, this));
        fsm.AddState(new UseWhirlwind(fsm, this));
        fsm.AddState(new UseSlicingBarrage(fsm, this));
        fsm.AddState(new UseTornadoKick(fsm, this));
        fsm.AddState(new ShootArrowState(fsm, this));
        fsm.AddState(new ShootVacuumShot(fsm, this));
        fsm.AddState(new SwordThrowState(fsm, this));
        fsm.AddState(new MultiShotState(fsm, this));
        fsm.AddState(new UseWindBall(fsm, this));
        fsm.AddState(new UseTwister(fsm, this));
        fsm.AddState(new UseAirWave(fsm, this));
        fsm.AddState(new UseWindMinion(fsm, this));
        fsm.AddState(new UseWindWard(fsm, this));

        //Earth skills
        fsm.AddState(new EarthSpikeBasic(fsm, this));
        fsm.AddState(new UseRockThrowBasic(fsm, this));
        fsm.AddState(new EarthDashState(fsm, this));
        fsm.AddState(new PoisonDash(fsm, this));
        fsm.AddState(new UseEarthEnhance(fsm, this));
        fsm.AddState(new UseShatterStone(fsm, this));
        fsm.AddState(new UseEarthRebound(fsm, this));
        fsm.AddState(new UseChessPiece(fsm, this));
        fsm.AddState(new SummonBoulderShield(fsm, this));
        fsm.AddState(new UseSpikeRing(fsm, this));
        fsm.AddState(new UseGraspingEarth(fsm, this));
        fsm.AddState(new UseEarthJump(fsm, this));
        fsm.AddState(new UseEarthDrill(fsm, this));
        fsm.AddState(new UseShieldCharge(fsm, this));
        fsm.AddState(new UseThrowBoulder(fsm, this));
        fsm.AddState(new UsePoisonBolas(fsm, this));
        fsm.AddState(new UseEarthCascade(fsm, this));
        fsm.AddState(new UseEarthWheel(fsm, this));
        fsm.AddState(new UseDragonStomp(fsm, this));
        fsm.AddState(new SummonChurningEarth(fsm, this));
        fsm.AddState(new UseEarthAxe(fsm, this));
        fsm.AddState(new UseVineWave(fsm, this));
        fsm.AddState(new UseEarthMinion(fsm, this));
        fsm.AddState(new UseEarthWard(fsm, this));

        //Lightning skills
        fsm.AddState(new ShockTouchBasic(fsm, this));
        fsm.AddState(new BoltRailBasic(fsm, this));
        fsm.AddState(new ChainedDash(fsm, this));
        fsm.AddState(new LightningDashState(fsm, this));
        fsm.AddState(new UseElectricAura(fsm, this));
        fsm.AddState(new UseLightningFist(fsm, this));
        fsm.AddState(new UseMagSphere(fsm, this));
        fsm.AddState(new UseShockNova(fsm, this));
        fsm.AddState(new UseThunderDrop(fsm, this));
        fsm.AddState(new UsePiercingShock(fsm, this));
        fsm.AddState(new TeleStrikeState(fsm, this));
        fsm.AddState(new UseVoltSplinter(fsm, this));
        fsm.AddState(new UseLightningShuriken(fsm, this));
        fsm.AddState(new UseCurrentBurst(fsm, this));
        fsm.AddState(new UseShockSpear(fsm, this));
        fsm.AddState(new ShootBallLightningState(fsm, this));
        fsm.AddState(new ShootBoltClaymore(fsm, this));
        fsm.AddState(new UseThunderFan(fsm, this));
        fsm.AddState(new SummonThunderWaveState(fsm, this));
        fsm.AddState(new UseIonSpike(fsm, this));
        fsm.AddState(new UseThunderAnchor(fsm, this));
        fsm.AddState(new UseShockLine(fsm, this));
        fsm.AddState(new UseLightningMinion(fsm, this));
        fsm.AddState(new UseLightningWard(fsm, this));

        //Water skills
        fsm.AddState(new IceDaggerBasic(fsm, this));
        fsm.AddState(new WaterArcBasic(fsm, this));
        fsm.AddState(new WaterDash(fsm, this));
        fsm.AddState(new IceDashState(fsm, this));
        fsm.AddState(new UseCreepingTendril(fsm, this));
        fsm.AddState(new UseWaterBlast(fsm, this));
        fsm.AddState(new CircleStrikeState(fsm, this));
        fsm.AddState(new SummonSwordStorm(fsm, this));
        fsm.AddState(new UseIceChakram(fsm, this));
        fsm.AddState(new UseWaterSlam(fsm, this));
        fsm.AddState(new FreezingLungeState(fsm, this));
        fsm.AddState(new UseAquaPrison(fsm, this));
        fsm.AddState(new UseWaterBounce(fsm, this));
        fsm.AddState(new ThrowIceLance(fsm, this));
        fsm.AddState(new UseWaterBall(fsm, this));
        fsm.AddState(new SummonBubbleBarrageState(fsm, this));
        fsm.AddState(new UseFrostFan(fsm, this));
        fsm.AddState(new SummonIceWaveState(fsm, this));
        fsm.AddState(new UseAquaBeam(fsm, this));
        fsm.AddState(new SummonBlizzardState(fsm, this));
        fsm.AddState(new SummonShark(fsm, this));
        fsm.AddState(new SummonIceSeekersState(fsm, this));
        fsm.AddState(new UseWaterMinion(fsm, this));
        fsm.AddState(new UseWaterWard(fsm, this));
#endregion

        // This runs after all states exist and before the machine first enters Idle.
        GameDataManager.gameData.PullSkillData();
        
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    /// <summary>
    /// The array is created lazily with GameController.maxPlayerCount entries. An explicit ID
    /// overwrites whatever occupies that index, without a bounds check. Without an ID, the first
    /// null entry is taken, so entries [P1, null] give ID 1. If every entry is taken, playerID is
    /// left unchanged and the player is not registered.
    /// </summary>
    public void AssignPlayerID(int newPlayerID = -1)
    {
        if (GameController.playerScripts == null)
        {
            GameController.playerScripts = new Player[GameController.maxPlayerCount];
        }

        if (newPlayerID != -1)
        {
            playerID = newPlayerID;

            GameController.playerScripts[playerID] = this;

            SetPlayerSortOffset(playerID);

            return;
        }

        for (int i = 0; i < GameController.playerScripts.Length; ++i)
        {
            if (GameController.playerScripts[i] == null)
            {
                playerID = i;

                GameController.playerScripts[i] = this;

                SetPlayerSortOffset(playerID);

                return;
            }
        }
    }

    /// <summary>
    /// Only indices 0 and 1 are counted, so playerScripts needs at least two entries. The null
    /// checks also treat destroyed Unity objects as absent. The array is reallocated only when the
    /// count changes; otherwise it is overwritten in place, in index order.
    /// </summary>
    public static void UpdateActivePlayers()
    {
        int activeCount = 0;
        if (GameController.playerScripts[0] != null && GameController.playerScripts[0].gameObject != null)
        {
            ++activeCount;
        }
        if (GameController.playerScripts[1] != null && GameController.playerScripts[1].gameObject != null)
        {
            ++activeCount;
        }

        if (GameController.activePlayers.Length != activeCount)
        {
            GameController.activePlayers = new Player[activeCount];
        }

        int copyCount = 0;
        for (int i = 0; i < GameController.playerScripts.Length; ++i)
        {
            // Copying stops once activeCount players are placed. For example, if only index 1 is
            // occupied, activePlayers becomes one element holding that player.
            if (copyCount >= activeCount)
            {
                break;
            }

            if (GameController.playerScripts[i] != null && GameController.playerScripts[i].gameObject != null)
            {
                GameController.activePlayers[copyCount] = GameController.playerScripts[i];
                ++copyCount;
            }
        }
    }

    public void SetPlayerSortOffset(int playerID)
    {
        // Player 0 keeps its sorting offset, and any higher ID is set to -1. Nothing here sets the
        // offset back.
        if (playerID > 0)
        {
            spriteSorter.yLayerOffset = -1;
        }
    }

    /// <summary>
    /// The vector is requested in cardinal-only form, so it is exactly (±1,0), (0,±1) or zero, and
    /// the exact float comparisons hold. x is tested first. For example, (0.5,0.5) becomes (1,0),
    /// which gives Right.
    /// </summary>
    public static FacingDirection GetInputDirection(ChaosInputDevice inputDev)
    {
        Vector2 inputVec = GetDirectionalVector(inputDev, true);

        if (inputVec.x == 1f)
        {
            return FacingDirection.Right;
        }
        else if (inputVec.x == -1f)
        {
            return FacingDirection.Left;
        }
        else if (inputVec.y == 1f)
        {
            return FacingDirection.Up;
        }
        else if (inputVec.y == -1f)
        {
            return FacingDirection.Down;
        }

        return FacingDirection.Neutral;
    }

    /// <summary>
    /// Snaps input to one of eight directions, or to four when cardinalDirectionsOnly is set, and
    /// returns a unit vector. Zero input stays zero, because normalizing a zero vector returns
    /// zero.
    /// </summary>
    public static Vector2 GetDirectionalVector(ChaosInputDevice inputDev, bool cardinalDirectionsOnly = false)
    {
        Vector2 inputVec = inputDev.GetMoveVector();
        
        // The two components count as diagonal when their magnitudes differ by no more than
        // diagonalInputDiffRange. With a range of 0.2, for example, (0.6,0.5) differs by 0.1 and
        // becomes (1,1), normalized to about (0.71,0.71). If one component is 0, neither inner
        // branch fires and the raw vector is simply normalized.
        if (Mathf.Abs(Mathf.Abs(inputVec.x) - Mathf.Abs(inputVec.y)) <= diagonalInputDiffRange && !cardinalDirectionsOnly)
        {
            if (inputVec.x > 0f)
            {
                if (inputVec.y > 0f)
                {
                    inputVec = new Vector2(1f, 1f);
                }
                else if (inputVec.y < 0f)
                {
                    inputVec = new Vector2(1f, -1f);

                }
            }
            else if (inputVec.x < 0f)
            {
                if (inputVec.y > 0f)
                {
                    inputVec = new Vector2(-1f, 1f);

                }
                else if (inputVec.y < 0f)
                {
                    inputVec = new Vector2(-1f, -1f);

                }
            }
        }
        else if (Mathf.Abs(inputVec.x) < Mathf.Abs(inputVec.y))
        {
            if (inputVec.y > 0f)
            {
                inputVec = new Vector2(0f, 1f);
            }
            else if (inputVec.y < 0f)
            {
                inputVec = new Vector2(0f, -1f);
            }
        }
        else
        {
            if (inputVec.x > 0f)
            {
                inputVec = new Vector2(1f, 0f);
            }
            else if (inputVec.x < 0f)
            {
                inputVec = new Vector2(-1f, 0f);
            }
        }

        // Normalizing makes diagonals length 1 instead of about 1.41.
        return inputVec.normalized;
    }

    public void Show()
    {
        lowerHUD.disableEquipMenu = false;

        spriteRenderer.enabled = true;
        shadowSprite.enabled = true;
        hud.gameObject.SetActive(true);
        hud.ToggleBars(true);
        playerLight.enabled = true;

        playerMarker.Activate();

        // The aura and trail return only when overdrive is full, while Hide always turns them off.
        if (OverdriveProgress == overdriveMaxValue)
        {
            overdriveEffects.ToggleAura(true);
            spriteTrail.Toggle(true);
        }

        if (playerShowEventHandlers != null)
        {
            playerShowEventHandlers(this);
        }
    }

    public void Hide()
    {
        lowerHUD.disableEquipMenu = true;

        spriteRenderer.enabled = false;
        shadowSprite.enabled = false;
        hud.gameObject.SetActive(false);
        hud.ToggleBars(false);
        playerLight.enabled = false;

        playerMarker.Disable();

        overdriveEffects.ToggleAura(false);
        spriteTrail.Toggle(false);

        if (playerHideEventHandlers != null)
        {
            playerHideEventHandlers(this);
        }
    }

    public void ResetPlayer(bool originPosition = true, bool fullyRestoreHealth = false, bool resetState = true, bool resetOverdrive = true, float restoreHealthPercentage = 0f)
    {
        // Show runs first, so a player that was hidden on death becomes visible again before the
        // other resets.
        Show();

        deathMenu.SetActive(false);

        if (resetState)
        {
            fsm.ChangeState(fsm.defaultStateName, false);
        }

        if (originPosition)
        {
            transform.position = myOrigin;
            lastCheckpoint = myOrigin;
        }

        movement.EndMovement();

        // Full restore sets health to its modified maximum. Otherwise the percentage is clamped to
        // 0..1 and rounded up, so a maximum of 150 at 0.33 gives 49.5, which becomes 50. A
        // percentage of 0 leaves health untouched.
        if (fullyRestoreHealth)
        {
            health.healthStat.CurrentValue = health.healthStat.ModifiedValue;
        }
        else
        {
            restoreHealthPercentage = Mathf.Clamp01(restoreHealthPercentage);

            if (restoreHealthPercentage > 0f)
            {
                health.healthStat.CurrentValue = Mathf.CeilToInt(health.healthStat.ModifiedValue * restoreHealthPercentage);
            }
        }

        if (resetOverdrive)
        {
            OverdriveProgress = 0f;
            ToggleOverdriveEffects(false);
        }

        hurtBoxObj.SetActive(true);

        // Cooldowns are reset on every call, whatever the flags.
        cooldownManager.ResetCooldowns();

        RegisterPlayer();

        floorContact.SetActive(true);
    }

    public void ResetPlayerCooldowns(bool showCooldownPing = false)
    {
        cooldownManager.ResetCooldowns();

        if(showCooldownPing)
        {
            hud.MiscPing("HourglassUI");
        }
    }

    public FacingDirection SetFacingDirectionBasedOnInput()
    {
        FacingDirection inputDirection = GetInputDirection(inputDevice);

        // Neutral input keeps the previous facing. Up and Down set isFacingRight to true, and only
        // Left sets it to false.
        if (inputDirection != FacingDirection.Neutral)
        {
            facingDirection = inputDirection;

            if (inputDirection == FacingDirection.Left)
            {
                isFacingRight = false;
            }
            else
            {
                isFacingRight = true;
            }
        }

        return inputDirection;
    }

    /// <summary>
    /// The HUD follows this component's enabled state.
    /// </summary>
    void OnEnable()
    {
        if (hud != null && !hud.gameObject.activeSelf)
        {
            hud.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (hud != null && hud.gameObject.activeSelf)
        {
            hud.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Teardown releases the input device and lower HUD, destroys the separate player object and
    /// clears this player's slot and list entry. It also empties the inventory and removes
    /// empowerment from every skill.
    /// </summary>
    void OnDestroy()
    {
        if (inputDevice != null && InputController.claimedInputDevices.Contains(inputDevice))
        {
            InputController.ReleaseInputDevice(inputDevice);
        }

        if (lowerHUD != null)
        {
            lowerHUD.Release();
        }

        if (playerObjTrans != null && playerObjTrans.gameObject != null)
        {
            Destroy(playerObjTrans.gameObject);
        }

        GameController.playerScripts[playerID] = null;
        GameController.players.Remove(gameObject);

        inventory.ClearInventory();

        foreach (var skillState in skillsDict.Values)
        {
            skillState.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
        }

        if (playerDestroyEventHandlers != null)
        {
            playerDestroyEventHandlers(this);
        }

        // This runs after the slot was set to null above, so the rebuilt activePlayers no longer
        // includes this player.
        UpdateActivePlayers();
    }

    public void OnEnemyKill(Entity givenEntity)
    {
        stats.ModifyValue(PlayerEndStats.Stat.Enemies, 1);

        if (enemyKillEventHandlers != null)
        {
            enemyKillEventHandlers(givenEntity);
        }
    }

    #region Static Methods
    /// <summary>
    /// The input device and player are linked in both directions. The position comes from the
    /// "PlayerSpawnArea" object, or the world origin if that object is absent. myOrigin records
    /// this position for ResetPlayer. No player ID is assigned here.
    /// </summary>
    public static Player Spawn(ChaosInputDevice newInputDev)
    {
        Player playerScript = Instantiate(PlayerPrefab).GetComponent<Player>();

        playerScript.inputDevice = newInputDev;
        newInputDev.player = playerScript;

        GameObject playerSpawn = GameObject.Find("PlayerSpawnArea");

        playerScript.transform.position = playerSpawn == null ? Vector3.zero : playerSpawn.transform.position;
        playerScript.myOrigin = playerScript.transform.position;

        if (playerSpawnEventHandlers != null)
        {
            playerSpawnEventHandlers(playerScript);
        }

        return playerScript;
    }

    public static void SpawnAllyPortal(Vector3 spawnPos, float scale = 1f, bool shakeCamera = true)
    {
        SpawnPortal tempPortal = PoolManager.GetPoolItem<SpawnPortal>();
        tempPortal.Spawn(spawnPos, SpawnPortal.allyColor, scale, shakeCamera);
    }

    public bool TeleportToPartner(int partnerID = -1, bool showSpawnPortal = true, bool excludeOrigin = false)
    {
        // Dead players never teleport.
        if (fsm != null && fsm.currentStateName.Contains("Dead"))
        {
            return false;
        }

        foreach (Player player in GameController.activePlayers)
        {
            // With partnerID -1, the first active player with a different ID is the target.
            // Otherwise only an exact ID match counts. The result is false if no player matches.
            if ((partnerID == -1 && player.playerID != playerID) || partnerID == player.playerID)
            {
                return TeleportToArea(player.transform.position, showSpawnPortal, false, excludeOrigin);
            }
        }

        return false;
    }

    public bool TeleportToArea(Vector2 teleLoc, bool showSpawnPortal = true, bool randomize = true, bool excludeOrigin = false)
    {
        // A Vector2.zero result is treated as "no location found", so nothing moves and false is
        // returned.
        Vector2 availableLoc = GetAvailableNearbyLocation(teleLoc, excludeOrigin, randomize);
        if (availableLoc != Vector2.zero)
        {
            if (showSpawnPortal)
            {
                SpawnAllyPortal(availableLoc);
            }

            transform.position = availableLoc;

            // The location is also stored in reqTeleLocation, the same field
            // RequestTeleportMoveToLocation sets.
            reqTeleLocation = availableLoc;

            return true;
        }

        return false;
    }

    public void RequestTeleportMoveToLocation(Vector2 givenLocation)
    {
        if (fsm == null || fsm.currentStateName.Contains("Dead"))
        {
            return;
        }

        // The target is recorded before the state change, so it is in place when "TeleToLoc" is
        // entered. Dead players and players without an fsm are ignored.
        reqTeleLocation = givenLocation;

        fsm.ChangeState("TeleToLoc", true);
    }

    public void ToggleEnemyFloorCollisions(bool status = true)
    {
        // The floor contact is switched between two named layers, depending on status.
        floorContact.layer = LayerMask.NameToLayer(status ? "AllyFloorContact" : "IgnoreEnemyAllyFloorContact");
    }

    /// <summary>
    /// Returns zero when there is no device. A zero vector is replaced by the current facing vector
    /// unless ignoreZero is false. Only a non-zero vector turns the player, aiming at the point
    /// that offset away from its position. The result is stored in the field tempInputVec.
    /// </summary>
    public Vector2 GetInputVector(bool faceInputVector = true, bool useAimVector = true, bool ignoreZero = true)
    {
        if (inputDevice == null)
        {
            return Vector2.zero;
        }

        tempInputVec = useAimVector ? inputDevice.GetAimVector() : inputDevice.GetMoveVector();

        if (tempInputVec == Vector2.zero)
        {
            if (ignoreZero)
            {
                tempInputVec = GetFacingDirectionVector(facingDirection);
            }
        }
        else if (faceInputVector)
        {
            FaceTarget(tempInputVec + (Vector2)transform.position);
        }

        return tempInputVec;
    }

    public static Player CheckForPlayer(Collider2D col)
    {
        // Only a collider named "AllyFloorContact" and tagged "Player" qualifies, and the Player
        // is read from its parent. Anything else returns null.
        return col.gameObject.name == "AllyFloorContact" && col.gameObject.tag == "Player" ? col.transform.parent.GetComponent<Player>() : null;
    }

    public static void OnSurvivalRoomEnter()
    {
        // Null entries in playerScripts are skipped, and every remaining player's handlers are
        // invoked.
        foreach (var p in GameController.playerScripts)
        {
            if (p == null)
            {
                continue;
            }

            if (p.onSurvivalRoomEnterHandlers != null)
            {
                p.onSurvivalRoomEnterHandlers();
            }
        }
    }

    /// <summary>
    /// The mod goes to every entry of skillStates, not only the assigned slots, and ApplyCondition
    /// can narrow that set. Adding registers givenMod under statFieldStr, and removing looks it up
    /// by givenMod.ID. A null mod or player does nothing.
    /// </summary>
    public static void ModifySkills(NumVarStatMod givenMod, Player givenPlayer, string statFieldStr, SkillApplyCondition ApplyCondition = null, bool addMod = true)
    {
        if (givenMod == null || givenPlayer == null)
        {
            return;
        }

        if (addMod)
        {
            for (int i = givenPlayer.skillStates.Length - 1; i >= 0; --i)
            {
                modifiedSkillState = givenPlayer.skillStates[i];

                if (modifiedSkillState != null && (ApplyCondition == null || ApplyCondition(modifiedSkillState)))
                {
                    modifiedSkillState.skillData.AddMod(statFieldStr, givenMod);
                }
            }
        }
        else
        {
            for (int i = givenPlayer.skillStates.Length - 1; i >= 0; --i)
            {
                modifiedSkillState = givenPlayer.skillStates[i];

                if (modifiedSkillState != null && (ApplyCondition == null || ApplyCondition(modifiedSkillState)))
                {
                    modifiedSkillState.skillData.RemoveMod(statFieldStr, givenMod.ID);
                }
            }
        }

        // The shared static field is cleared so that no stale skill reference is left behind after
        // the loop.
        modifiedSkillState = null;
    }
    #endregion
}
