/*
 * Activation sets the base difficulty to 4. Deactivation resets it to 0 only outside a game scene,
 * so losing the item during a game scene keeps the raised difficulty.
 */
using UnityEngine;

public class PlayerWinItem : Item
{
    public static string staticID = "PlayerWin";

    public PlayerWinItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
        combineOnly = true;
    }

    public override void Activate()
    {
        GameController.baseDifficulty = 4;
    }

    public override void Deactivate()
    {
        if(!Globals.InGameScene())
        {
            GameController.baseDifficulty = 0;
        }
    }
}
