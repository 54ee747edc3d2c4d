using UnityEngine;

// This piece of gear refills the player's shield by "shieldIncrease" when overdrive times out.
public class ShieldWithOverdriveTimeOut : Item{
	// Static Members //////////////////////////////////////////////////////////////////////////////
	public static string staticID = "ShieldWithOverdriveTimeOut";

	// Fields //////////////////////////////////////////////////////////////////////////////////////
	private int shieldIncrease = 25;

	// Methods /////////////////////////////////////////////////////////////////////////////////////
	public ShieldWithOverdriveTimeOut(){
		ID = staticID;
		category = Category.Defense;
	}

	public override void Activate(){
		SetModStatus(true);
	}

	public override void Deactivate(){
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus){
		if(!SetParentAsPlayer()) return;

		// Add / remove overdrive handler
		parentPlayer.overdriveEventHandlers -= OnOverdriveEvent;
		// Removing before adding keeps at most one subscription, so calling Activate twice never
		// refills the shield twice per timeout.
		if(givenStatus) parentPlayer.overdriveEventHandlers += OnOverdriveEvent;
	}

	private void OnOverdriveEvent(bool ready, bool timedOut = false){
		// True fires when activated, false fires when deactivated
		if(ready || !timedOut || parentPlayer == null || !Globals.InGameScene()) return;
		// Only a timeout refills; a normal deactivation passes ready false with timedOut false and
		// is ignored.
		parentPlayer.health.CurrentShieldValue += shieldIncrease;
	}
}
