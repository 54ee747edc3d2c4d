/*
 * Before shields apply, each hit can spend 25 overdrive progress to add that hit's damage to the
 * player's shield. Nothing happens when progress is below 25, a guard count is active, or the
 * player is invulnerable.
 */
using UnityEngine;

public class OverdriveDefense : OnTakeDamageItem
{
    public static string staticID = "OverdriveDefense";

    private int overdriveLoss = 25;

    public OverdriveDefense()
    {
        ID = staticID;
        category = Item.Category.Defense;
        activateOnPreShield = true;
    }

    public override void Activate()
    {
        // The base activation runs only when the parent is a player.
        if(!SetParentAsPlayer())
		{
			return;
		}

        base.Activate();
    }

	public override void OnPreShieldEvent(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		if(givenAtkInfo == null || parentPlayer == null ||
			parentPlayer.OverdriveProgress < overdriveLoss ||
			parentPlayer.health.CurrentGuardCountValue > 0 ||
			parentPlayer.health.invulnerable)
		{
			return;
		}

		parentPlayer.OverdriveProgress -= overdriveLoss;
		parentPlayer.health.CurrentShieldValue += givenAtkInfo.damage;
	}
}
