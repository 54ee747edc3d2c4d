using UnityEngine;

/// <summary>
/// Versus scene controller: turns PvP on once both players are in, and off again when the scene
/// goes. Health reads pvpOverdriveIncrementModifier when one player hits another.
/// </summary>
public class PvpController : MonoBehaviour
{
    /// <summary>
    /// Scales the overdrive a player gains from damaging the other player. Outside the versus scene
    /// (a duel after a co-op boss) the neutral value applies.
    /// </summary>
    public static float pvpOverdriveIncrementModifier = 1f;

    public float overdriveIncrementModifier = 1f;
    public int requiredPlayerCount = 2;

    private bool pvpStarted;

    private void Awake()
    {
        pvpOverdriveIncrementModifier = overdriveIncrementModifier;
    }

    private void Update()
    {
        if (pvpStarted)
        {
            return;
        }

        // The players are spawned after the scene loads, and TogglePvpMode only changes the
        // skills of players already active.
        if (GameController.activePlayers.Length >= requiredPlayerCount)
        {
            pvpStarted = true;
            GameController.TogglePvpMode(true);
        }
    }

    private void OnDestroy()
    {
        pvpOverdriveIncrementModifier = 1f;
        if (pvpStarted)
        {
            GameController.TogglePvpMode(false);
        }
    }
}
