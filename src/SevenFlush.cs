/*
 * Base for the element set items: while held by a player, it rechecks on skill pickup and slot
 * assignment whether every assigned slot and the stock skill hold a skill of this item's element.
 * Each time that result flips, it switches the item bar between active and disabled and calls
 * ApplyMods, which subclasses override to add or remove their bonuses. Deactivate clears the bar,
 * calls ApplyMods(false) and unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;

public class SevenFlush : Item
{
    //data
    protected ElementType element;
    protected string elementStr;
    protected bool isActive;
    protected bool setActive;
    Player.SkillState currentSS;
    protected int modPriority = 5;

    //init
    public SevenFlush (string givenID, ElementType givenElement)
    {
        ID = givenID;
        notForSale = true;
        element = givenElement;
        elementStr = givenElement.ToString ();
    }

    //methods
    public override void Activate ()
    {
        if (!SetParentAsPlayer ())
        {
            return;
        }

        // The bar starts disabled; CheckActivate then switches it to active if the set is already
        // complete.
        UpdateItemBar (ItemStatusBar.ItemState.Disabled);
        CheckActivate ();
        SetEventHandlers (true);
    }

    public override void Deactivate ()
    {
        if (!SetParentAsPlayer ())
        {
            return;
        }

        RemoveFromItemBar ();
        ApplyMods (false);
        SetEventHandlers (false);
        isActive = false;
    }

    void SetEventHandlers (bool givenStatus)
    {
        parentPlayer.skillPickUpEventHandlers -= OnPickUpSkill;
        parentPlayer.assignSkillSlotEventHandlers -= OnAssignSkill;

        if (givenStatus)
        {
            parentPlayer.skillPickUpEventHandlers += OnPickUpSkill;
            parentPlayer.assignSkillSlotEventHandlers += OnAssignSkill;
        }
    }

    void OnPickUpSkill (Player.SkillState newSkill)
    {
        CheckActivate ();
    }

    void OnAssignSkill (Player.SkillState newSkill, int skillSlotNum)
    {
        CheckActivate ();
    }

    void CheckActivate ()
    {
        if (parentPlayer == null)
        {
            return;
        }

        // Example: four Fire slots with an Earth stock skill leaves setActive false for the Fire
        // item.
        setActive = true;

        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            currentSS = parentPlayer.assignedSkills[i];

            if (currentSS == null || currentSS.element != element)
            {
                setActive = false;
            }
        }

        if (parentPlayer.stockSkill == null || parentPlayer.stockSkill.element != element)
        {
            setActive = false;
        }

        // ApplyMods runs only when the result flips, so repeated events don't stack the same mods.
        if (isActive == setActive)
        {
            return;
        }

        isActive = setActive;

        if (isActive)
        {
            UpdateItemBar (ItemStatusBar.ItemState.Active);
        }
        else
        {
            UpdateItemBar (ItemStatusBar.ItemState.Disabled);
        }

        ApplyMods (isActive);
    }

    /// <summary>
    /// break this out so child classes only have to define ApplyMods
    /// </summary>
    public virtual void ApplyMods (bool givenStatus)
    {
    }

    /// <summary>
    /// helper method, since this is used by multiple child classes
    /// </summary>
    public bool ElementAndStatusConditional (StatData givenSD)
    {
        // Limits field mods to stat data that passes IgnoreStatusConditional and whose
        // "elementType" value, read with -1 as the second argument, equals this item's element
        // name.
        return IgnoreStatusConditional (givenSD) && givenSD.GetValue<string> ("elementType",-1) == elementStr;
    }
}
