/*
 * A Misc marker item flagged as not for sale; activating or deactivating it does nothing.
 */
using UnityEngine;

public class PlayerStartItem : Item
{
    public static string staticID = "PlayerStart";

    public PlayerStartItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
        notForSale = true;
    }

    public override void Activate()
    {
    }

    public override void Deactivate()
    {
    }
}
