using System;
using UnityEngine;

public class TailorNpc : Npc
{
    /// <summary>
    /// Loaded from the bundle on first access and cached in a static field, so every tailor shares
    /// one prefab reference.
    /// </summary>
    static GameObject sparklePrefab;
    public static GameObject SparklePrefab { get { return sparklePrefab ?? (sparklePrefab = ChaosBundle.Get("Assets/Prefabs/Effects/OutfitSparkle.prefab")); } }
    /// <summary>
    /// Indexed by playerID, so IDs must stay below GameController.maxPlayerCount. Static, so a buff
    /// persists across tailor instances until a death or outfit change clears it.
    /// </summary>
    static bool[] playerBuffed = new bool[GameController.maxPlayerCount];
    Outfit currentOutfit;
    OutfitModStat currentMod;
    int goldCost = 100;
    int healthCost = 125;
    float upgradeValue = 1.5f;
    int currentHealth;
    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 3f;
        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.TailorRoom, this.transform.position, this.transform,1f,-1f);
        //must make sure that death event is removed before adding it, due to resuing the same delegate in different spots
        Player.playerDestroyEventHandlers -= PlayerDestroyEvent;
        Player.playerDestroyEventHandlers += PlayerDestroyEvent;
        Player.outfitEquipEventHandlers -= PlayerOutfitEquipEvent;
        Player.outfitEquipEventHandlers += PlayerOutfitEquipEvent;

    }
    /// <summary>
    /// Clearing the flag lets the player buy the upgrade again after respawning.
    /// </summary>
    public static void PlayerDestroyEvent(Player player)
    {
        //reset player buff if he died
        playerBuffed[player.playerID] = false;
    }
    /// <summary>
    /// A newly equipped outfit is unbuffed, so the tailor may upgrade it again.
    /// </summary>
    public static void PlayerOutfitEquipEvent(Player player, string outfitID)
    {
        //reset buff when player change outfit
        playerBuffed[player.playerID] = false;
    }
    /// <summary>
    /// the conditional interaction will loop infinitely until player decide to leave
    /// </summary>
    /// <returns></returns>
    public override bool HandleConditionalInteraction()
    {
        switch (CurrentDialogIndex)
        {
            case 0: 
                //if player has already been upgraded of their outfit
                if (playerBuffed[player.playerID])
                {
                    // Jumping to index 3 routes an already buffed player away from the purchase
                    // prompt.
                    CurrentDialogIndex = 3;

                }
                break;
            case 2:
                //Check if player has enough gold
                if (Player.goldWallet.balance < goldCost)
                {
                    //insufficient gold case
                    CurrentDialogIndex = 4;
                }
                break;
            case 3:
                // The flag is set before anything else so the purchase is marked done even if the
                // outfit lookup finds nothing.
                playerBuffed[player.playerID] = true;
                // Computed before the upgrade. With 300 health the stored value is 175; with 100
                // health it is -25, which the clamp below raises to 1.
                currentHealth = player.health.CurrentHealthValue-healthCost;
                PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(15,player.transform.position + Vector3.up * 0.25f );
                SoundManager.PlayAudio("MenuBuy");
                SoundManager.PlayAudio("Tailor0");
                UpgradePlayerOutfit();

                Player.goldWallet.Withdraw(goldCost);
               
                // Paying in health can never kill the player, because the result is clamped to at
                // least 1.
                player.health.CurrentHealthValue=Mathf.Max(1,currentHealth);
                //Unlock compass nav
                RunData.miscTailorRoomFound = true;
                break;
            case 4:
                playerLeavingDialog = true;
                return true;
        }
        return false;
    }

    /// <summary>
    /// upgrade the player outfit value by 50%
    /// </summary>
    void UpgradePlayerOutfit()
    {
        //get available outfit returns playeroutfit if outfitid = playerOutfit.baseID
        //if player don't have outfit equip 
        if (Outfit.GetAvailableOutfit(player.outfitID) == null)
        {
            return;
        }

        // Works on a copy so the scaled values do not touch the shared available outfit.
        currentOutfit = new Outfit(Outfit.GetAvailableOutfit(player.outfitID));
        Outfit.GetAvailableOutfit(player.outfitID).SetEquipStatus(player, false);


        // Hope and Patience with at most one mod switch to their enhanced outfits instead of
        // having their mods scaled.
        if (currentOutfit.outfitID == "Hope" && currentOutfit.modList.Count<=1)
        {
            Outfit.enhancedHope.SetEquipStatus(player, true);
        }
        else if (currentOutfit.outfitID == "Patience" && currentOutfit.modList.Count <= 1)
        {
            Outfit.enhancedPatience.SetEquipStatus(player, true);
        }
        else
        {
            // The suffix gives the copy its own ID, separate from the base outfit.
            currentOutfit.outfitID += "Upgraded";
            //parses copied outfit modstats
            foreach (OutfitModStat m in currentOutfit.modList)
            {
                currentMod = m;
                if (currentMod != null)
                {
                    //only buffs positive health modifiers
                    if (currentMod.modType == OutfitModStat.OutfitModType.Health)
                    {
                        // Only positive health values are scaled, so a health penalty is never
                        // made larger. A value of 20 becomes 30.
                        if (currentMod.addModifier.modValue > 0)
                        {
                            currentMod.addModifier.modValue *= upgradeValue;
                        }
                        if (currentMod.multiModifier.modValue > 0)
                        {
                            currentMod.multiModifier.modValue *= upgradeValue;
                        }
                    }
                    //Buff other status by 50%
                else
                    {
                        // Other mod types are scaled whatever their sign, so a negative value
                        // becomes more negative.
                        currentMod.addModifier.modValue *= upgradeValue;
                        currentMod.multiModifier.modValue *= upgradeValue;
                        currentMod.overrideModifier.modValue *= upgradeValue;
                    }

                }
            }
        }
        currentOutfit.SetEquipStatus(player, true);
        RunData.prdDict[player.playerID].outFitEnhanced = true;
        Globals.ChaosInst<Transform>(SparklePrefab, player.attackOriginTrans, player.attackOriginTrans.position);


    }
}
