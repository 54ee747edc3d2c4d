/*
 * While held by a player, adds a true boolean mod to that player's statue camo stat, and removes
 * it on Deactivate.
 */
using UnityEngine;

public class StatueCamo : Item{
	// Static Members //////////////////////////////////////////////////////////////////////////////
	public static string staticID = "StatueCamo";
	
	// Fields //////////////////////////////////////////////////////////////////////////////////////
	private BoolVarStatMod camoMod;

	// Methods /////////////////////////////////////////////////////////////////////////////////////
	public StatueCamo(){
		ID = staticID;
		category = Category.Defense;
		camoMod = new BoolVarStatMod(ID, true, 10);
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	
	public override void Deactivate(){
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus){
		// If the parent is not a player, neither call changes anything.
		if(!SetParentAsPlayer()) return;
		parentPlayer.statueCamoStat.Modify(camoMod, givenStatus);
	}
}
