/*
 * Healing potion in the store. A successful Buy revives dead active players and heals living ones
 * by a share of max health that shrinks with the static buy counter. It then destroys every ghost
 * and the store item itself. Start registers the item as currentHealItem and notifies spawn
 * listeners.
 */
using UnityEngine;

public class HealStoreItem : StoreItem
{
    public float healPercentage;
    public delegate void SpawnEventHandler(HealStoreItem item);
    public static SpawnEventHandler spawnEventHandlers;

    public static int healBuyCount = 0;
    const int healCostIncrease = 0;
    static float healDecrease = 0.05f;

    public static HealStoreItem currentHealItem;

    GameObject ghostObj;

    public override void Start()
    {
        // heal cost increase with each buy stacking
        costStat.AddMod(new NumVarStatMod("HealCostIncrease", healCostIncrease * healBuyCount, 10, VarStatModType.Additive));

        base.Start();
        itemText.text = TextManager.GetItemName("HealingPotion");
        currentHealItem = this;

        if (spawnEventHandlers != null)
        {
            spawnEventHandlers(this);
        }

        priceMarker.OffsetSortValue(priceMarkerYOffset);
    }

    public override bool Buy(Player player)
    {
        // error catching
        if (!base.Buy(player))
        {
            return false;
        }

        foreach (Player curPlayer in GameController.activePlayers)
        {
            if (curPlayer == null)
            {
                continue;
            }

            // Dead players are reset and teleported to their partner instead of healed. Living
            // players at 0 health receive nothing.
            if (curPlayer.fsm.currentStateName.Contains("Dead"))
            {
                curPlayer.ResetPlayer(false, false, true, true, 0.25f);
                curPlayer.TeleportToPartner();
            }
            else if (curPlayer.health.CurrentHealthValue > 0)
            {
                curPlayer.health.RestoreHealth(GetHealValue(curPlayer));

                Instantiate(HealthPowerup.EffectPrefab, curPlayer.transform.position, Quaternion.identity);
            }
        }

        for (int i = GameController.ghosts.Count - 1; i >= 0; i--)
        {
            ghostObj = GameController.ghosts[i];
            if (ghostObj != null && ghostObj.GetComponent<Ghost>() != null)
            {
                ghostObj.GetComponent<Ghost>().DestroyGhost();
            }
        }

        RunData.reqItemStoreFound = true;
        ++healBuyCount;
        Destroy(gameObject);

        return true;
    }

    public override void HandleGoldEndStat(Player givenPlayer = null)
    {
        int playerCount = GameController.activePlayers.Length;
        // Splits the cost evenly across the player slots, rounding down. Example: a cost of 25
        // with 2 slots records 12 spent for each player. Null slots still count in the divisor.
        int temp = Mathf.FloorToInt(Cost / (float)playerCount);
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null)
            {
                player.stats.ModifyValue(PlayerEndStats.Stat.Spent, temp);
            }
        }
    }

    int GetHealValue(Player givenPlayer)
    {
        // Example: max health 100, healPercentage 0.5 and two earlier buys give 100 × (0.5 - 0.1)
        // = 40, which is raised to the floor of 50. The heal is never below 50.
        return Mathf.Max(50, Mathf.CeilToInt(givenPlayer.health.healthStat.ModifiedValue *
                             (healPercentage - (healBuyCount * healDecrease))));
    }
}
