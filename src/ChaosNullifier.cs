/*
 * Spawns a short-lived ground impact that locks the skills of any non-boss enemy or player it
 * touches. The collider stays live only while a 0.25 second quick stopwatch is running. After
 * that, FixedUpdate switches the collider off, and the object destroys itself after destroyDelay.
 */
using System;
using UnityEngine;

public class ChaosNullifier : MonoBehaviour
{
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosNullifier.prefab") : prefab; } }
    public Attack attack;
    public CircleCollider2D atkCollider;
    private bool atkCompleted = false;
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
    private Player currentPlayer;
    private Enemy currentEnemy;
    private float forcedCooldown = 6;
    private float destroyDelay = 1;

    private void Start()
    {
        attack.entityCollisionEventHandlers += OnTargetHit;
        atkCollider.enabled = true;
        atkStopwatch.IsRunning = true;
        Destroy(gameObject, destroyDelay);
        CameraController.ShakeCamera(1);
        PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, transform.position);
    }
    private void FixedUpdate()
    {
        if (!atkCompleted && !atkStopwatch.IsRunning)
        {
            atkCompleted = true;
            atkCollider.enabled = false;
        }
    }
    private void OnTargetHit(Entity givenEnt)
    {
        if (givenEnt == null)
        {
            return;
        }
        if (givenEnt is Enemy)
        {
            // Bosses are checked inside the Enemy branch. They skip both the lock and the cooldown
            // reset.
            if (givenEnt is Boss)
            {
                return;
            }
            givenEnt.dotManager.Add(new SkillLockDotEffect(givenEnt, forcedCooldown));
            currentEnemy = givenEnt as Enemy;
            foreach (Enemy.SkillState skillState in currentEnemy.availableEnemySkillsDict.Values)
            {
                if (skillState == null)
                {
                    continue;
                }
                // Each enemy skill gets its own cooldown between 6 and 9 seconds with the default
                // forcedCooldown, so the locked skills are staggered rather than all returning
                // together.
                skillState.StartCooldown(forcedCooldown + UnityEngine.Random.Range(0, 3.0f));
            }
        }
        else if (givenEnt is Player)
        {
            givenEnt.dotManager.Add(new SkillLockDotEffect(givenEnt, forcedCooldown));
            currentPlayer = givenEnt as Player;
            foreach (Player.SkillState skillState in currentPlayer.assignedSkills)
            {
                // Basic attacks and dashes stay usable. Only the other assigned skills are put on
                // the forced cooldown.
                if (skillState == null || skillState.isBasic || skillState.isDash)
                {
                    continue;
                }
                skillState.StartCooldownTimer(forcedCooldown, true);
            }
        }
    }
}
