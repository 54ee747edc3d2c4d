/*
 * Keeps a registry of item instances and tiered item and arcana skill IDs, builds per-run drop
 * pools from it, prices loot and spawns it. Initialize loads the drop table from JSON, asks the
 * game data to check an entry for each registered item, and calls Reset. Reset rebuilds the item
 * pools (available, locked, cursed) and the skill pools (available, locked, locked signature) from
 * the tier tables, the players' unlock state, their equipped skills and their inventories. Drop
 * methods draw IDs from those pools with UnityEngine.Random and remove each drawn ID, so the pools
 * shrink as loot drops until the next Reset. The gold and health drop multipliers are worked out
 * on each read from level progress and player health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Chaos.ListExtensions;

/// <summary>
/// LootManager is static, so its pools are process-wide state shared by every caller, and they
/// reflect player state only as of the last Reset.
/// </summary>
public static class LootManager
{
    /// <summary>
    /// Maps each item's staticID to one shared Item instance. ResetAvailableItems reads the
    /// isCursed, combineOnly and notForSale flags from these instances, and the key set is the
    /// source of the item pools. The collection initializer uses Add, so two items sharing a
    /// staticID would throw when the class is first touched.
    /// </summary>
    public static Dictionary<string, Item> completeItemDict = new()
    {
        {DamageUp.staticID, new DamageUp()},
        {EmpowerAllArcanaAtMaxHealth.staticID, new EmpowerAllArcanaAtMaxHealth()},
        {EmpowerArcanaOnStageLoad.staticID, new EmpowerArcanaOnStageLoad()},
        {DamageUpAtLowHealth.staticID, new DamageUpAtLowHealth()},
        {DamageUpWithInventoryCount.staticID, new DamageUpWithInventoryCount()},
        {DamageUpWithKills.staticID, new DamageUpWithKills()},
        {FireDamageUp.staticID, new FireDamageUp()},
        {AirDamageUp.staticID, new AirDamageUp()},
        {EarthDamageUp.staticID, new EarthDamageUp()},
        {LightningDamageUp.staticID, new LightningDamageUp()},
        {WaterDamageUp.staticID, new WaterDamageUp()},
        {IceStanza.staticID, new IceStanza()},
        {BlackWolfCoat.staticID, new BlackWolfCoat()},
        {DamageUpWithDiffElement.staticID, new DamageUpWithDiffElement()},
        {DamageUpWithSameElement.staticID, new DamageUpWithSameElement()},
        {DamageUpWithGold.staticID, new DamageUpWithGold()},
        {DamageUpWhenHurt.staticID, new DamageUpWhenHurt()},
        {DamageUpWithMapReveal.staticID, new DamageUpWithMapReveal()},
        {DamageUpWithCC.staticID, new DamageUpWithCC()},
        {BurnChanceUp.staticID, new BurnChanceUp()},
        {SlowChanceUp.staticID, new SlowChanceUp()},
        {PoisonChanceUp.staticID, new PoisonChanceUp()},
        {ShockChanceUp.staticID, new ShockChanceUp()},
        {FreezeChanceUp.staticID, new FreezeChanceUp()},
        {BurnLevelUp.staticID, new BurnLevelUp()},
        {PoisonLevelUp.staticID, new PoisonLevelUp()},
        {ShockLevelUp.staticID, new ShockLevelUp()},
        {CritChanceUp.staticID, new CritChanceUp()},
        {CritDamageUp.staticID, new CritDamageUp()},
        {MeleeCritChanceUp.staticID, new MeleeCritChanceUp()},
        {BasicCancelIncreasesCrit.staticID, new BasicCancelIncreasesCrit()},
        {CritAfterEvade.staticID, new CritAfterEvade()},
        {CritUpAtLowHealth.staticID, new CritUpAtLowHealth()},
        {OutOfCombatCrit.staticID, new OutOfCombatCrit()},
        {SuperCritChance.staticID, new SuperCritChance()},
        {BuffWithOverdrive.staticID, new BuffWithOverdrive()},
        {WanderersFigurine.staticID, new WanderersFigurine()},
        {ODIncreaseOnUse.staticID, new ODIncreaseOnUse()},
        {OverdriveDoubler.staticID, new OverdriveDoubler()},
        {FireAuraItem.staticID, new FireAuraItem()},
        {LightningAura.staticID, new LightningAura()},
        {FrostAura.staticID, new FrostAura()},
        {DoubleAttackChance.staticID, new DoubleAttackChance()},
        {ExplosionOnKillChance.staticID, new ExplosionOnKillChance()},
        {FreezeOnKillChance.staticID, new FreezeOnKillChance()},
        {SevenFlushFire.staticID, new SevenFlushFire()},
        {SevenFlushLightning.staticID, new SevenFlushLightning() },
        {BuffWithFriendship.staticID, new BuffWithFriendship() },
        {HealthUp.staticID, new HealthUp()},
        {MaxHealthUpOnHeal.staticID, new MaxHealthUpOnHeal()},
        {MaxHealthUpOnTakeDamage.staticID, new MaxHealthUpOnTakeDamage()},
        {HealDropBoostItem.staticID, new HealDropBoostItem()},
        {HealOnCrit.staticID, new HealOnCrit()},
        {OverdriveToHealth.staticID, new OverdriveToHealth()},
        {HealOnPlatPickup.staticID, new HealOnPlatPickup()},
        {HealWithMapReveal.staticID, new HealWithMapReveal()},
        {PotionPack.staticID, new PotionPack()},
        {ResurrectArcanaLoss.staticID, new ResurrectArcanaLoss()},
        {DeathProofCrown.staticID, new DeathProofCrown()},
        {ElementalResistanceWithArcana.staticID, new ElementalResistanceWithArcana()},
        {FireResistanceUp.staticID, new FireResistanceUp()},
        {EarthResistanceUp.staticID, new EarthResistanceUp()},
        {WaterResistanceUp.staticID, new WaterResistanceUp()},
        {BurnImmune.staticID, new BurnImmune()},
        {PoisonImmune.staticID, new PoisonImmune()},
        {FreezeImmune.staticID, new FreezeImmune()},
        {ArmorUp.staticID, new ArmorUp()},
        {ArmorUpAtLowHealth.staticID, new ArmorUpAtLowHealth()},
        {ArmorUpWithInventoryCount.staticID, new ArmorUpWithInventoryCount()},
        {SequenceDefense.staticID, new SequenceDefense()},
        {DefenseUpOnTakeDamage.staticID, new DefenseUpOnTakeDamage()},
        {PaperDefense.staticID, new PaperDefense()},
        {EvadeUp.staticID, new EvadeUp()},
        {EvadeCrit.staticID, new EvadeCrit()},
        {EvadeUpAtLowHealth.staticID, new EvadeUpAtLowHealth()},
        {MoveSpeedUp.staticID, new MoveSpeedUp()},
        {HorseMaskItem.staticID, new HorseMaskItem()},
        {MoveSpeedUpPerCD.staticID, new MoveSpeedUpPerCD()},
        {EnhanceDash.staticID, new EnhanceDash()},
        {DashInvulnerability.staticID, new DashInvulnerability()},
        {OverhealGrantsShield.staticID, new OverhealGrantsShield()},
        {OverdriveDefense.staticID, new OverdriveDefense()},
        {ShieldWithOverdriveTimeOut.staticID, new ShieldWithOverdriveTimeOut()},
        {ParrySidestep.staticID, new ParrySidestep()},
        {IncreaseBuffDuration.staticID, new IncreaseBuffDuration()},
        {IgnorePits.staticID, new IgnorePits()},
        {StatueCamo.staticID, new StatueCamo()},
        {ReflectProjectileShield.staticID, new ReflectProjectileShield()},
        {CapDamageItem.staticID, new CapDamageItem()},
        {DestroyEnemyProjectilesOnHit.staticID, new DestroyEnemyProjectilesOnHit() },
        {RootShield.staticID, new RootShield()},
        {ShockShield.staticID, new ShockShield()},
        {MindControlOnHurt.staticID, new MindControlOnHurt() },
        {InvulnerableOnMultiHurt.staticID, new InvulnerableOnMultiHurt() },
        {SevenFlushAir.staticID, new SevenFlushAir()},
        {SevenFlushEarth.staticID, new SevenFlushEarth()},
        {PlayerStartItem.staticID, new PlayerStartItem()},
        {ReduceCooldown.staticID, new ReduceCooldown()},
        {TozysPocketWatch.staticID, new TozysPocketWatch()},
        {DashCancelLowersCD.staticID, new DashCancelLowersCD()},
        {AltElementLowersCD.staticID, new AltElementLowersCD()},
        {ResetCDChance.staticID, new ResetCDChance()},
        {FreeCooldownsAtLowHealth.staticID, new FreeCooldownsAtLowHealth()},
        {KillsLowerCDs.staticID, new KillsLowerCDs()},
        {FreeDashChargesOnKillChance.staticID, new FreeDashChargesOnKillChance()},
        {SummonDurationItem.staticID, new SummonDurationItem()},
        {SummonDamageItem.staticID, new SummonDamageItem()},
        {SummonCountItem.staticID, new SummonCountItem()},
        {FireChargeFamiliarItem.staticID, new FireChargeFamiliarItem() },
        {AirChargeFamiliarItem.staticID, new AirChargeFamiliarItem() },
        {EarthChargeFamiliarItem.staticID, new EarthChargeFamiliarItem() },
        {LightningChargeFamiliarItem.staticID, new LightningChargeFamiliarItem() },
        {WaterChargeFamiliarItem.staticID, new WaterChargeFamiliarItem() },
        {KnockbackUp.staticID, new KnockbackUp() },
        {OverdriveBuildDecayDown.staticID, new OverdriveBuildDecayDown() },
        {OverdriveDurationUp.staticID, new OverdriveDurationUp() },
        {HealOverdriveItem.staticID, new HealOverdriveItem() },
        {OverdriveMaxAtLowHealth.staticID, new OverdriveMaxAtLowHealth() },
        {OverdriveOnTakeDamage.staticID, new OverdriveOnTakeDamage() },
        {EnemyHPBars.staticID, new EnemyHPBars() },
        {ExtraBasicCombo.staticID, new ExtraBasicCombo() },
        {AutoBasicCombo.staticID, new AutoBasicCombo() },
        {MeleeBasicNegatesProjectiles.staticID, new MeleeBasicNegatesProjectiles() },
        {AlwaysWinProjectiles.staticID, new AlwaysWinProjectiles() },
        {SlowEnemyProjectiles.staticID, new SlowEnemyProjectiles() },
        {BuffOnProjectileNegate.staticID, new BuffOnProjectileNegate() },
        {ExtraSkillCharge.staticID, new ExtraSkillCharge() },
        {IgnoreHurtDuringCast.staticID, new IgnoreHurtDuringCast() },
        {StageMap.staticID, new StageMap() },
        {GoldUp.staticID, new GoldUp() },
        {GoldOnKillStreak.staticID, new GoldOnKillStreak() },
        {GoldOnTakeDamage.staticID, new GoldOnTakeDamage() },
        {RelicDiscount.staticID, new RelicDiscount()},
        {SpellDiscount.staticID, new SpellDiscount()},
        {FreePurchaseChance.staticID, new FreePurchaseChance()},
        {StoreRestock.staticID, new StoreRestock() },
        {BuyWithHP.staticID, new BuyWithHP() },
        {PortableTreasure.staticID, new PortableTreasure() },
        {PlateEnemyPreventSkills.staticID, new PlateEnemyPreventSkills() },
        {LeatherEnemyPreventSkills.staticID, new LeatherEnemyPreventSkills() },
        {ClothEnemyPreventSkills.staticID, new ClothEnemyPreventSkills() },

        {SevenFlushWater.staticID, new SevenFlushWater()},

        {RainbowTrail.staticID, new RainbowTrail()},

        {PlayerWinItem.staticID, new PlayerWinItem()},
        {DoctorPrescription.staticID, new DoctorPrescription() },
        {DoctorPlacebo.staticID, new DoctorPlacebo() },
        {DoctorDiscount.staticID, new DoctorDiscount() },
        {DoctorVial.staticID, new DoctorVial() },

        {FrostFlameStanza.staticID, new FrostFlameStanza()},
        {WanderersSet.staticID, new WanderersSet()},
        {GlassCannon.staticID, new GlassCannon()},
        {Vampiricism.staticID, new Vampiricism()},
        {HalfGlass.staticID, new HalfGlass()},
        {MaxHPDownRegenAtLowHP.staticID, new MaxHPDownRegenAtLowHP()},
        {ResurrectRing.staticID, new ResurrectRing()},
        {DoubleToil.staticID, new DoubleToil()},
        {DoubleTrouble.staticID, new DoubleTrouble()},
        {CursedSeal.staticID, new CursedSeal()},
        {AttackSpeedItem.staticID, new AttackSpeedItem() },
        {IgnoreDashSlide.staticID, new IgnoreDashSlide()},
        {BasicDamageUpOtherDamageDown.staticID, new BasicDamageUpOtherDamageDown() },
        {DamageUpNoOverdrive.staticID, new DamageUpNoOverdrive()},
        {DamageUpVsBoss.staticID, new DamageUpVsBoss() },
        {DamageUpStorePriceUp.staticID, new DamageUpStorePriceUp() },
        {ArmorUpStorePriceUp.staticID, new ArmorUpStorePriceUp() },
        {ArmorUpDamageDown.staticID, new ArmorUpDamageDown() },
        {ArmorUpLoseGoldOnHit.staticID, new ArmorUpLoseGoldOnHit() },
        {EnemyHealthDownEnemyDamageUp.staticID, new EnemyHealthDownEnemyDamageUp() },
        {EnemyHealthDownPlayerHealthDown.staticID, new EnemyHealthDownPlayerHealthDown()},
        {PlayerEnemyCritChanceUp.staticID, new PlayerEnemyCritChanceUp() },
        {EvadeUpEnemyDamageUp.staticID, new EvadeUpEnemyDamageUp()},
        {FullHPOnStartNoHeals.staticID, new FullHPOnStartNoHeals()},
        {HealOnStartZeroGold.staticID, new HealOnStartZeroGold()},
        {BankLoan.staticID, new BankLoan()},
        {NoPlatinumAllGold.staticID, new NoPlatinumAllGold() },

        {FireStanza.staticID, new FireStanza()},
        {WanderersDoll.staticID, new WanderersDoll()}
    };

    /// <summary>
    /// Tier count used by GetItemTier and ResetAvailableItems as indices 0 to maxItemTier - 1.
    /// Raising it past the keys present in itemTierDict makes those loops throw
    /// KeyNotFoundException.
    /// </summary>
    public static int maxItemTier = 5;
    /// <summary>
    /// Item IDs grouped into tiers 0 to 4. The tier feeds the platinum price and the order in which
    /// locked items are gathered. Items missing from every tier, such as GlassCannon, count as tier
    /// 0 in GetItemTier.
    /// </summary>
    public static Dictionary<int, List<string>> itemTierDict = new()
    {
        {
            0, 
            new()
            {
                PlayerStartItem.staticID,
                BuffWithFriendship.staticID,
                WaterChargeFamiliarItem.staticID,

                DamageUp.staticID,
                CritChanceUp.staticID,
                BurnChanceUp.staticID,
                SlowChanceUp.staticID,
                PoisonChanceUp.staticID,
                ShockChanceUp.staticID,
                FreezeChanceUp.staticID,
                HealthUp.staticID,
                ArmorUp.staticID,
                EvadeUp.staticID,
                MoveSpeedUp.staticID,
                EnhanceDash.staticID,
                HealDropBoostItem.staticID,
                HealOnCrit.staticID,
                ReduceCooldown.staticID,
                KnockbackUp.staticID,
                OverdriveBuildDecayDown.staticID,
                ExtraBasicCombo.staticID,
                ExtraSkillCharge.staticID,
                AirChargeFamiliarItem.staticID,
                GoldUp.staticID
            }
        },
        {
            1,
            new()
            {
                MeleeCritChanceUp.staticID,
                DamageUpWithKills.staticID,

                FireDamageUp.staticID,
                AirDamageUp.staticID,
                EarthDamageUp.staticID,
                LightningDamageUp.staticID,
                WaterDamageUp.staticID,

                FireResistanceUp.staticID,
                WaterResistanceUp.staticID,
                EarthResistanceUp.staticID,
                ShockShield.staticID,
                MaxHealthUpOnTakeDamage.staticID,
                ReflectProjectileShield.staticID,
                HorseMaskItem.staticID,
                TozysPocketWatch.staticID,
                FreeCooldownsAtLowHealth.staticID,
                MeleeBasicNegatesProjectiles.staticID,
                OverdriveDurationUp.staticID,

                EarthChargeFamiliarItem.staticID,
                RelicDiscount.staticID,
                SpellDiscount.staticID
            }
        },
        {
            2,
            new()
            {
                WanderersFigurine.staticID,
                
                BlackWolfCoat.staticID,
                IceStanza.staticID,
                OutOfCombatCrit.staticID,
                EmpowerAllArcanaAtMaxHealth.staticID,
                DamageUpWithSameElement.staticID,

                DamageUpWithDiffElement.staticID,
                PotionPack.staticID,
                DeathProofCrown.staticID,
                PaperDefense.staticID,
                SequenceDefense.staticID,
                RootShield.staticID,
                HealOnPlatPickup.staticID,
                ArmorUpWithInventoryCount.staticID,
                KillsLowerCDs.staticID,

                FireChargeFamiliarItem.staticID,
                HealOverdriveItem.staticID,
                SummonDurationItem.staticID,
                StageMap.staticID,
                AutoBasicCombo.staticID,
                PortableTreasure.staticID
            }
        },
        {
            3,
            new()
            {
                BurnLevelUp.staticID,
                ShockLevelUp.staticID,
                PoisonLevelUp.staticID,

                ODIncreaseOnUse.staticID,
                DamageUpWithInventoryCount.staticID,
                BasicCancelIncreasesCrit.staticID,
                OverdriveDoubler.staticID,
                IgnorePits.staticID,
                CapDamageItem.staticID,
                ParrySidestep.staticID,
                ShieldWithOverdriveTimeOut.staticID, 
                OverhealGrantsShield.staticID,

                ResurrectArcanaLoss.staticID,
                DashInvulnerability.staticID,
                LightningChargeFamiliarItem.staticID,
                SummonDamageItem.staticID,
                DashCancelLowersCD.staticID,
                IgnoreHurtDuringCast.staticID,
                GoldOnKillStreak.staticID,
                BuyWithHP.staticID,
                ResetCDChance.staticID
            }
        },
        {
            4,
            new()
            {
                SevenFlushFire.staticID,
                SevenFlushLightning.staticID,

                DoubleAttackChance.staticID,
                DamageUpAtLowHealth.staticID,
                SuperCritChance.staticID,
                DamageUpWithGold.staticID,
                BuffWithOverdrive.staticID,
                LightningAura.staticID,
                FrostAura.staticID,
                FireAuraItem.staticID,
                CritAfterEvade.staticID,
                ExplosionOnKillChance.staticID,
                DamageUpWithCC.staticID,
                EmpowerArcanaOnStageLoad.staticID,
                DamageUpWhenHurt.staticID,
                CritUpAtLowHealth.staticID,
                CritDamageUp.staticID,
                DamageUpWithMapReveal.staticID,
                FreezeOnKillChance.staticID,

                SevenFlushAir.staticID,
                SevenFlushEarth.staticID,
                StatueCamo.staticID,

                DefenseUpOnTakeDamage.staticID,
                ArmorUpAtLowHealth.staticID,
                BurnImmune.staticID,
                PoisonImmune.staticID,
                FreezeImmune.staticID,
                EvadeCrit.staticID,
                OverdriveDefense.staticID,
                HealWithMapReveal.staticID,
                ElementalResistanceWithArcana.staticID,
                IncreaseBuffDuration.staticID,
                MoveSpeedUpPerCD.staticID,
                OverdriveToHealth.staticID,
                DestroyEnemyProjectilesOnHit.staticID,
                EvadeUpAtLowHealth.staticID,
                MindControlOnHurt.staticID,
                InvulnerableOnMultiHurt.staticID,      
                MaxHealthUpOnHeal.staticID,

                RainbowTrail.staticID,
                OverdriveMaxAtLowHealth.staticID,
                SummonCountItem.staticID,
                SevenFlushWater.staticID,
                AltElementLowersCD.staticID,
                GoldOnTakeDamage.staticID,

                OverdriveOnTakeDamage.staticID,
                StoreRestock.staticID,
                SlowEnemyProjectiles.staticID,
                AlwaysWinProjectiles.staticID,
                BuffOnProjectileNegate.staticID,
                EnemyHPBars.staticID,
                FreePurchaseChance.staticID,
                PlateEnemyPreventSkills.staticID,
                LeatherEnemyPreventSkills.staticID,
                ClothEnemyPreventSkills.staticID,
                FreeDashChargesOnKillChance.staticID
            }
        },
    };
    /// <summary>
    /// Groups of item IDs, one inner list per group. The first group holds the five elemental
    /// charge familiar items and the second holds the three enemy-skill-prevention items.
    /// </summary>
    public static List<List<string>> mutuallyExclusiveItems = new()
    {
        {
            new()
            {
                FireChargeFamiliarItem.staticID,
                AirChargeFamiliarItem.staticID,
                EarthChargeFamiliarItem.staticID,
                LightningChargeFamiliarItem.staticID,
                WaterChargeFamiliarItem.staticID
            }
        },
        {
            new()
            {
                PlateEnemyPreventSkills.staticID,
                LeatherEnemyPreventSkills.staticID,
                ClothEnemyPreventSkills.staticID
            }
        }
    };


    /// <summary>
    /// Maps an item ID to the item IDs that block it: ItemReqMet rejects the key if any active
    /// player holds one of the listed items. The entries mirror each other. Holding FireStanza
    /// blocks FrostFlameStanza, and holding FrostFlameStanza blocks both FireStanza and IceStanza.
    /// </summary>
    public static Dictionary<string, List<string>> itemExcludeReqDict = new()
    {
        {FireStanza.staticID, new List<string>{FrostFlameStanza.staticID}},
        {IceStanza.staticID, new List<string>{FrostFlameStanza.staticID}},
        {FrostFlameStanza.staticID, new List<string>{FireStanza.staticID, IceStanza.staticID}},

        {WanderersDoll.staticID, new List<string>{WanderersSet.staticID}},
        {WanderersFigurine.staticID, new List<string>{WanderersSet.staticID}},

        {WanderersSet.staticID, new List<string>{WanderersDoll.staticID, WanderersFigurine.staticID}}
    };
    /// <summary>
    /// Maps an item ID to the item IDs it requires; every active player must hold every listed
    /// item. It starts empty, so ItemReqMet passes this check unless entries are added.
    /// </summary>
    public static Dictionary<string, List<string>> itemItemReqDict = new();
    /// <summary>
    /// Maps an item ID to the skill IDs it requires, checked per player through HasSkill in
    /// SpellReqMet. It also starts empty.
    /// </summary>
    public static Dictionary<string, List<string>> itemSkillReqDict = new();

    /// <summary>
    /// Chaos arcana IDs searched by GetLockedChaosArcana. That method shuffles this shared list, so
    /// its order does not stay fixed.
    /// </summary>
    public static List<string> chaosSkillList = new()
    {
        Player.UseChaosBasic.staticID,
        Player.ChaosDashState.staticID,

        Player.UseMortalCoil.staticID,
        Player.UseVoidShift.staticID,
        Player.UseChaosCluster.staticID,
        Player.UseChaosBeam.staticID,
        Player.UsePhantomKnights.staticID,
        Player.UseChaosEraser.staticID
    };

    /// <summary>
    /// Skill tier count used by the tier loops as indices 0 to maxSkillTier - 1. It must not exceed
    /// the keys in skillTierDict.
    /// </summary>
    public static int maxSkillTier = 5;
    /// <summary>
    /// Skill IDs grouped into tiers 0 to 4. ResetAvailableSkills walks the tiers in order to fill
    /// the skill pools, and GetSkillTier turns the tier index into a platinum price bonus.
    /// </summary>
    public static Dictionary<int, List<string>> skillTierDict = new()
    {
        {
            0,
            new()
            {
                Player.FlameStrikeBasic.staticID,
                Player.ShootFireArc.staticID,
                Player.ShootFireball.staticID,
                Player.WindSlashBasic.staticID,
                Player.DashState.staticID,
                Player.ShootArrowState.staticID,
                Player.SwordThrowState.staticID,
                Player.EarthSpikeBasic.staticID,
                Player.UseDragonStomp.staticID,
                Player.SummonChurningEarth.staticID,
                Player.BoltRailBasic.staticID,
                Player.SummonThunderWaveState.staticID,
                Player.UseIonSpike.staticID,
                Player.WaterArcBasic.staticID,
                Player.ThrowIceLance.staticID,
                Player.UseFrostFan.staticID
            }
        },
        {
            1,
            new()
            {
                Player.FireDashState.staticID,
                Player.BerserkState.staticID,
                Player.SummonHomingMissilesState.staticID,
                Player.SummonFireWall.staticID,
                Player.UseBabylonScales.staticID,
                Player.UseMindControlCloud.staticID,
                Player.UseHeroicLeap.staticID,
                Player.UseSlicingBarrage.staticID,
                Player.UseChessPiece.staticID,
                Player.SummonBoulderShield.staticID,
                Player.UseGraspingEarth.staticID,
                Player.UseEarthJump.staticID,
                Player.UseElectricAura.staticID,
                Player.UseMagSphere.staticID,
                Player.TeleStrikeState.staticID,
                Player.UseShockSpear.staticID,
                Player.IceDashState.staticID,
                Player.UseCreepingTendril.staticID,
                Player.SummonSwordStorm.staticID,
                Player.SummonIceSeekersState.staticID
            }
        },
        {
            2,
            new()
            {
                Player.UseFlameSwirl.staticID,
                Player.UseBlazingBlitz.staticID,
                Player.UseFlameReturner.staticID,
                Player.UseCombustionWave.staticID,
                Player.AirSpinBasic.staticID,
                Player.SummonTumbleFistState.staticID,
                Player.SummonTornadoState.staticID,
                Player.UseWhirlwind.staticID,
                Player.UseTwister.staticID,
                Player.UseRockThrowBasic.staticID,
                Player.PoisonDash.staticID,
                Player.UseShatterStone.staticID,
                Player.UseEarthDrill.staticID,
                Player.UseEarthCascade.staticID,
                Player.ShockTouchBasic.staticID,
                Player.ChainedDash.staticID,
                Player.UseThunderDrop.staticID,
                Player.UseCurrentBurst.staticID,
                Player.ShootBallLightningState.staticID,
                Player.WaterDash.staticID,
                Player.UseWaterBlast.staticID,
                Player.FreezingLungeState.staticID,
                Player.UseAquaPrison.staticID,
                Player.SummonBlizzardState.staticID
            }
        },
        {
            3,
            new()
            {
                Player.FireBounceBasic.staticID,
                Player.FireMineDash.staticID,
                Player.UseFireBlastState.staticID,
                Player.UseCircleBurner.staticID,
                Player.UseFlameLeap.staticID,
                Player.UseFireMinion.staticID,
                Player.AirChannelDash.staticID,
                Player.UseWindSlam.staticID,
                Player.ShootVacuumShot.staticID,
                Player.MultiShotState.staticID,
                Player.UseWindMinion.staticID,
                Player.EarthDashState.staticID,
                Player.UseEarthEnhance.staticID,
                Player.UsePoisonBolas.staticID,
                Player.UseEarthWheel.staticID,
                Player.UseEarthAxe.staticID,
                Player.UseEarthMinion.staticID,
                Player.LightningDashState.staticID,
                Player.UseShockNova.staticID,
                Player.UsePiercingShock.staticID,
                Player.UseLightningShuriken.staticID,
                Player.UseThunderAnchor.staticID,
                Player.UseLightningMinion.staticID,
                Player.IceDaggerBasic.staticID,
                Player.UseIceChakram.staticID,
                Player.UseWaterBall.staticID,
                Player.UseAquaBeam.staticID,
                Player.UseWaterMinion.staticID
            }
        },
        {
            4,

            new()
            {
                Player.UseExplosiveCharge.staticID,
                Player.UseBlazingCombo.staticID,
                Player.UseFlameSlash.staticID,
                Player.UseFlameBuster.staticID,
                Player.UseVacuumFlame.staticID,
                Player.SummonMeteorStrikeState.staticID,
                Player.UseFireWard.staticID,
                Player.UseWindDefense.staticID,
                Player.UseDragonBreath.staticID,

                Player.UseTornadoKick.staticID,
                Player.UseWindBall.staticID,
                Player.UseAirWave.staticID,
                Player.UseWindWard.staticID,
                Player.UseEarthRebound.staticID,
                Player.UseSpikeRing.staticID,
                Player.UseShieldCharge.staticID,
                Player.UseThrowBoulder.staticID,
                Player.UseVineWave.staticID,
                Player.UseEarthWard.staticID,
                Player.UseLightningFist.staticID,
                Player.UseVoltSplinter.staticID,
                Player.ShootBoltClaymore.staticID,
                Player.UseThunderFan.staticID,
                Player.UseShockLine.staticID,
                Player.UseLightningWard.staticID,
                Player.CircleStrikeState.staticID,
                Player.UseWaterSlam.staticID,
                Player.UseWaterBounce.staticID,
                Player.SummonBubbleBarrageState.staticID,
                Player.SummonIceWaveState.staticID,
                Player.SummonShark.staticID,
                Player.UseWaterWard.staticID
            }
        }
    };

    /// <summary>
    /// Item IDs that DropItem can draw from. ResetAvailableItems rebuilds it, and each
    /// GetAvailableItemID draw shrinks it.
    /// </summary>
    private static List<string> availableItemIDList = new();
    /// <summary>
    /// Locked item IDs gathered tier by tier; GetLockedItemID draws from it and removes the drawn
    /// ID.
    /// </summary>
    private static List<string> lockedItemIDList = new();
    /// <summary>
    /// Cursed item IDs that pass the sale and requirement checks and that no player owns. They are
    /// drawn only when the cursed roll in GetAvailableItemID succeeds.
    /// </summary>
    private static List<string> cursedItemIDList = new();

    /// <summary>
    /// Skills that no active player has equipped, taken from the tiers that ResetAvailableSkills
    /// scanned.
    /// </summary>
    private static List<string> availableSkillList = new();
    /// <summary>
    /// The part of the available skills for which CheckSkillDataEntry reports false.
    /// </summary>
    private static List<string> lockedSkillList = new();
    /// <summary>
    /// Non-chaos skills with a signature variant that the first active player has not unlocked.
    /// </summary>
    private static List<string> lockedSigList = new();
    /// <summary>
    /// Skill IDs assigned to any active player, collected so they can be left out of the pools.
    /// </summary>
    private static List<string> currentPlayerSkills = new();

    /// <summary>
    /// All tier skill IDs, joined in tier order by InitializeSkillList.
    /// </summary>
    private static List<string> completeSkillList = new();

    /// <summary>
    /// Appends tiers 0 through maxSkillTier - 1 in order to the existing list without clearing it
    /// first.
    /// </summary>
    private static void InitializeSkillList()
    {
        for (int i = 0; i < maxSkillTier; ++i)
            completeSkillList.AddRange(skillTierDict[i]);
    }

    /// <summary>
    /// Searches tiers from 0 upward and returns the first tier whose list contains the ID. An ID in
    /// no tier, or an unknown ID, gives 0, the same result as a real tier-0 item.
    /// </summary>
    private static int GetItemTier(string givenID)
    {
        for (int i = 0; i < maxItemTier; ++i)
        {
            if (itemTierDict[i].Contains(givenID))
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Mirrors GetItemTier over skillTierDict. Unknown skills also report tier 0, which the clamp
    /// in GetPlatPrice raises to 1.
    /// </summary>
    private static int GetSkillTier(string givenID)
    {
        for (int i = 0; i < maxSkillTier; ++i)
        {
            if (skillTierDict[i].Contains(givenID))
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Marker ID: DropSkill and DropItem skip any drawn or given ID equal to it instead of spawning
    /// anything.
    /// </summary>
    public const string noDropID = "DoNotDrop";

    /// <summary>
    /// Backing field for GlobalGoldModifier; it stays null until the first read.
    /// </summary>
    private static SyncedNumVarStat _globalGoldModifier;
    /// <summary>
    /// Created on first read with a base value of 1.1, so the gold stat and the co-op toggle work
    /// without any prior Initialize call.
    /// </summary>
    public static SyncedNumVarStat GlobalGoldModifier
    {
        get
        {
            if (_globalGoldModifier == null)
                _globalGoldModifier = new SyncedNumVarStat(1.1f);

            return _globalGoldModifier;
        }
    }
    private static NumVarStatMod coopGoldMod = new("CoopGoldMod", 0.1f, 10, VarStatModType.Multiplicative);
    /// <summary>
    /// Write-only setter: it passes the flag, together with the one shared coopGoldMod, to Modify
    /// on GlobalGoldModifier. Going through the property first creates the stat if it does not
    /// exist yet.
    /// </summary>
    public static bool SetCoopGoldMod { set { GlobalGoldModifier.Modify(coopGoldMod, value); } }

    /// <summary>
    /// Gold a stage is expected to yield; GoldCompensationVal measures the net level gold against
    /// it.
    /// </summary>
    private const int targetGoldPerStage = 200;
    /// <summary>
    /// Lower bound shared by both compensation values. It also sets the gold upper bound, 1 + (1 -
    /// 0.5) = 1.5.
    /// </summary>
    private const float minMaxCompVal = 0.5f;
    /// <summary>
    /// Fraction of the level's enemies that must be defeated before gold compensation applies.
    /// </summary>
    private const float minPercentageForCompensation = 0.50f;
    /// <summary>
    /// Level gold subtracted before the comparison with the target, so gold counted here does not
    /// affect the compensation. Reset sets it back to 0.
    /// </summary>
    public static float nonCompensatedGoldVal = 0;
    /// <summary>
    /// Returns 1 until at least half the level's enemies are defeated. After that, percentageMod =
    /// 1 - (levelGold - nonCompensatedGoldVal) / 200. With 100 net gold it is 0.5 and the result is
    /// Lerp(1, 1.5, 0.5) = 1.25. With 300 it is -0.5 and the result is Lerp(1, 0.5, 0.5) = 0.75.
    /// Mathf.Lerp clamps t to 0..1, so the value stays between 0.5 and 1.5: 1.5 at 0 net gold and
    /// 0.5 at 400 or more.
    /// </summary>
    public static float GoldCompensationVal
    {
        get
        {
            if (Level.EnemyDefeatedPercentage < minPercentageForCompensation)
                return 1f;

            // nonCompensatedGoldVal is a float, so the numerator is a float and the division by
            // the int constant keeps its fraction.
            float percentageMod = 1f - (GameController.levelGold - nonCompensatedGoldVal) / targetGoldPerStage;

            // A negative mod means more gold than the target was collected, so the multiplier
            // falls below 1. A positive mod means less was collected, so it rises above 1.
            return percentageMod < 0f ? Mathf.Lerp(1f, minMaxCompVal, -percentageMod) : Mathf.Lerp(1f, 1f + (1f - minMaxCompVal), percentageMod);
        }
    }

    /// <summary>
    /// Scales platinum by difficulty at 0.25 per difficulty level, capped at 1. Difficulty 2 gives
    /// 0.5, and difficulty 4 or higher gives 1.
    /// </summary>
    public static float PlatPerStageMultiplier
    {
        get
        {
            return Mathf.Min(GameController.CurrentDifficulty * 0.25f, 1f);
        }
    }

    /// <summary>
    /// Health drop multiplier reached when a player is near zero health. It starts at 1.75, and its
    /// CurrentValue is read on each HealthDropCompensationVal read, so changes to the stat take
    /// effect on the next read.
    /// </summary>
    public static SyncedNumVarStat maxHealthDropStat = new(1.75f);
    /// <summary>
    /// Scratch value rewritten on every HealthDropCompensationVal read; it carries nothing from one
    /// read to the next.
    /// </summary>
    private static float lowesthealthPercentage = 0;
    /// <summary>
    /// Finds the lowest health fraction among living players, where 1 is full, and returns
    /// Lerp(max, 0.5, lowest). With the stat at 1.75, a player at 0.5 health gives 1.125 and a
    /// player at 0.2 gives 1.5. If every player is either at full health or at 0 health, the result
    /// is 0.5.
    /// </summary>
    public static float HealthDropCompensationVal
    {
        get
        {
            lowesthealthPercentage = 1;
            foreach (Player player in GameController.activePlayers)
            {
                // The null check skips empty player entries. The > 0 test ignores players at zero
                // health, so they cannot pull the value up to the maximum.
                if (player != null && player.health.HealthPercentage > 0 && player.health.HealthPercentage < lowesthealthPercentage)
                    lowesthealthPercentage = player.health.HealthPercentage;
            }

            return Mathf.Lerp(maxHealthDropStat.CurrentValue, minMaxCompVal, lowesthealthPercentage);
        }
    }

    private static bool ChaosSpellsAvailable => GameDataManager.gameData.chaosSpellsAvailable;
    private static Dictionary<string, int> priceDict;
    /// <summary>
    /// Filled from the store price JSON on first use and cached after that. A name that appears
    /// twice keeps its last price, because the indexer overwrites the earlier one.
    /// </summary>
    private static Dictionary<string, int> PriceDict
    {
        get
        {
            if (priceDict == null)
            {
                priceDict = new Dictionary<string, int>();

                string jsonData = ChaosBundle.Get<TextAsset>("Assets/Data/Loot/StorePrices.json").text;
                StorePrices stagesInfo = JsonUtility.FromJson<StorePrices>(jsonData);
                for (int i = 0; i < stagesInfo.storePrices.Length; ++i)
                {
                    priceDict[stagesInfo.storePrices[i].name] = stagesInfo.storePrices[i].price;
                }
            }

            return priceDict;
        }
    }

    private static int GetBasePrice(string givenID)
    {
        // IDs with no price entry fall back to a base price of 1.
        return PriceDict.ContainsKey(givenID) ? PriceDict[givenID] : 1;
    }

    /// <summary>
    /// Gold price is the base price times 25, so an unlisted ID costs 25 and a base of 4 costs 100.
    /// </summary>
    public static int GetPrice(string givenID)
    {
        return GetBasePrice(givenID) * 25;
    }

    /// <summary>
    /// Platinum price is the base price plus a tier bonus. Items add (tier + 1) * 4, so a tier-2
    /// item with base 3 costs 3 + 12 = 15. Skills add their tier clamped to 1..4, times 5: tiers 0
    /// and 1 both add 5 and tier 4 adds 20, so a tier-0 skill with base 3 costs 8.
    /// </summary>
    public static int GetPlatPrice(string givenID, bool isItem = true)
    {
        return GetBasePrice(givenID) + (isItem ? (LootManager.GetItemTier(givenID) + 1) * 4 : Mathf.Clamp(LootManager.GetSkillTier(givenID), 1, 4) * 5);
    }

    /// <summary>
    /// Null until Initialize runs. DropLoot reads it without a null check, so Initialize must come
    /// first.
    /// </summary>
    private static Dictionary<string, DropTableEntry> lootDropTable;

    /// <summary>
    /// Order matters here: the drop table is built and the item data entries are checked before
    /// Reset queries unlock state to build the pools.
    /// </summary>
    public static void Initialize()
    {
        lootDropTable = new();
        // Each call replaces any earlier table with a fresh dictionary parsed into LootTable with
        // JsonUtility.
        LootTable lootTable = JsonUtility.FromJson<LootTable>(ChaosBundle.Get<TextAsset>("Assets/Data/Loot/LootTable.json").text);

        for (int i = 0; i < lootTable.dropTableEntries.Length; ++i)
        {
            DropTableEntry entry = lootTable.dropTableEntries[i];
            
            entry.SetMaxValues();
            // Dictionary.Add throws on a duplicate entry name, so the JSON must list each name
            // only once.
            lootDropTable.Add(entry.name, entry);
        }

        foreach (string key in completeItemDict.Keys)
        {
            // Has the game data check an entry for each registered item key before the unlock
            // checks in ResetAvailableItems read them.
            GameDataManager.gameData.CheckItemDataEntry(key);
        }

        InitializeSkillList();

        Reset();
    }

    public static void Reset()
    {
        // Items are rebuilt before skills. Both steps read GameController.activePlayers, so the
        // players must be set up before Reset is called.
        ResetAvailableItems();
        ResetAvailableSkills();

        nonCompensatedGoldVal = 0;
    }

    /// <summary>
    /// Builds the skill pools in three passes. First it records the skills equipped by any active
    /// player. Then it records locked signature skills from the first player only, because gotSigs
    /// stops later players. Last it walks the tiers to fill the available and locked lists.
    /// </summary>
    public static void ResetAvailableSkills()
    {
        currentPlayerSkills.Clear();
        lockedSigList.Clear();
        bool gotSigs = false;
        foreach (Player player in GameController.activePlayers)
        {
            for (int i = 0; i < player.assignedSkills.Length; i++)
            {
                if (player.assignedSkills[i] != null)
                    currentPlayerSkills.Add(player.assignedSkills[i].skillID);
            }

            if(!gotSigs)
            {
                gotSigs = true;
                foreach(Player.SkillState skillState in player.skillsDict.Values)
                {
                    // Chaos-element skills never enter the signature list, and null entries in
                    // skillsDict are skipped.
                    if (skillState != null && skillState.element != ElementType.Chaos && skillState.hasSignatureVariant && !skillState.signatureUnlocked)
                        lockedSigList.Add(skillState.skillID);
                }
            }
        }

        availableSkillList.Clear();
        lockedSkillList.Clear();

        for (int i = 0; i < maxSkillTier; ++i)
        {
            // Shuffling the shared tier list before the reverse walk randomizes the order of both
            // pools.
            skillTierDict[i].Shuffle();
            for (int j = skillTierDict[i].Count - 1; j >= 0; --j)
            {
                string skillID = skillTierDict[i][j];

                // A skill equipped by any one player is left out of both pools for all players.
                if (currentPlayerSkills.Contains(skillID))
                    continue;

                availableSkillList.Add(skillID);
                // A false result marks the skill as locked, and it also stays in the available
                // list.
                if (!GameDataManager.gameData.CheckSkillDataEntry(skillID, false))
                    lockedSkillList.Add(skillID);
            }
            // The check runs only after a full tier, so the pools stop at the first tier where 24
            // or more locked skills have been counted. If tiers 0 and 1 together give 30 locked
            // skills, tiers 2 to 4 are missing from the available list as well.
            if (lockedSkillList.Count >= 24)
                break;
        }
    }

    /// <summary>
    /// Builds the item pools from the full key set in stages. It gathers locked IDs tier by tier,
    /// splits off cursed IDs and drops locked or combine-only ones, and filters the cursed IDs by
    /// sale flag and requirements. It then adds the gathered locked IDs back, filters by sale flag
    /// and requirements, and removes anything a player already owns.
    /// </summary>
    public static void ResetAvailableItems()
    {
        // Working set of candidate IDs; being a HashSet, it keeps the later union from adding
        // duplicates.
        HashSet<string> tempSet = new(completeItemDict.Keys);
        HashSet<string> notAvailableItems = new();
        
        tempSet.Remove(Globals.startingItemID); // failsafe, starting item should not be shown
        tempSet.Remove(PlayerWinItem.staticID); // failsafe, player win items should not be avail

        lockedItemIDList.Clear();
        // Uses the same cut-off as the skill pools: tiers after the one that brings the count to
        // 24 locked items are not scanned.
        for (int i = 0; i < maxItemTier; ++i)
        {
            itemTierDict[i].Shuffle();
            for (int j = 0; j < itemTierDict[i].Count; ++j)
            {
                if (!Item.IsUnlocked(itemTierDict[i][j], false))
                    lockedItemIDList.Add(itemTierDict[i][j]);
            }
            if (lockedItemIDList.Count >= 24)
                break;
        }

        cursedItemIDList.Clear();
        foreach (string key in tempSet)
        {
            // Cursed items leave the normal pool whether or not they are unlocked.
            if(completeItemDict[key].isCursed)
            {
                cursedItemIDList.Add(key);
                notAvailableItems.Add(key);
                continue;
            }

            // Locked items are removed here, but they return through the union below if they were
            // gathered from the tier lists.
            if (!Item.IsUnlocked(key, false) || completeItemDict[key].combineOnly)
            {
                notAvailableItems.Add(key);
                continue;
            }
        }

        // Removal happens after the loop because a HashSet cannot be changed while it is being
        // enumerated.
        tempSet.ExceptWith(notAvailableItems);
        notAvailableItems.Clear();

        // Walks backward so that RemoveAt does not shift entries that have not been visited yet.
        for(int i = cursedItemIDList.Count - 1; i >= 0; --i)
        {
            string itemID = cursedItemIDList[i];

            if(completeItemDict[itemID].notForSale || !AllRequirementsMet(itemID))
            {
                cursedItemIDList.RemoveAt(i);
            }
        }

        // Locked tier items rejoin the available pool, so an ordinary drop can hand out a locked
        // item.
        tempSet.UnionWith(lockedItemIDList);

        foreach (string key in tempSet)
        {
            if (completeItemDict[key].notForSale || !AllRequirementsMet(key))
            {
                notAvailableItems.Add(key);
            }
        }

        // Owned items leave the available pool and the cursed list, so no player is offered an
        // item any player already holds. The locked list still keeps them.
        foreach (Player player in GameController.activePlayers)
        {
            foreach (string itemID in player.inventory.GetItemIDList())
            {
                notAvailableItems.Add(itemID);
                cursedItemIDList.Remove(itemID);
            }
        }

        tempSet.ExceptWith(notAvailableItems);
        notAvailableItems.Clear();
        
        // A new list is built from the set. Its order follows the HashSet, which does not matter
        // because draws are random.
        availableItemIDList = new List<string>(tempSet);
    }

    /// <summary>
    /// Does nothing for an unknown entry name. Soul drops happen only in co-op while a player is
    /// dead. The other five drop kinds are always attempted in a fixed order, each with the amount
    /// the entry reports.
    /// </summary>
    public static void DropLoot(string entryName, Vector2 location)
    {
        if (!lootDropTable.ContainsKey(entryName))
            return;

        DropTableEntry chosenEntry = lootDropTable[entryName];

        if(GameController.PlayerIsDead() && GameController.coopOn)
            DropSoul(location, chosenEntry.SoulAmount);
        DropGold(location, chosenEntry.GoldAmount);
        DropPlat(location, chosenEntry.PlatAmount);
        DropHealth(location, chosenEntry.HealthAmount);
        DropSkill(location, chosenEntry.SkillAmount, chosenEntry.SkillID, chosenEntry.lockedSkillDropRate, chosenEntry.signatureSkillDropRate, chosenEntry.SkillElementSet);
        DropItem(location, chosenEntry.ItemAmount, chosenEntry.ItemID);
    }

    public static void DropSoul(Vector3 spawnLocation, int amount)
    {
        GameController.itemSpawner.SpawnItemWithCount(ItemSpawner.PoolType.SoulPowerup, spawnLocation, amount, true, 1.5f);
        // The alert emote on the current ghost fires only when at least one soul is requested and
        // a ghost exists.
        if (amount > 0 && Ghost.currentGhost != null)
            PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Alert, null, null, null, null, 0f, null, Ghost.currentGhost.emoteTrans);
    }

    public static void DropGold(Vector3 spawnLocation, int amount)
    {
        GameController.itemSpawner.SpawnGoldValue(amount, spawnLocation, true, 1.5f);
    }

    public static void DropPlat(Vector3 spawnLocation, int amount)
    {
        // Passes 3 in the argument position where the other drops pass 1.5.
        GameController.itemSpawner.SpawnItemWithCount(ItemSpawner.PoolType.Platinum, spawnLocation, amount, true, 3f);
    }

    public static void DropHealth(Vector3 spawnLocation, int amount)
    {
        GameController.itemSpawner.SpawnItemWithCount(ItemSpawner.PoolType.HealthPowerup, spawnLocation, amount, true, 1.5f);
    }

    /// <summary>
    /// Shuffles the chaos list, then returns the first skill that some active player has in
    /// skillsDict but has not unlocked; the shuffle makes the pick random among the locked ones.
    /// Returns an empty string when none is locked, and it removes nothing from any pool.
    /// </summary>
    public static string GetLockedChaosArcana()
    {
        LootManager.chaosSkillList.Shuffle();
        foreach (string skillID in LootManager.chaosSkillList)
        {
            foreach (Player player in GameController.activePlayers)
            {
                if (player.skillsDict.ContainsKey(skillID) && !player.skillsDict[skillID].isUnlocked)
                    return skillID;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Draws from exactly one list: the signature list when signature is true (even if locked is
    /// also true), else the locked list, else the available list. An empty chosen list gives an
    /// empty string, with no fallback to another list.
    /// </summary>
    public static string GetSkillID(bool locked = false, bool signature = false)
    {
        string returnString = string.Empty;

        if(signature)
        {
            if (lockedSigList.Count > 0)
                returnString = lockedSigList[UnityEngine.Random.Range(0, lockedSigList.Count)];
        }
        else if(locked)
        {
            if (lockedSkillList.Count > 0)
                returnString = lockedSkillList[UnityEngine.Random.Range(0, lockedSkillList.Count)];
        }
        else if (availableSkillList.Count > 0)
        {
            returnString = availableSkillList[UnityEngine.Random.Range(0, availableSkillList.Count)];
        }

        // A drawn ID is removed from all three lists, so it cannot be drawn again before the next
        // ResetAvailableSkills.
        if (returnString != string.Empty)
        {
            lockedSigList.Remove(returnString);
            lockedSkillList.Remove(returnString);
            availableSkillList.Remove(returnString);
        }

        return returnString;
    }

    /// <summary>
    /// The signature roll happens once per call, so a multi-skill drop is either entirely signature
    /// or entirely not. A given skillID is reused on every one of the amount iterations; otherwise
    /// a new ID is drawn on each iteration.
    /// </summary>
    public static void DropSkill(Vector3 spawnLocation, int amount, string skillID = "", float lockedSkillDropRate = 0, float signatureSkillDropRate = 0, HashSet<ElementType> elementSet = null, bool useLifeTime = false, bool isEmpowered = false)
    {
        bool isSignature = signatureSkillDropRate > 0 && signatureSkillDropRate > UnityEngine.Random.value;
        for (int i = 0; i < amount; ++i)
        {
            string newSkillID = string.Empty;
            if (skillID != string.Empty)
                newSkillID = skillID;
            else
            {
                // The locked pool is only tried when the roll falls below lockedSkillDropRate. A rate
                // of 0 therefore never tries it first, and a rate of 1 almost always does.
                if (lockedSkillDropRate > UnityEngine.Random.value)
                    newSkillID = GetSkillID(true, isSignature);

                // When isSignature is true, this second call still draws from the signature list,
                // so it only helps when the locked roll failed. The third call drops the signature
                // flag and uses the available list.
                if(newSkillID == string.Empty)
                    newSkillID = GetSkillID(false, isSignature);
                if (newSkillID == string.Empty)
                    newSkillID = GetSkillID(false, false);
            }

            if (newSkillID == string.Empty || newSkillID == noDropID) 
                continue;

            bool foundSkill = false;
            Player.SkillState skillState;
            // Only the first active player whose skillsDict holds the skill decides the suffix.
            // The loop then stops, so the suffix is added once.
            foreach (Player player in GameController.activePlayers)
            {
                if (player.skillsDict.ContainsKey(newSkillID))
                {
                    skillState = player.skillsDict[newSkillID];

                    if(isSignature)
                    {
                        // A signature drop for a skill without a signature variant becomes an
                        // empowered drop instead.
                        if (skillState.hasSignatureVariant)
                            newSkillID += "Signature";
                        else
                            newSkillID += "Empowered";
                    }
                    else if(isEmpowered)
                        newSkillID += "Empowered";
                    foundSkill = true;
                }

                if (foundSkill)
                    break;
            }

            // If no player's skillsDict holds the ID, nothing spawns, even though GetSkillID has
            // already removed it from the pools.
            if(foundSkill)
            {
                GameController.itemSpawner.SpawnItem(ItemSpawner.PoolType.SkillDrop, spawnLocation, true, 1.5f, newSkillID, true, useLifeTime, true);
                SoundManager.PlayAudio("DropSpell");
            }
        }
    }

    /// <summary>
    /// The given itemID is used only for the first drop; each later drop is drawn with a 10% cursed
    /// chance. For amount 3 with itemID X the drops are X and two pool draws. With an empty itemID,
    /// all three are drawn.
    /// </summary>
    public static void DropItem(Vector3 spawnLocation, int amount, string itemID = "", bool randomLoc = true)
    {
        for (int i = 0; i < amount; ++i)
        {
            // itemID is reassigned here, so after the first pass it holds the last drawn ID; the i
            // > 0 test is what forces a fresh draw each time.
            itemID = itemID == string.Empty || i > 0 ? GetAvailableItemID(0.10f) : itemID;

            // An empty result, from an exhausted pool, is skipped without any fallback.
            if (itemID == string.Empty || itemID == noDropID) continue;

            GameController.itemSpawner.SpawnItem(ItemSpawner.PoolType.ItemDrop, spawnLocation, randomLoc, 1.5f, itemID);
            SoundManager.PlayAudio("DropItem");
        }
    }

    /// <summary>
    /// Returns a random locked item ID and removes it, or returns an empty string when none remain.
    /// </summary>
    public static string GetLockedItemID()
    {
        string returnString = string.Empty;
        if (lockedItemIDList.Count > 0)
        {
            returnString = lockedItemIDList[UnityEngine.Random.Range(0, lockedItemIDList.Count)];
            lockedItemIDList.Remove(returnString);
        }

        return returnString;
    }

    /// <summary>
    /// Uses the cursed list when Random.value is at or below the chance, otherwise the available
    /// list. Random.value is never below 0, so the default of -1 never selects the cursed list,
    /// while 0.10 selects it about one time in ten.
    /// </summary>
    public static string GetAvailableItemID(float givenCursedChance = -1)
    {
        string returnString = string.Empty;

        List<string> listToUse = UnityEngine.Random.value <= givenCursedChance ? cursedItemIDList : availableItemIDList;
        // An empty chosen list returns an empty string without trying the other list, and a drawn
        // ID is removed so it is not dropped twice before the next Reset.
        if (listToUse.Count > 0)
        {
            returnString = listToUse[UnityEngine.Random.Range(0, listToUse.Count)];
            listToUse.Remove(returnString);
        }

        return returnString;
    }

    /// <summary>
    /// Both the item checks and the skill checks must pass.
    /// </summary>
    public static bool AllRequirementsMet(string givenID)
    {
        return ItemReqMet(givenID) && SpellReqMet(givenID);
    }

    /// <summary>
    /// Each active player must hold every required item, and no active player may hold an excluded
    /// item. With no active players, both checks pass.
    /// </summary>
    private static bool ItemReqMet(string givenID)
    {
        if (itemItemReqDict.ContainsKey(givenID))
        {
            foreach (Player player in GameController.activePlayers)
            {
                foreach (string itemID in itemItemReqDict[givenID])
                {
                    if (!player.inventory.ContainsItem(itemID))
                        return false;
                }
            }
        }

        if (itemExcludeReqDict.ContainsKey(givenID))
        {
            foreach (Player player in GameController.activePlayers)
            {
                foreach (string itemID in itemExcludeReqDict[givenID])
                {
                    if (player.inventory.ContainsItem(itemID))
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Like the item check, each active player must have every listed skill, as reported by
    /// HasSkill. With no active players, the check passes.
    /// </summary>
    private static bool SpellReqMet(string givenID)
    {
        if (itemSkillReqDict.ContainsKey(givenID))
        {
            foreach (Player player in GameController.activePlayers)
            {
                foreach (string skillID in itemSkillReqDict[givenID])
                {
                    if (!player.HasSkill(skillID))
                        return false;
                }
            }
        }

        return true;
    }
}
