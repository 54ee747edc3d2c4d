/*
 * Resurrection variant whose availability and heal depend on removable skills: it counts the stock
 * skill and each assigned skill that is not basic, dash or signature. IsAvailable does a dry run
 * that only counts, while HandleReset removes those skills in place of removing the item.
 * Resurrect health becomes 0.05 per counted skill plus one extra share.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResurrectArcanaLoss : ResurrectItem
{
    //data
    public static string staticID = "ResurrectArcanaLoss";
    float healthPerSkill = 0.05f;
    Player.SkillState currentSkill;
    int calcSkillCount;

    //init
    public ResurrectArcanaLoss ()
    {
        ID = staticID;
        category = Category.Defense;
    }

    //properties
    public override bool IsAvailable => RemoveSkillsAndReset (true);

    //methods
    public override void HandleReset ()
    {
        RemoveSkillsAndReset (false);
    }

    bool RemoveSkillsAndReset (bool dryRun=false)
    {
        if (!SetParentAsPlayer ())
        {
            return false;
        }

        calcSkillCount = parentPlayer.stockSkill == null ? 0 : 1;

        if (!dryRun)
        {
            parentPlayer.RemoveSkill (parentPlayer.stockSkill);
        }

        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            currentSkill = parentPlayer.assignedSkills[i];

            if (currentSkill == null || currentSkill.isBasic || currentSkill.isDash || currentSkill.isSignature)
            {
                continue;
            }

            calcSkillCount++;

            if (!dryRun)
            {
                parentPlayer.RemoveSkill (currentSkill);
            }
        }

        // With nothing counted, resHealthValue keeps its earlier value and the item reports
        // unavailable.
        if (calcSkillCount > 0)
        {
            // Example: a stock skill plus two counted assigned skills gives 3, so resHealthValue =
            // 0.05 * 4 = 0.2.
            resHealthValue = healthPerSkill * (calcSkillCount+1);            //+1 for cheat death
            return true;
        }

        return false;
    }
}
