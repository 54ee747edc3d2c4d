/*
 * Starts a named BGM track when the player's floor contact collider enters this trigger. A flag
 * stops the track from restarting until that collider leaves. The object can instead switch itself
 * off after the first trigger.
 */
using UnityEngine;

public class BgmChanger : MonoBehaviour
{
    public string triggerBgmName = string.Empty;
    string targetName = "AllyFloorContact";
    string targetTag = "Player";
    public bool autoDisable;
    private bool triggered;

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (triggered)
        {
            return;
        }
        // Both the collider name and the Player tag must match, so other colliders on the player
        // are ignored.
        if (col.name == targetName && col.gameObject.CompareTag(targetTag))
        {
            triggered = true;
            SoundManager.PlayBGM(triggerBgmName);
            if (autoDisable)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void OnTriggerExit2D(Collider2D col)
    {
        if (!triggered)
        {
            return;
        }
        if (col.name == targetName && col.gameObject.CompareTag(targetTag))
        {
            // Clearing the flag on exit lets the next entry play the track again.
            triggered = false;
        }
    }
}
