/*
 * SignatureModItem keeps stat mods on the owner's current signature skill. While active, it
 * listens for skill assignment, and when a different signature skill arrives it moves the mods
 * from the old skill to the new one. WanderersFigurine and WanderersDoll each add their own mods,
 * and activating either while the other is in the inventory swaps both for WanderersSet.
 * WanderersDoll and WanderersSet also change the player's overdrive pause, decay rate and progress
 * gain.
 */
using UnityEngine;

public class SignatureModItem : Item
{
	/// <summary>
	/// The signature skill that currently carries the mods; the SetModStatus overrides act on it
	/// and do nothing while it is null.
	/// </summary>
	protected Player.SkillState currentSig;

	public override void Activate()
	{
		SetItemStatus(true);
	}

	public override void Deactivate()
	{
		SetItemStatus(false);
	}

	public virtual void SetItemStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;

		// Unsubscribing before subscribing keeps repeated activation from adding the handler
		// twice.
		parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
		if(givenStatus)
		{
			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
			// Covers a signature skill that is already assigned when the item activates; later
			// ones arrive through OnSkillAssign.
			ApplyMods(parentPlayer.GetSignatureSkill());
		}
		else
		{
			// remove mods before clearing the ref, otherwise we won't know what to remove later on
			SetModStatus(false);
			currentSig = null;
		}
	}

	void OnSkillAssign(Player.SkillState givenSkill, int givenSlot)
	{
		ApplyMods(givenSkill);
	}

	/// <summary>
	/// Ignores non-signature skills and any reassignment with the same skillID, so mods are not
	/// added twice to one skill.
	/// </summary>
	void ApplyMods(Player.SkillState givenSkill)
	{
		// only handle sigs
		if(givenSkill == null || !givenSkill.isSignature)
			return;

		if(currentSig != null)
		{
			// no need to do anything if assigning the same skill
			if(currentSig.skillID == givenSkill.skillID)
				return;
			SetModStatus(false);
		}

		currentSig = givenSkill;
		SetModStatus(true);
	}

	public virtual void SetModStatus(bool givenStatus) { }
}

public class WanderersFigurine : SignatureModItem
{
	public static string staticID = "WanderersFigurine";

	NumVarStatMod damageMod;

	public WanderersFigurine()
	{
		ID = staticID;

		category = Category.Offense;

		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
	}

	public override void SetItemStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;

		// for combos
		if(givenStatus && parentPlayer.inventory.ContainsItem(WanderersDoll.staticID))
		{
			// In the combo case base.SetItemStatus is skipped, so no handler or mod is set up for
			// the figurine; the doll and the figurine are removed from the inventory instead.
			parentPlayer.inventory.AddItem(WanderersSet.staticID);
			parentPlayer.inventory.RemoveItem(WanderersDoll.staticID, true);
			parentPlayer.inventory.RemoveItem(WanderersFigurine.staticID, false);
		}
		else
		     base.SetItemStatus(givenStatus);
	}

	public override void SetModStatus(bool givenStatus)
	{
		if(currentSig == null)
			return;

		if(givenStatus)
		{
			// The one damageMod instance is added to both stats and is later removed from each by
			// its ID.
			currentSig.skillData.AddMod("damage", damageMod);
			currentSig.skillData.AddMod("overdriveDamageMultiplier", damageMod);
		}
		else
		{
			currentSig.skillData.RemoveMod("damage", damageMod.ID);
			currentSig.skillData.RemoveMod("overdriveDamageMultiplier", damageMod.ID);
		}
	}
}

public class WanderersDoll : SignatureModItem
{
	public static string staticID = "WanderersDoll";

	NumVarStatMod odPauseMod;
	NumVarStatMod odGainMod;
	NumVarStatMod odDecayMod;
	NumVarStatMod odDamageMod;

	public WanderersDoll()
	{
		ID = staticID;

		category = Category.Offense;
		isCursed = true;

		odPauseMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Override);
		odGainMod = new NumVarStatMod(ID, 2, 10, VarStatModType.Multiplicative);
		odDecayMod = new NumVarStatMod(ID, 2f, 10, VarStatModType.Multiplicative);
		odDamageMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
	}

	public override void SetItemStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;

		// for combos
		if(givenStatus && parentPlayer.inventory.ContainsItem(WanderersFigurine.staticID))
		{
			// The same swap as in WanderersFigurine, but the two removals run in the opposite
			// order.
			parentPlayer.inventory.AddItem(WanderersSet.staticID);
			parentPlayer.inventory.RemoveItem(WanderersFigurine.staticID, false);
			parentPlayer.inventory.RemoveItem(WanderersDoll.staticID, true);
		}
		else
		{
			// The overdrive changes target the player and the stat data rather than the signature
			// skill, so they run here beside the base call instead of in SetModStatus.
			base.SetItemStatus(givenStatus);

			// set hurt pause to 0 - anim is sped up but timers are not
			parentPlayer.SetODPauseValue(odPauseMod, givenStatus);

			// faster decay
			parentPlayer.overdriveBuildDecayRate.Modify(odDecayMod, givenStatus);

			// reward player for proper allotment usage
			StatManager.ModifyAllStatData(odGainMod, parentSkillCategory, "overdriveProgressMultiplier", IgnoreStatusConditional, givenStatus);
		}
	}

	/// <summary>
	/// Only lowers overdriveDamageMultiplier on the signature skill, by a multiplicative 0.4.
	/// </summary>
	public override void SetModStatus(bool givenStatus)
	{
		if(currentSig == null)
			return;
		if(givenStatus)
		{
			currentSig.skillData.AddMod("overdriveDamageMultiplier", odDamageMod);
		}
		else
		{
			currentSig.skillData.RemoveMod("overdriveDamageMultiplier", odDamageMod.ID);
		}
	}
}

public class WanderersSet : SignatureModItem
{
	public static string staticID = "WanderersSet";

	NumVarStatMod odPauseMod;
	NumVarStatMod odGainMod;
	NumVarStatMod odDecayMod;
	NumVarStatMod sigDamageMod;

	public WanderersSet()
	{
		ID = staticID;

		category = Category.Offense;
		combineOnly = true;

		odPauseMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Override);
		odGainMod = new NumVarStatMod(ID, 2, 10, VarStatModType.Multiplicative);
		odDecayMod = new NumVarStatMod(ID, 2f, 10, VarStatModType.Multiplicative);
		sigDamageMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Multiplicative);
	}

	public override void SetItemStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;

		// Has no combo check, so after the parent check it calls the base and applies the doll's
		// overdrive changes with the same values.
		base.SetItemStatus(givenStatus);

		// set hurt pause to 0 - anim is sped up but timers are not
		parentPlayer.SetODPauseValue(odPauseMod, givenStatus);

		// faster decay
		parentPlayer.overdriveBuildDecayRate.Modify(odDecayMod, givenStatus);

		// reward player for proper allotment usage
		StatManager.ModifyAllStatData(odGainMod, parentSkillCategory, "overdriveProgressMultiplier", IgnoreStatusConditional, givenStatus);
	}

	/// <summary>
	/// Adds a multiplicative 0.25 damage mod to the signature skill, without the doll's overdrive
	/// damage penalty.
	/// </summary>
	public override void SetModStatus(bool givenStatus)
	{
		if(currentSig == null)
			return;

		if(givenStatus)
		{
			currentSig.skillData.AddMod("damage", sigDamageMod);
		}
		else
		{
			currentSig.skillData.RemoveMod("damage", sigDamageMod.ID);
		}
	}
}
