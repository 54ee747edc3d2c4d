/*
 * An NPC shopkeeper: when game data reports the "Ward" NPC status, it places three outfit store
 * items at fixed offsets, filling each slot with the next locked outfit whose unlock condition is
 * met, or with an empty ID. Through its hub dialog it also sells a paid outfit buff:
 * HandleConditionalInteraction steers CurrentDialogIndex and, at index 4, charges platinum and
 * swaps the player's outfit for the Savile outfit. A static per-player flag records who has the
 * buff; static handlers subscribed in Start clear it when the player is destroyed and, on an
 * outfit equip, also unequip the Savile outfit.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutfitMerchantNpc : Npc
{
    private bool wardrobeUnlocked;
    public bool noOutfitsAvailable;
    public int outfitsOnSaleCount = 3;
    public int availableOutfitCount;
    private List<Outfit> lockedOutfitList = new List<Outfit>();
    private Transform spawnTransform;
    /// <summary>
    /// One offset per sale slot, 2 units apart, relative to the spawn transform and indexed by slot
    /// number.
    /// </summary>
    private Vector2[] spawnPositions =
    {
        new Vector2(-2,0),
        new Vector2(0,0),
        new Vector2(2,0)
    };
    /// <summary>
    /// Price of the buff in platinum, checked at index 2 and withdrawn at index 4.
    /// </summary>
    private int cost = 5;
    private int endDialogIndex = 4;

    /// <summary>
    /// Defeating any one of these bosses meets the "Venture" condition.
    /// </summary>
    private List<string> bossNameList = new List<string>
    {
        "EarthBoss",
        "FireBoss",
        "IceBoss"
    };
    private Dictionary<string, int> enemyDefeatedDict;

    /// <summary>
    /// Static and indexed by playerID, so the flags are shared by every merchant and last beyond
    /// this instance.
    /// </summary>
    private static bool[] playerBuffed = new bool[GameController.maxPlayerCount];


    public override void Awake()
    {
        base.Awake();
        spawnTransform = transform.Find("OutfitSpawnLocation");
    }


    public override void Start()
    {
        base.Start();

        wardrobeUnlocked = GameDataManager.gameData.CheckNPCStatus("Ward");
        overheadPromptHeight = 3;

        if (wardrobeUnlocked)
            LoadOutfitItems();

        // Removing before adding keeps the static handlers from being subscribed twice when Start
        // runs again.
        Player.playerDestroyEventHandlers -= PlayerDestroyEvent;
        Player.playerDestroyEventHandlers += PlayerDestroyEvent;

        Player.outfitEquipEventHandlers -= PlayerOutfitEquipEvent;
        Player.outfitEquipEventHandlers += PlayerOutfitEquipEvent;
    }


    public static void PlayerDestroyEvent(Player player)
    {
        playerBuffed[player.playerID] = false;
    }


    /// <summary>
    /// Only matters for a buffed player: that player loses the flag and the Savile outfit is
    /// unequipped.
    /// </summary>
    public static void PlayerOutfitEquipEvent(Player player, string outfitID)
    {
        if (playerBuffed[player.playerID])
        {
            playerBuffed[player.playerID] = false;
            Outfit.SavileOutfit.SetEquipStatus(player, false);
        }
    }


    /// <summary>
    /// Only the "OutfitMerchant-Hub" dialog is steered. It returns true only at indices 3 and 6,
    /// where it also sets playerLeavingDialog; every other path returns false.
    /// </summary>
    public override bool HandleConditionalInteraction()
    {
        if (myDialogID != "OutfitMerchant-Hub")
            return false;

        // If the player already has the buff, force dialogExitIndex
        if (playerBuffed[player.playerID] && CurrentDialogIndex < endDialogIndex)
        {
            CurrentDialogIndex = endDialogIndex;
            return false;
        }

        // Pride, my beloved
        if (CurrentDialogIndex == 0 && player.outfitID == "Pride")
        {
            CurrentDialogIndex = 6;
            return false;
        }

        // Ask if player wants to buy, apply detail
        else if (CurrentDialogIndex == 2)
        {
            // With a balance below 5 the index is left at 2.
            if (Player.platWallet.balance >= cost)
                CurrentDialogIndex = 3;
        }

        // Player buys 
        else if (CurrentDialogIndex == 3)
        {
            playerLeavingDialog = true;
            return true;
        }

        // Actually apply the buff
        else if (CurrentDialogIndex == 4)
        {
            // Order: set the flag, take 5 platinum, play sounds, unequip the current outfit, equip
            // Savile, emit 13 sparkles, then save.
            playerBuffed[player.playerID] = true;
            Player.platWallet.Withdraw(cost);
            SoundManager.PlayAudio("MenuBuy");
            SoundManager.PlayAudio("Tailor0");
            Outfit.GetAvailableOutfit(player.outfitID).SetEquipStatus(player, false);
            Outfit.SavileOutfit.SetEquipStatus(player, true);
            PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(13, player.transform.position + Vector3.up * 0.25f);
            GameDataManager.Save(true);

        }
        // Goodbye
        else if (CurrentDialogIndex == 6)
        {
            playerLeavingDialog = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Example: with locked outfits A and B, both meeting their conditions, slots 0 and 1 get A and
    /// B and slot 2 is empty. If the first locked outfit fails its condition it stays at the front,
    /// so it and every slot after it are filled empty.
    /// </summary>
    private void LoadOutfitItems()
    {
        lockedOutfitList.Clear();
        Outfit.UpdateOutfitDictData();

        foreach (Outfit curOutfit in Outfit.OutfitList)
            if (!curOutfit.unlocked)
                lockedOutfitList.Add(curOutfit);


        availableOutfitCount = lockedOutfitList.Count;
        // Counted before the unlock conditions are checked.
        noOutfitsAvailable = availableOutfitCount == 0;

        for (int i = 0; i < outfitsOnSaleCount; i++)
        {
            if (lockedOutfitList.Count > 0 && ConditionalRequirementMet(lockedOutfitList[0].outfitID))
            {
                CreateOutfitStoreItem(spawnPositions[i] + (Vector2)spawnTransform.position, lockedOutfitList[0].outfitID);

                lockedOutfitList.RemoveAt(0);
            }
            else
                CreateOutfitStoreItem(spawnPositions[i] + (Vector2)spawnTransform.position, string.Empty);
        }
    }



    private void CreateOutfitStoreItem(Vector2 givenPosition, string givenID)
    {
        // Parented to the merchant and priced in platinum.
        OutfitStoreItem createdItem = Globals.ChaosInst<OutfitStoreItem>(OutfitStoreItem.Prefab, transform, givenPosition);
        createdItem.outfitID = givenID;

        createdItem.outfitMerchant = this;
        createdItem.parentNpc = this;

        createdItem.usePlatinumCost = true;
    }


    private bool ConditionalRequirementMet(string givenName)
    {
        // Without game data or stats, every condition counts as met.
        if (GameDataManager.gameData == null || GameDataManager.gameData.gameStats == null)
            return true;

        switch (givenName)
        {
            case "Venture":
                enemyDefeatedDict = GameDataManager.gameData.gameStats.enemiesDefeatedDictionary;
                if (enemyDefeatedDict != null)
                    foreach (string curName in bossNameList)
                    {
                        // A boss counts only if its defeat count is above zero.
                        if (enemyDefeatedDict.ContainsKey(curName) && enemyDefeatedDict[curName] > 0)
                            return true;
                    }
                return false;

            case "Pride":
                enemyDefeatedDict = GameDataManager.gameData.gameStats.enemiesDefeatedDictionary;
                if (enemyDefeatedDict != null && enemyDefeatedDict.ContainsKey("FinalBoss") && enemyDefeatedDict["FinalBoss"] > 0)
                    return true;
                return false;
        }


        // Outfits without a case here have no extra condition.
        return true;
    }
}
