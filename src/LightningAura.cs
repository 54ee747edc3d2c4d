/*
 * Item that, while active, attaches a LightningStorm to the player and destroys it again on
 * deactivation.
 */
using UnityEngine;

public class LightningAura : Item
{
	public static string staticID = "LightningAura";

	private LightningStorm currentLS;

	public LightningAura()
	{
		ID = staticID;
		category = Category.Offense;
	}

	public override void Activate()
	{
		if (!SetParentAsPlayer())
		{
			return;
		}
		currentLS = Globals.ChaosInst<LightningStorm>(LightningStorm.Prefab, parentPlayer.transform, parentPlayer.transform.position);
		currentLS.parentEntity = parentPlayer;
		currentLS.parentHealth = parentPlayer.health;
		// The player's summons list becomes the storm's do-not-target list.
		currentLS.doNotTargetList = parentPlayer.playerSummonsList;
		currentLS.skillCategory = parentSkillCategory;
		currentLS.skillID = ID;
		currentLS.skillLevel = 1;
		currentLS.strikeChance = 0.1f;
		currentLS.strikeDelay = 0.2f;
	}

	public override void Deactivate()
	{
		// If Activate returned early, currentLS is null and nothing is destroyed.
		if (currentLS != null && currentLS.gameObject != null)
		{
			Object.Destroy(currentLS.gameObject);
		}
	}
}
