/*
 * While active, listens to every crit event. A crit from the item's own skill category has about a
 * 2% chance to become a 300-damage hit with the crit multiplier set to 1, along with a time-scale
 * change.
 */
using UnityEngine;

public class SuperCritChance : Item
{
	public static string staticID = "SuperCritChance";

	float superCritChance = 0.02f;
	int superDamage = 300;

	public SuperCritChance()
	{
		ID = staticID;

		category = Category.Offense;
	}

	public override void Activate()
	{
		SetEventHandlers(true);
	}
	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	void SetEventHandlers(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;

		// Unsubscribing first keeps repeated activation from adding the handler twice.
		Attack.globalCritEventHandlers -= OnCritEvent;
		if(givenStatus)
			Attack.globalCritEventHandlers += OnCritEvent;
	}

	void OnCritEvent(Collider2D givenCol, AttackInfo givenInfo, Entity atkEntity = null, Entity hurtEntity = null)
	{
		if(parentPlayer == null || givenInfo.skillCategory != parentSkillCategory || Random.value > superCritChance)
			return;

		givenInfo.damage = superDamage;
		givenInfo.critDmgModifier = 1;
		TimeScaleController.SetTimeScaleDelayOverRealTime(0.2f, 0.01f, true, true);
	}
}
