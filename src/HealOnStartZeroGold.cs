/*
 * Cursed item that, after every load in a game scene, turns the whole shared gold balance into
 * healing. Every active player heals by a quarter of the balance, rounded up, and the balance is
 * then withdrawn.
 */
using UnityEngine;

public class HealOnStartZeroGold : Item
{
    public static string staticID = "HealOnStartZeroGold";
    float goldToHealRatio = 0.25f;

    public HealOnStartZeroGold() : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        isCursed = true;
    }

    public override void Activate()
    {
        // Anything put in here happens when the item gets added to the player.
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
    }

    public override void Deactivate()
    {
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
    }

    void OnLoadComplete()
    {
        if (!Globals.InGameScene())
        {
            return;
        }

        // Computed before the withdrawal. Example: 10 gold gives CeilToInt(2.5) = 3 health for
        // each player, and 0 gold gives 0.
        int healValue = Mathf.CeilToInt(Player.goldWallet.balance * goldToHealRatio);

        // remove gold
        Player.goldWallet.Withdraw(Player.goldWallet.balance);
        SoundManager.PlayAudio("MenuBuy");

        // give heal
        foreach (Player curPlayer in GameController.activePlayers)
        {
            if (curPlayer == null)
            {
                // A null entry ends the whole loop, so players listed after it are not healed.
                return;
            }

            curPlayer.health.RestoreHealth(healValue);
            SoundManager.PlayAudio("Powerup");
            Globals.ChaosInst<Transform>(HealthPowerup.EffectPrefab, curPlayer.transform, curPlayer.transform.position);
        }
    }
}
