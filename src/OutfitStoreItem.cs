/*
 * Sells one outfit, identified by outfitID, for platinum. Start shows the outfit's name and
 * palette, or marks the slot sold out when the ID is not in Outfit.OutfitDict. Buy checks the
 * shared platinum wallet, withdraws Cost, unlocks and saves the outfit, and then calls Sellout.
 * Sellout strips the icon and prompt, lowers the linked merchant's counts and removes this
 * component. The static wardSpawned flag lets only the first purchase after the latest Awake spawn
 * the wardrobe NPC.
 */
using UnityEngine;

public class OutfitStoreItem : StoreItem
{
    /// <summary>
    /// Loaded from the bundle the first time Prefab is read, then reused by every later read.
    /// </summary>
    private static GameObject prefab;
    public Sprite soldOutSprite;
    public Sprite mannequinSprite;
    /// <summary>
    /// Shared by all instances and cleared by each instance's Awake, so only the first successful
    /// Buy after that spawns the ward.
    /// </summary>
    public static bool wardSpawned;
    public OutfitMerchantNpc outfitMerchant;
    [HideInInspector]
    public string outfitID;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get(
                "Assets/Prefabs/Items/OutfitStoreItem.prefab"));
        }
    }

    public override void Awake()
    {
        base.Awake();
        wardSpawned = false;
    }

    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 3.5f;

        if(Outfit.OutfitDict.ContainsKey(outfitID))
        {
            itemText.text = TextManager.GetOutfitName(outfitID);
            itemSpriteRenderer.material.SetFloat("_PaletteIndex",
                Outfit.OutfitDict[outfitID].outfitColorIndex);
        }
        else
        {
            itemText.text = string.Empty;
            // An unknown ID leaves the slot sold out, which also lowers the linked merchant's
            // counts.
            Sellout();
        }
    }

    public void Sellout()
    {
        priceMarker.SetText("x");
        itemBGSpriteRenderer.sprite = soldOutSprite;
        // Destroying the icon and the prompt trigger keeps the slot from being shown as buyable
        // again, while the background and the price marker stay visible.
        Destroy(itemSpriteRenderer.gameObject);
        Destroy(promptTrigger.gameObject);

        if(outfitMerchant != null)
        {
            outfitMerchant.availableOutfitCount--;
            outfitMerchant.outfitsOnSaleCount--;
            // At zero or below, the merchant is flagged as having nothing left to offer.
            if(outfitMerchant.availableOutfitCount <= 0)
            {
                outfitMerchant.noOutfitsAvailable = true;
            }
        }

        // Only this component is removed, so the sold-out visuals stay in the scene.
        Destroy(this);
    }

    public override bool Buy(Player player)
    {
        // A missing wallet fails the purchase with no error sound or emote.
        if(Player.platWallet == null)
        {
            return false;
        }

        if(Player.platWallet.balance < Cost)
        {
            SoundManager.PlayAudio("MenuError");
            if(parentNpc != null)
            {
                parentNpc.PlayEmote(EmoteType.No);
            }
            return false;
        }

        SoundManager.PlayAudio("MenuBuy");
        Player.platWallet.Withdraw(Cost);
        Outfit.UnlockOutfit(outfitID,true);
        // The unlock is saved right after the withdrawal and unlock, before any notification or
        // achievement check.
        GameDataManager.Save(true,true);
        GameController.unlockNotifier.Notify(outfitID,
            UnlockNotifier.NoticeType.Outfit);
        AchievementManager.UnlockAchievement(Achievement.UnlockAllOutfits,
            false);

        // The prompt and name are cleared before Sellout destroys the prompt trigger.
        CurrentOverheadPrompt = null;
        ToggleItemName(false);
        Sellout();

        if(!wardSpawned)
        {
            wardSpawned = true;
            SpawnWard();
        }
        return true;
    }

    private void SpawnWard()
    {
        // The teleport effect, the wardrobe NPC and the short-lived circle attack all appear at
        // this fixed world position.
        Vector3 wardPosition = new Vector3(21.75f,27.5f,0f);
        PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(
            wardPosition,string.Empty,0f,Vector2.zero,1f,1f,null);
        Globals.ChaosInst<WardrobeNpc>(WardrobeNpc.Prefab,null,wardPosition,
            null);

        // The circle attack carries the player's tag and the fireball ID, is scaled to twice its
        // size, and is destroyed after 0.25 seconds.
        Attack wardAttack = Globals.ChaosInst<Attack>(Attack.CirclePrefab,
            null,wardPosition,null);
        wardAttack.SetAttackInfo("Player",Player.ShootFireball.staticID,1,
            false);
        wardAttack.transform.localScale = Vector3.one * 2f;
        Destroy(wardAttack.gameObject,0.25f);
    }
}
