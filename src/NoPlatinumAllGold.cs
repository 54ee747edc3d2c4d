/*
 * Cursed item that turns every platinum deposit into dropped gold at 3 gold per platinum. It does
 * this by hooking the wallet's pre-deposit event. The amount is then zeroed by reference, so the
 * wallet receives no platinum. Example: a deposit of 5 platinum drops 15 gold at the holder's
 * position.
 */
using UnityEngine;

public class NoPlatinumAllGold : Item
{
    #region Statics.

    public static string staticID = "NoPlatinumAllGold";

    #endregion

    private int goldPerPlat = 3;

    public NoPlatinumAllGold()
        : base()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
    }

    /// <summary>
    /// Called when there is a change in item equip.
    /// </summary>
    public override void Activate()
    {
        // platWallet is static, so the handler is removed before it is added to avoid double
        // conversion.
        Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
        Player.platWallet.preDepositEventHandlers += OnPlatDeposit;
    }

    public override void Deactivate()
    {
        Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
    }

    private void OnPlatDeposit(ref int givenAmount)
    {
        if (parentEntity == null)
            return;

        LootManager.DropGold(parentEntity.transform.position, givenAmount * goldPerPlat);
        // Zeroing the ref parameter cancels the platinum deposit itself.
        givenAmount = 0;
    }
}
