using System;
using UnityEngine;
using UnityEngine.Events;
using Random = System.Random;

/// <summary>
/// Base for items that block skills of listed enemy types while held. Subclasses fill preventTypes;
/// with it null, nothing is applied.
/// </summary>
public class PreventEnemySkills : Item
{
    protected Type[] preventTypes;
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
        // Unsubscribe first so repeated activation never stacks a second handler.
        GameController.levelLoadEventHandlers -= OnLevelLoad;

        if (givenStatus)
        {
            GameController.levelLoadEventHandlers += OnLevelLoad;
        }
    }
    
    void OnLevelLoad (string a, string b)
    {
        // Reapplied on each level load while held; the inEffect check keeps it from stacking.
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
            // inEffect is static and shared by every subclass, so once any subclass has added its
            // mod, another held subclass skips adding its own types.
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
    static BoolVarStat inEffect = new BoolVarStat (false); //prevent repeat activation
}
