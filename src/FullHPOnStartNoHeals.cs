/*
 * A cursed item that lowers maximum health through a -0.4 multiplicative mod and cancels heals
 * passed through the heal event. Each time the loading screen finishes, it restores health with
 * RestoreHealth and spawns the health-pickup effect on the entity.
 */
using UnityEngine;

public class FullHPOnStartNoHeals : Item
{
    public static string staticID = "FullHPOnStartNoHeals";

    private NumVarStatMod healthMod;

    public FullHPOnStartNoHeals()
    {
        ID = staticID;
        category = Category.Defense;
        isCursed = true;

        healthMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        if (parentEntity == null)
            return;

        parentEntity.health.healthStat.Modify(healthMod, givenStatus);

        // Both handlers are removed first and re-added only when enabling, so repeated activation
        // never subscribes twice and disabling leaves none attached.
        parentEntity.health.healEnterEventHandlers -= OnHealEnter;
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;

        if (givenStatus)
        {
            parentEntity.health.healEnterEventHandlers += OnHealEnter;
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
        }
    }

    private void OnHealEnter(ref int healAmount)
    {
        healAmount = 0;
    }

    private void OnLoadComplete()
    {
        if (parentEntity == null)
            return;

        parentEntity.health.RestoreHealth(1, true, true);
        Globals.ChaosInst<Transform>(HealthPowerup.EffectPrefab, parentEntity.transform, parentEntity.transform.position);
    }
}
