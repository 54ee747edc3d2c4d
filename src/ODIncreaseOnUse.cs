/*
 * Item that adds 0.02 to the overdriveDamageMultiplier of the player's ultimate skill each time it
 * is used in a game scene, capped at 0.4. The total is kept per player ID in a static dictionary,
 * so it survives re-equipping and is cleared on run reset. The mod is attached to the last
 * ultimate used, recorded in signatureSkill. Equip and unequip call ApplyDamageMod without a
 * skill, so they only detach it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ODIncreaseOnUse : Item
{
    #region Statics.

    public static string staticID = "ODIncreaseOnUse";

    /// <summary>
    /// One bonus per playerID, shared by every instance of this item.
    /// </summary>
    private static Dictionary<int, float> idDamageDict = new Dictionary<int, float>();

    private static void OnRunReset()
    {
        idDamageDict.Clear();
    }
    #endregion
    private NumVarStatMod damageMod;

    private float maxDamageIncrease = 0.4f;
    private float damageIncrease = 0.02f;
    private string odDamageFieldStr = "overdriveDamageMultiplier";
    /// <summary>
    /// The skill currently carrying damageMod, so the mod can be detached before being attached
    /// again.
    /// </summary>
    private Player.SkillState signatureSkill;
    private int parentID = -1;

    private float DamageModValue
    {
        get { return idDamageDict.ContainsKey(parentID) ? idDamageDict[parentID] : 0; }
        set
        {
            idDamageDict[parentID] = value;
            damageMod.modValue = value;
        }
    }

    public ODIncreaseOnUse()
        : base()
    {
        ID = staticID;
        category = Item.Category.Offense;

        GameController.runResetEventHandlers -= OnRunReset;
        GameController.runResetEventHandlers += OnRunReset;

        damageMod = new NumVarStatMod(ID, DamageModValue, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;
        // Must be set before ApplyDamageMod, because DamageModValue looks up the total by this ID.
        parentID = parentPlayer.playerID;

        //Apply the mod.
        ApplyDamageMod(givenStatus);

        parentPlayer.skillEnterEventHandlers -= OnSkillUse;
        if (givenStatus)
            parentPlayer.skillEnterEventHandlers += OnSkillUse;
    }

    private void OnSkillUse(Player.SkillState givenSkill)
    {
        // Only ultimates used inside a game scene add to the bonus.
        if (givenSkill != null && givenSkill.isUltimate && Globals.InGameScene())
            ApplyDamageMod(true, givenSkill, damageIncrease);
    }

    private void ApplyDamageMod(bool givenStatus, Player.SkillState givenSkill = null, float givenValue = 0)
    {
        //Remove old mod if present.
        if (signatureSkill != null)
            signatureSkill.skillData.RemoveMod(odDamageFieldStr, damageMod.ID);

        //If setting to null this then is the end of the method call.
        if (givenSkill == null)
            return;

        signatureSkill = givenSkill;

        //Apply new mod values.
        if (givenStatus)
        {
            // Example: after 19 uses the total is about 0.38; the 20th reaches the 0.4 cap, and
            // later uses stay there.
            DamageModValue = Mathf.Min(DamageModValue + givenValue, maxDamageIncrease);
            signatureSkill.skillData.AddMod(odDamageFieldStr, damageMod);
        }
    }
}
