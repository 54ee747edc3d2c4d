/*
 * Item that lowers every cooldown timer of its player by decreaseAmount on each valid kill while
 * active.
 */
using UnityEngine;

public class KillsLowerCDs : ModWithKills
{
	public static string staticID = "KillsLowerCDs";

	private CooldownManager cdManager;

	private float decreaseAmount = 1f;

	public KillsLowerCDs()
	{
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate()
	{
		base.Activate();
		if (parentPlayer != null)
		{
			cdManager = parentPlayer.cooldownManager;
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		// Clearing the cached manager makes later kill events do nothing until the next Activate.
		cdManager = null;
	}

	public override void HandleKillEvent(Entity givenEntity)
	{
		if (IsValidKill(givenEntity) && cdManager != null)
		{
			cdManager.LowerAllCoolDownTimers(decreaseAmount, parentPlayer);
		}
	}
}
