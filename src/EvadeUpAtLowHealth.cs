/// <summary>
/// Configures the ModWithHP base to compare health less-than-or-equal against the status bar's
/// blink threshold. The powerup hooks toggle a 0.25 evade mod and switch the item bar between
/// Active and Disabled. Activation shows the bar as Disabled first, and deactivation removes the
/// bar after the base teardown.
/// </summary>
public class EvadeUpAtLowHealth : ModWithHP {
	public static string staticID = "EvadeUpAtLowHealth";

	public EvadeUpAtLowHealth() {
		ID					= staticID;
		category			= Category.Defense;
		comparisonType		= IntComparisonType.LessThanEquals;
                HPThreshold = PlayerStatusBar.healthBlinkThreshold;
		statMod				= new NumVarStatMod(ID,0.25f,10);
	}

	public override void Activate() {
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		base.Activate();
	}

	public override void Deactivate() {
		base.Deactivate();
		RemoveFromItemBar();
	}

	public override void ActivatePowerup() {
		base.ActivatePowerup();
		SetModStatus(true);
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup() {
		base.DeactivatePowerup();
		SetModStatus(false);
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private void SetModStatus(bool givenStatus) {
		if(parentEntity != null) {
			parentEntity.health.evadeStat.Modify(statMod,givenStatus);
		}
	}
}
