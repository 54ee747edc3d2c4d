using UnityEngine;

/// <summary>
/// Base for items that react when the player cancels into or out of a basic skill; cancelToBasic
/// picks which one event is used.
/// </summary>
public class BasicCancelItem : Item{
	/// Fields ////////////////////////////////////////////
	protected bool cancelToBasic = true;
	///////////////////////////////////////////////////////

	public BasicCancelItem() : base(){}

	public override void Activate(){
		SetEventHandlers(true);
	}

	public override void Deactivate(){
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus){
		// Check if parent is a player, return if not
		if(!SetParentAsPlayer()) return;

		// Attach corresponding function to player's attack to basic cancel event handlers
		if(cancelToBasic){
			// Remove before add so repeated Activate calls leave a single subscription.
			parentPlayer.cancelToBasicEventHandlers -= OnCancelToBasic;
			// Subclasses should set cancelToBasic before Activate, since Deactivate unsubscribes
			// only from the event the flag currently names.
			if(givenStatus) parentPlayer.cancelToBasicEventHandlers += OnCancelToBasic;			
		}else{
			parentPlayer.cancelFromBasicEventHandlers -= OnCancelFromBasic;
			if(givenStatus) parentPlayer.cancelFromBasicEventHandlers += OnCancelFromBasic;
		}
	}

	public virtual void OnCancelToBasic(Player.SkillState basicSkill, Player.SkillState givenSkill){
	}

	public virtual void OnCancelFromBasic(Player.SkillState givenSkill, Player.SkillState basicSkill){
	}
}
