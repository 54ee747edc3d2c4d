/*
 * Base item that, while held, adds a boolean mod to its own in-effect flag and passes that same
 * mod to Enemy.PreventSkills for every type in preventTypes, an array subclasses fill in their
 * constructors. Activate and Deactivate both go through SetEventHandlers, which also re-applies
 * the mod on each level load event. With preventTypes unset, nothing is added or removed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Random = System.Random;

public class PreventEnemySkills : Item
{
    protected Type[] preventTypes;
    /// <summary>
    /// One instance serves both the in-effect flag and every enemy-type call, so removal passes the
    /// same object that was added.
    /// </summary>
    protected BoolVarStatMod preventSkillMod = new BoolVarStatMod ("PreventSkillItem", true, 10);

    //init
    public PreventEnemySkills ()
    {
    }

    //methods
    public override void Activate ()
    {
        SetEventHandlers (true);
    }

    public override void Deactivate ()
    {
        SetEventHandlers (false);
    }

    void SetEventHandlers (bool givenStatus)
    {
        SetModStatus (givenStatus);
        // Removing before adding keeps at most one subscription, so repeated Activate calls don't
        // register OnLevelLoad twice.
        GameController.levelLoadEventHandlers -= OnLevelLoad;

        if (givenStatus)
        {
            GameController.levelLoadEventHandlers += OnLevelLoad;
        }
    }
    
    void OnLevelLoad (string a, string b)
    {
        SetModStatus (true);
    }

    void SetModStatus (bool givenStatus)
    {
        if (preventTypes == null)
        {
            return;
        }

        if (givenStatus)
        {
            // inEffect belongs to each item, so every held subclass adds its own mod and types
            // once, and repeat activation of the same item is skipped.
            if (!inEffect.CurrentValue)
            {
                inEffect.AddMod(preventSkillMod);

                for (int i = 0; i < preventTypes.Length; i++)
                {
                    Enemy.PreventSkills (preventTypes[i],preventSkillMod,true);
                }
            }
        }
        else
        {
            inEffect.RemoveMod(preventSkillMod);

            for (int i = 0; i < preventTypes.Length; i++)
            {
                Enemy.PreventSkills(preventTypes[i], preventSkillMod, false);
            }
        }
    }
    
    //fields
    BoolVarStat inEffect = new BoolVarStat (false); //prevent repeat activation
}
