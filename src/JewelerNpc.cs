/*
 * Trades 20 platinum for 200 gold through dialog, once per hub reset. A static flag shared by all
 * instances records that the trade happened and forces the dialog to its end index.
 */
using UnityEngine;

public class JewelerNpc : Npc
{
    static bool goldTraded;

    int cost = 20;
    int goldReturn = 200;
    int endDialogIndex = 3;

    public override void Start()
    {
        base.Start();

        // Because the flag is static, it carries over to new instances unless resetHubVars is set.
        if (GameController.resetHubVars)
            goldTraded = false;
    }

    public override bool HandleConditionalInteraction()
    {
        // After a trade, any earlier dialog index jumps straight to the end index 3.
        if (goldTraded && CurrentDialogIndex < endDialogIndex)
        {
            CurrentDialogIndex = endDialogIndex;
            return false;
        }

        switch (CurrentDialogIndex)
        {
            case 1:
                // Without enough platinum the index stays at 1.
                if (Player.platWallet.balance >= cost)
                    CurrentDialogIndex = 2;
                break;
            case 2:
                // Index 2 is the only case that marks the player as leaving and returns true.
                playerLeavingDialog = true;
                return true;
            case 3:
                // The flag, the wallet changes and the save all happen when dialog index 3 is
                // reached.
                goldTraded = true;
                Player.goldWallet.Deposit(goldReturn);
                Player.platWallet.Withdraw(cost);
                SoundManager.PlayAudio("MenuBuy");
                SoundManager.PlayAudio("Jeweler0");
                PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.AwwYis, 1, transform.position + Vector3.up * 2.75f);
                GameDataManager.Save(true, true);
                break;
        }

        return false;
    }
}
