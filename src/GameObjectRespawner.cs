/*
 * Spawns a copy of respawnedObject as a child at this object's position each time a ChaosStopwatch
 * interval of respawnTime ends. With spawnOnlyOnDestroy set, a new copy spawns only once the
 * previous one is gone. With queueDestroyObject set, each copy is destroyed after destroyTime.
 */
using UnityEngine;

public class GameObjectRespawner : MonoBehaviour
{
    public float respawnTime = 5f;
    int respawnStopwatchID = -1;

    public GameObject respawnedObject;
    GameObject spawnedObject;

    public bool spawnOnlyOnDestroy;
    
    public bool queueDestroyObject;
    public float destroyTime = 2f;
    
    void Update()
    {
        if (!ChaosStopwatch.Check(respawnStopwatchID))
            return;

        // The stopwatch restarts on every elapsed interval, even when nothing spawns.
        respawnStopwatchID = ChaosStopwatch.Begin(respawnTime);
        
        if ((respawnedObject != null))
        {
            if( spawnedObject == null || !spawnOnlyOnDestroy )
            {
                spawnedObject = Instantiate(respawnedObject, transform.position, transform.rotation, transform) as GameObject;

                if (queueDestroyObject)
                    Destroy(spawnedObject, destroyTime);
            }
        }
    }
}
