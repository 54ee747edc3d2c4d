using UnityEngine;

/// <summary>
/// Base for items that react when a skill is cancelled into a dash; subclasses override
/// OnCancelToDash.
/// </summary>
public class DashCancelItem : Item{
	/// Methods ////////////////////////////////////////
	public DashCancelItem() : base(){
	}

	public override void Activate(){
		SetEventHandlers(true);
	}

	public override void Deactivate(){
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus){
		// Check if parent is a player, return if not
		if(!SetParentAsPlayer()) return;

		// Attach corresponding function to player's attack to dash cancel event handlers
		parentPlayer.cancelToDashEventHandlers -= OnCancelToDash;
		// Unsubscribing first keeps one handler at most, so the override never runs twice per
		// cancel.
		if(givenStatus) parentPlayer.cancelToDashEventHandlers += OnCancelToDash;
	}

	public virtual void OnCancelToDash(Player.SkillState dashSkill, Player.SkillState givenSkill){
	}
}
