/*
 * Connects the game to the GOG Galaxy SDK and tracks session progress in three static flags:
 * initialized, signedIn and statsLoaded. Init starts the SDK, registers three listeners and
 * requests sign-in. The auth listener's success callback sets signedIn and calls InitStats, and a
 * successful stats retrieval then sets statsLoaded and starts AchievementManager. Achievement
 * writes and resets go ahead only once all three flags are true, so this chain of callbacks must
 * complete first. The overlay listener reapplies the current screen mode shortly after the Galaxy
 * overlay closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galaxy.Api;

public class GOGAuthListener : IAuthListener
{
    /// <summary>
    /// Stats are requested only from here, so statsLoaded can become true only after a successful
    /// sign-in.
    /// </summary>
    public override void OnAuthSuccess()
    {
        GOGManager.signedIn = true;
        GOGManager.InitStats();
    }

    public override void OnAuthFailure(FailureReason failureReason)
    {
        GOGManager.signedIn = false;
    }

    public override void OnAuthLost()
    {
        GOGManager.signedIn = false;
    }
}

public class GOGStatsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
{
    public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
    {
        GOGManager.statsLoaded = true;
        AchievementManager.Initialize();
    }

    public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason)
    {
        GOGManager.statsLoaded = false;
    }
}

public class GOGOverlayStateListener : IOverlayStateChangeListener
{
    /// <summary>
    /// On hide, this starts a delayed coroutine and stores it in the shared overlayCoroutine field.
    /// On show, it stops the stored coroutine, so reopening the overlay within the delay cancels
    /// the pending resolution call.
    /// </summary>
    public override void OnOverlayStateChanged(bool overlayIsActive = false)
    {
        if (!overlayIsActive)
        {
            GOGManager.overlayCoroutine = GameController.Instance.StartCoroutine(OverlayHideEvent());
        }
        else
        {
            if (GOGManager.overlayCoroutine != null)
                GameController.Instance.StopCoroutine(GOGManager.overlayCoroutine);
        }
    }

    public IEnumerator OverlayHideEvent()
    {
        yield return new WaitForSeconds(0.33f);
        // Reapplies the current width, height and fullscreen mode unchanged, 0.33 seconds after
        // the overlay hides.
        Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
    }
}

public static class GOGManager
{
    public static bool initialized;
    public static bool signedIn;
    public static bool statsLoaded;

    private const string GALAXY_CLIENT_ID = "YOUR_GALAXY_CLIENT_ID";
    private const string GALAXY_CLIENT_SECRET = "YOUR_GALAXY_CLIENT_SECRET";

    public static bool Init()
    {
        try
        {
            GalaxyInstance.Init(GALAXY_CLIENT_ID, GALAXY_CLIENT_SECRET);
            GalaxyInstance.ListenerRegistrar().Register(GalaxyTypeAwareListenerAuth.GetListenerType(), new GOGAuthListener());
            GalaxyInstance.ListenerRegistrar().Register(GalaxyTypeAwareListenerUserStatsAndAchievementsRetrieve.GetListenerType(), new GOGStatsRetrieveListener());
            GalaxyInstance.ListenerRegistrar().Register(GalaxyTypeAwareListenerOverlayStateChange.GetListenerType(), new GOGOverlayStateListener());
            // This is set before SignIn runs so that SignIn's guard passes. If any of the
            // registrations above throws, the flag stays false and Init returns false.
            initialized = true;
            SignIn();
        }
        catch (System.Exception)
        {
            initialized = false;
        }

        return initialized;
    }

    public static void SignIn()
    {
        if (!initialized)
        {
            signedIn = false;
            return;
        }

        try
        {
            // The sign-in result does not come back here. It arrives asynchronously through
            // GOGAuthListener, which sets signedIn.
            GalaxyInstance.User().SignIn();
        }
        catch (System.Exception)
        {
            signedIn = false;
        }
    }

    public static void InitStats()
    {
        // The statsLoaded check stops a repeat request after a successful retrieval. A failed
        // retrieval leaves statsLoaded false, so a later call sends the request again.
        if (!initialized || !signedIn || statsLoaded) return;

        try
        {
            GalaxyInstance.Stats().RequestUserStatsAndAchievements();
        }
        catch (System.Exception)
        {

        }
    }

    public static Coroutine overlayCoroutine;

    /// <summary>
    /// Maps each Achievement value to its Galaxy API key. The methods below look keys up with the
    /// indexer, so an unmapped value throws KeyNotFoundException, which their catch blocks swallow.
    /// </summary>
    public static Dictionary<Achievement, string> achievementIDs = new Dictionary<Achievement, string>()
    {
        {Achievement.CompleteTutorial,  "tutorial"},
        {Achievement.DefeatIceBoss,     "iceboss"},
        {Achievement.DefeatEarthBoss,   "earthboss"},
        {Achievement.DefeatFireBoss,    "fireboss"},
        {Achievement.DefeatFinalBoss,   "finalboss"},
        {Achievement.DefeatPinata,      "pinata"},
        {Achievement.UnlockHalfArcana,  "arcana50"},
        {Achievement.UnlockHalfRelics,  "relic50"},
        {Achievement.UnlockAllArcana,   "arcana99"},
        {Achievement.UnlockAllRelics,   "relic99"},
        {Achievement.UnlockAllOutfits,  "alloutfits"},
        {Achievement.StartCoopRun,      "coop"},
        {Achievement.HitSpellCombo,     "boss_50_combo"},
        {Achievement.DestroyPaintings,  "painting99"},
        {Achievement.PerfectBoss,       "boss_perfect"},
        {Achievement.SpeedRun,          "speedrun"},
        {Achievement.MaxGems,           "gem_max"},
        {Achievement.HoldFourCursed,    "curse4"},
        {Achievement.UnlockThreeChaos,  "chaos3" }
    };

    public static void SetAchivement(Achievement achievement)
    {
        if (!initialized || !signedIn || !statsLoaded) return;
        bool unlocked = false;
        uint time = 0;
        try
        {
            // Reads the current unlock state first, so an achievement that is already unlocked is
            // neither set nor stored again.
            GalaxyInstance.Stats().GetAchievement(achievementIDs[achievement], ref unlocked, ref time);
            if (unlocked)
                return;
            GalaxyInstance.Stats().SetAchievement(achievementIDs[achievement]);
            // SetAchievement only changes the local state. StoreStatsAndAchievements sends that
            // change to the Galaxy backend.
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (System.Exception)
        {

        }
    }

    public static void ClearStats()
    {
        if (!initialized || !signedIn || !statsLoaded) return;
        try
        {
            GalaxyInstance.Stats().ResetStatsAndAchievements();

            // Clears every mapped achievement one by one after the stats reset. The single store
            // call that follows commits all of these changes together.
            foreach (var achievementID in achievementIDs.Values)
                GalaxyInstance.Stats().ClearAchievement(achievementID);

            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (System.Exception)
        {

        }
    }
}
