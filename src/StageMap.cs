/*
 * While held, reveals the level's compass indicators and minimap sections, and does so again each
 * time a level is generated. Deactivate hides the sections and turns off only the indicators that
 * this item revealed.
 */
using UnityEngine;

public class StageMap : Item{
	// Static Members //////////////////////////////////////////////////////////////////////////////
	public static string staticID = "StageMap";
	
	// Methods /////////////////////////////////////////////////////////////////////////////////////
	public StageMap(){
		ID = staticID;
		category = Category.Misc;
	}
	
	public override void Activate(){
		// Outside a tier scene nothing is revealed now; the level-generated handlers below do it
		// once a level is built.
		if(NextLevelLoader.InTierScene()){
			ActivateTriggers();
			RevealSections();
		}

		SetEventHandlers(true);
	}
	
	public override void Deactivate(){
		DeactivateTriggers();
		HideSections();

		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus){
		// Both handlers are removed first so that activating again cannot subscribe them twice.
		LevelGenerator.levelGeneratedEventHandlers -= ActivateTriggers;
		LevelGenerator.levelGeneratedEventHandlers -= RevealSections;
		if(givenStatus){
			LevelGenerator.levelGeneratedEventHandlers += ActivateTriggers;
			LevelGenerator.levelGeneratedEventHandlers += RevealSections;
		}
	}

	private void ActivateTriggers(){
		foreach(CompassIndicatorTrigger trigger in CompassIndicatorTrigger.Triggers){
			// Triggers that are already revealed are skipped.
			if(!trigger.revealed) trigger.Activate(true);
		}
	}

	private void DeactivateTriggers(){
		foreach(CompassIndicatorTrigger trigger in CompassIndicatorTrigger.Triggers){
			// Triggers revealed some other way stay on; only those marked as revealed by the stage
			// map are turned off.
			if(trigger.revealed && trigger.revealedByStageMap) trigger.Deactivate();
		}
	}

	private void RevealSections(){
		foreach(MinimapSection section in MinimapSection.MinimapSections){
			section.Reveal(false);
		}
	}

	private void HideSections(){
		foreach(MinimapSection section in MinimapSection.MinimapSections){
			section.Hide(true);
		}
	}
}
