/*
 * Each hit the player actually takes adds 0.75 times its damage to overdrive progress, so a
 * 20-damage hit adds 15.
 */
using UnityEngine;

public class OverdriveOnTakeDamage : OnTakeDamageItem
{
    public static string staticID = "OverdriveOnTakeDamage";

	private float odMultiplier = 0.75f;

    public OverdriveOnTakeDamage()
    {
        ID = staticID;
        category = Item.Category.Misc;
		activateOnActual = true;
    }

	public override void Activate()
	{
		// The result of SetParentAsPlayer is ignored here, because OnTakeDamageActual checks
		// parentPlayer itself.
		SetParentAsPlayer();
		base.Activate();
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		if(parentPlayer != null && givenAtkInfo.damage > 0f)
		{
			parentPlayer.OverdriveProgress += givenAtkInfo.damage * odMultiplier;
		}
	}
}
