/*
 * Short-lived earthquake area. Awake starts two stopwatches, so both count from creation. Update
 * disables the attack box once 0.2 s have passed and destroys the whole object after 1 s.
 */
using UnityEngine;

public class Earthquake : MonoBehaviour
{
    int selfDestructStopwatchID, attackStopwatchID;
    float selfDestructTimer = 1.0f, attackDuration = 0.2f;

    [HideInInspector] public Attack attack;
    [HideInInspector] public ParticleSystem rockEmitter;

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        rockEmitter = transform.Find("RockEmitter").GetComponent<ParticleSystem>();

        selfDestructStopwatchID = ChaosStopwatch.Begin(selfDestructTimer);
        attackStopwatchID = ChaosStopwatch.Begin(attackDuration);
    }

    private void Update()
    {
        // This check runs every frame, so the collider is disabled on every frame after 0.2 s, not
        // only once.
        if (ChaosStopwatch.Check(attackStopwatchID) == true)
            attack.collider.enabled = false;

        if (ChaosStopwatch.Check(selfDestructStopwatchID))
            Destroy(gameObject);
    }
}
