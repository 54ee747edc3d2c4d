/*
 * While held by a player, heals that player by 3 health per plat about to enter the shared plat
 * wallet and spawns the heal effect on them. Boss scenes are skipped.
 */
using UnityEngine;

[System.Serializable()]
public class HealOnPlatPickup : Item
{
    public static string staticID = "HealOnPlatPickup";

    int healthPerPlat = 3;

    public HealOnPlatPickup() : base()
    {
        ID = staticID;
        category = Item.Category.Defense;
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }

        // Always removes the handler first, so repeated toggles never stack subscriptions. It is
        // re-added only when activating.
        Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
        if (givenStatus)
        {
            Player.platWallet.preDepositEventHandlers += OnPlatDeposit;
        }
    }

    void OnPlatDeposit(ref int givenAmount)
    {
        if (parentPlayer == null || NextLevelLoader.InBossScene())
        {
            return;
        }

        // Example: depositing 4 plat restores 12 health. The ref amount is read but not changed.
        parentPlayer.health.RestoreHealth(givenAmount * healthPerPlat);
        Globals.ChaosInst<Transform>(HealthPowerup.EffectPrefab, parentPlayer.transform, parentPlayer.transform.position);
    }
}
