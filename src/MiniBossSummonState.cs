/*
 * A mini-boss summon state that spawns minions in a ring around the boss's origin and will not
 * start while the minion cap is reached. The constructor starts the state on cooldown. IsReady
 * falls back to a cooldown of half length when the cap is full. OnEnter copies healthAdded into
 * the health modifier before the base summon runs, and Update leaves the state when the summon
 * stopwatch fires.
 */
using UnityEngine;

public class MiniBossSummonState : Enemy.SummonState
{
    public int healthAdded;


    public MiniBoss parent;
    public int spawnCountPerWave = 1;

    public MiniBossSummonState(string newName, FSM newFSM, MiniBoss newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
        : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
    {
        parent = newEnt;
        disablePowerUpEffect = true;
        spawnRange = 4f;

        // healthAdded is still 0 during construction, so OnEnter copies its current value into the
        // modifier.
        healthMod = new NumVarStatMod(newName, healthAdded, 10, VarStatModType.Additive);
        StartCooldown(cooldownTime);
        cdResetTime = newCD * 0.5f;
    }

    public override bool IsReady()
    {
        if (base.IsReady())
        {
            if (minions.Count < maxMinionCount)
            {
                return true;
            }
            else
            {
                StartCooldown(cdResetTime);
            }
        }

        return false;
    }

    public override void OnEnter()
    {
        healthMod.modValue = healthAdded;

        base.OnEnter();
    }

    public override void Update()
    {
        if (ChaosStopwatch.Check(summonStopwatchID))
        {
            ExitTransition();
        }
    }
    
    public override void SummonEnemies()
    {
        // Example: 1 per wave, a cap of 3 and 2 current minions gives 1; positions use slots 1 to
        // spawnCount out of spawnCount + 1.
        spawnCount = Mathf.Min(spawnCountPerWave, maxMinionCount - curMinionCount);

        for (int i = 0; i < spawnCount; i++)
        {
            SummonEnemy((Vector2)parent.myOrigin + (spawnRange * Globals.GetCirclePositionVector(spawnCount + 1, i + 1)));
        }

        SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
    }
}
