/*
 * Heals the parent after each level load by a share of max health that scales with how much of the
 * minimap was revealed in the level just left. OnLevelLoad records the amount, and OnLoadComplete
 * applies it.
 */
using UnityEngine;

public class HealWithMapReveal : Item
{
    public static string staticID = "HealWithMapReveal";

    // values
    float mapRevealAmount = 0;
    float healthPerMapReveal = 0.1f;

    public HealWithMapReveal() : base()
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
        // unsubscribe
        GameController.levelLoadEventHandlers -= OnLevelLoad;
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;

        if (givenStatus)
        {
            // subscribe
            GameController.levelLoadEventHandlers += OnLevelLoad;
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
        }
    }

    void OnLevelLoad(string loadedLevel, string prevLevelName)
    {
        // Only leaving a tier scene counts. Any other previous scene resets the amount to 0, so no
        // heal follows.
        if (NextLevelLoader.InTierScene(prevLevelName))
        {
            mapRevealAmount = Minimap.RevealedVal;
        }
        else
        {
            mapRevealAmount = 0;
        }
    }

    void OnLoadComplete()
    {
        if (parentEntity != null && mapRevealAmount > 0)
        {
            // Example: RevealedVal 0.8 and max health 100 give CeilToInt(0.8 × 0.1 × 100) = 8.
            parentEntity.health.RestoreHealth(Mathf.CeilToInt(mapRevealAmount * healthPerMapReveal * parentEntity.health.healthStat.ModifiedValue));
        }
    }
}
