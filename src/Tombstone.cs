/*
 * A marker placed near a dead entity. It destroys itself once the entity is gone or its state
 * machine's current state name no longer contains "Dead".
 */
using UnityEngine;

public class Tombstone : MonoBehaviour
{
    [HideInInspector]
    public Entity entity;

    void Update()
    {
        if (entity == null || !entity.fsm.currentStateName.Contains("Dead"))
        {
            Destroy(gameObject);
        }
    }

    public void Instantiate(Entity newEntity, Transform parentTrans)
    {
        entity = newEntity;

        // Each axis offset has a random sign and a size from 0.6 to 1, so the marker never sits
        // within 0.6 of the parent on either axis.
        float xOffset = Random.Range(0, 2) == 1 ? Random.Range(-1f, -.6f) : Random.Range(.6f, 1f);
        float yOffset = Random.Range(0, 2) == 1 ? Random.Range(-1f, -.6f) : Random.Range(.6f, 1f);
        transform.position = new Vector3(parentTrans.position.x + xOffset, parentTrans.position.y + yOffset, parentTrans.position.z);
    }
}
