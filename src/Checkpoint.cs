/*
 * Saves this checkpoint's position on the player when the player's floor contact child enters the
 * trigger. The Player component is looked up on that child's parent.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{

    public Checkpoint() { }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            Player player = col.transform.parent.GetComponent<Player>();
            if (player == null)
            {
                return;
            }
            player.lastCheckpoint = this.transform.position;
        }
    }
}
