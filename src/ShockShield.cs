/*
 * Answers actual damage to its holder with a lightning burst at the holder's hurt box, but only
 * when the cooldown stopwatch is not running, and then starts a cooldown coroutine on the holder.
 * The item bar has three states: removed while not held, disabled during cooldown, active
 * otherwise.
 */
using UnityEngine;
using System.Collections;

// This item releases a lightning burst when its holder takes damage, then goes on cooldown.
public class ShockShield : OnTakeDamageItem{
	// Static Members //////////////////////////////////////////////////////////////////////////////
	public static string staticID = "ShockShield";
	
	// Fields //////////////////////////////////////////////////////////////////////////////////////
	private bool itemHeld;
	private ChaosQuickStopwatch cooldownStopwatch = new ChaosQuickStopwatch(16f);

	// Methods /////////////////////////////////////////////////////////////////////////////////////
	public ShockShield(){
		ID = staticID;
		category = Category.Defense;
		activateOnActual = true;
	}

	public override void Activate(){
		base.Activate();
		itemHeld = true;
		SetItemBarStatus();
	}

	public override void Deactivate(){
		base.Deactivate();
		itemHeld = false;
		SetItemBarStatus();
	}

	public override void OnTakeDamageActual(AttackInfo givenInfo, Entity givenEnt){
		// Check if entity is null or shield is on cooldown
		if(parentEntity == null || cooldownStopwatch.IsRunning) return;

		// Counter shock
		LightningBurst.CreateBurst(parentEntity.hurtBoxTransform.position, 
			parentEntity.skillCategory, "ShockShield", 1, 2.5f);
		// The coroutine runs on the parent entity rather than on the item, so the cooldown wait
		// lives as long as that entity keeps running coroutines.
		parentEntity.StartCoroutine(StartCooldownTimer());
	}

	private void SetItemBarStatus(){
		if(!itemHeld){
			RemoveFromItemBar();
		}else if(cooldownStopwatch.IsRunning){
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}else{
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
	}

	private IEnumerator StartCooldownTimer(){
		cooldownStopwatch.IsRunning = true;
		// The bar is refreshed once as the cooldown starts and once as it ends; if the item was
		// dropped in between, itemHeld is false and the second call removes the icon instead of
		// setting it back to active.
		SetItemBarStatus();

		while(cooldownStopwatch.IsRunning) yield return null;
		
		SetItemBarStatus();
	}
}
