/*
 * Raises the overdrive progress of a player inside this trigger on each stay callback, until
 * overdrive is ready.
 */
using UnityEngine;

public class OverdriveRegenZone : MonoBehaviour {
    Player currentPlayer;
    public float odIncAmount = 7f;

    void OnTriggerStay2D(Collider2D givenCol) {
        if (((1 << givenCol.gameObject.layer) & ChaosCollisions.layerPlayer) == 0 || givenCol.transform.parent == null)
            return;

        currentPlayer = givenCol.transform.parent.GetComponent<Player>();

        if (currentPlayer == null || currentPlayer.overdriveReady)
            return;

        // With the default 7 and a step of 0.02, each call adds 0.14.
        currentPlayer.OverdriveProgress += Time.deltaTime * odIncAmount;
    }
}
