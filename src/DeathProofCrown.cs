/// <summary>
/// A hit taken at full health cannot kill the holder: it leaves at least 1 health.
/// </summary>
public class DeathProofCrown : OnTakeDamageItem {
	public static string staticID = "DeathProofCrown";
	private BoolVarStatMod deathProofMod;

	public DeathProofCrown() {
		ID = staticID;
		category = Category.Defense;
		// Health is read as the hit arrives, before any of it is lost.
		activateOnEnter = true;
		deathProofMod = new BoolVarStatMod(ID, true, 10);
	}

	public override void Activate() {
		base.Activate();
		UpdateItemBar(ItemStatusBar.ItemState.Ready);
	}

	public override void Deactivate() {
		base.Deactivate();
		if (parentEntity != null && parentEntity.health != null) {
			parentEntity.health.deathProof.Modify(deathProofMod, false);
		}
		RemoveFromItemBar();
	}

	public override void OnTakeDamageEnter(AttackInfo givenAtkInfo, Entity givenEnt) {
		if (parentEntity == null || parentEntity.health == null) {
			return;
		}

		// The mod stays as set until the next hit, which checks again.
		bool fullHealth = parentEntity.health.HealthPercentage >= 1f;
		parentEntity.health.deathProof.Modify(deathProofMod, fullHealth);
		UpdateItemBar(fullHealth ? ItemStatusBar.ItemState.Active : ItemStatusBar.ItemState.Disabled);
	}
}
