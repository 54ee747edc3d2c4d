/*
 * A cursed defense item: while active it applies a multiplicative -0.4 mod to the owner's health
 * stat, and each valid kill restores 1% of the modified health, rounded up.
 */
using UnityEngine;

public class Vampiricism : ModWithKills
{
	public static string staticID = "Vampiricism";

	NumVarStatMod healthMod;

	float healPercentage = 0.01f;

	public Vampiricism()
	{
		ID = staticID;

		category = Category.Defense;
		isCursed = true;

		healthMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
	}

	public override void Activate()
	{
		base.Activate();
		SetModStatus(true);
	}
	public override void Deactivate()
	{
		base.Deactivate();
		SetModStatus(false);
	}

	/// <summary>
	/// With 150 modified health, 1.5 rounds up to 2 health restored.
	/// </summary>
	public override void HandleKillEvent(Entity givenEntity)
	{
		if(IsValidKill(givenEntity) && parentEntity != null)
			parentEntity.health.RestoreHealth(Mathf.CeilToInt(parentEntity.health.healthStat.ModifiedValue * healPercentage));
	}

	void SetModStatus(bool givenStatus)
	{
		if(parentEntity != null)
			parentEntity.health.healthStat.Modify(healthMod, givenStatus);
	}
}
