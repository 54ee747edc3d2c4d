/*
 * A shared store panel that stays active while any player has it open, tracking shoppers by
 * playerID; purchases draw from one gold wallet.
 */
using System;
using System.Linq;
using UnityEngine;

public class StoreUI : MonoBehaviour {
    internal Player[] shoppers = new Player[GameController.maxPlayerCount];

    public virtual void Load(Player newShopper) {
        this.gameObject.SetActive(true);
        shoppers[newShopper.playerID] = newShopper;
    }

    public virtual void Close(Player curShopper) {
        curShopper.fsm.ChangeState("Idle");
        this.shoppers[curShopper.playerID] = null;

        // Hides the panel only once every slot is empty, so one player closing it leaves it open
        // for another.
        if (shoppers.Count(s => s == null) == GameController.maxPlayerCount) {
            gameObject.SetActive(false);
        }
    }

    public static bool TryPurchase(Player shopper, int goldValue) {
        if (!Player.goldWallet.Withdraw(goldValue)) {
            SoundManager.PlayAudio("MenuError");
            return false;
        }

        SoundManager.PlayAudio("MenuBuy");
        return true;
    }
}
