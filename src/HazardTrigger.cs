/*
 * Acts as a one-shot floor trigger for its parent HazardRoom. It registers with the room in Awake.
 * The first time the player's floor-contact collider enters, it tells the room to toggle and
 * destroys itself.
 */
using UnityEngine;

public class HazardTrigger : MonoBehaviour
{
    private HazardRoom parentHR;
    private bool triggered;

    private void Awake()
    {
        if (transform.parent != null)
        {
            parentHR = transform.parent.GetComponent<HazardRoom>();
            if (parentHR != null)
            {
                parentHR.AddTrigger(this);
            }
        }
    }

    private void Start()
    {
        // A trigger whose parent has no HazardRoom is destroyed in Start.
        if (parentHR == null)
        {
            Disable();
        }
    }

    // Occurs when something enters this object's trigger zone
    private void OnTriggerEnter2D(Collider2D col)
    {
        // Only a collider named AllyFloorContact with the Player tag counts. Destroy takes effect
        // at the end of the frame, so triggered blocks repeat entries before then.
        if (!triggered && col != null && col.name == "AllyFloorContact" && col.CompareTag("Player"))
        {
            triggered = true;
            if (parentHR != null)
            {
                parentHR.HazardTriggered();
            }
            Disable();
        }
    }

    public void Disable()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
