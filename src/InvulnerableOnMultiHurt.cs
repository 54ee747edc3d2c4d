/*
 * Gives a player two seconds of invulnerability after three damaging hits that land while the hurt
 * stopwatch runs. A sixteen second cooldown follows, during which hits are ignored. Each counted
 * hit sets the hurt stopwatch running again. StartTimers runs on the player and refreshes the item
 * bar as the item moves from active to disabled to ready.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class InvulnerableOnMultiHurt : OnTakeDamageItem {
	//This version of the item has a 16 second cooldown before being able to be reactivated.
	public static string staticID = "InvulnerableOnMultiHurt";
	private int activateHurtCount = 3;
	private int hurtCounter;
	private bool itemHeld;
	private ChaosQuickStopwatch hurtStopwatch = new ChaosQuickStopwatch(1.5f);
	private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(2);
	private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(16);

	public InvulnerableOnMultiHurt () : base() {
		ID = staticID;
		category = Category.Defense;
		activateOnActual = true;
	}

	public override void Activate () {
		base.Activate();
		itemHeld = true;
		SetItemBarStatus();
	}

	public override void Deactivate () {
		base.Deactivate();
		itemHeld = false;
		SetItemBarStatus();
	}
	
	private void SetItemBarStatus () {
		if (!itemHeld) {
			RemoveFromItemBar();
		}
		else {
			if (durationStopwatch.IsRunning) {
				UpdateItemBar(ItemStatusBar.ItemState.Active);
			}
			else if (cdStopwatch.IsRunning) {
				UpdateItemBar(ItemStatusBar.ItemState.Disabled);
			}
			else {
				UpdateItemBar(ItemStatusBar.ItemState.Ready);
			}
		}
	}

	public override void OnTakeDamageActual (AttackInfo givenAtkInfo, Entity givenEnt) {
		// Hits with zero damage, hits during the cooldown and hits with no player holding the item
		// are not counted.
		if (cdStopwatch.IsRunning || parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 0) {
			return;
		}

		// The first hit, or a hit after the stopwatch has stopped, starts a new count at 1.
		if (!hurtStopwatch.IsRunning) {
			hurtCounter = 1;
			hurtStopwatch.IsRunning = true;
			return;
		}
		
		hurtCounter++;
		// On the second hit the count is 2, which is less than 3, so it keeps waiting; the third
		// hit reaches the threshold.
		if (hurtCounter < activateHurtCount) {
			hurtStopwatch.IsRunning = true;
			return;
		}
		
		hurtCounter = 0;
		hurtStopwatch.IsRunning = false;
		// The invulnerability length is the duration stopwatch's delay of 2 seconds.
		parentPlayer.health.SetInvulnerabilityDuration(durationStopwatch.Delay, true);
		parentPlayer.StartCoroutine(StartTimers());
	}

	/// <summary>
	/// Both stopwatches start together, so the cooldown is timed from activation and covers the
	/// invulnerable period; the bar is refreshed at each change.
	/// </summary>
	private IEnumerator StartTimers () {
		durationStopwatch.IsRunning = true;
		cdStopwatch.IsRunning = true;
		SetItemBarStatus();

		while (durationStopwatch.IsRunning) {
			yield return null;
		}
		SetItemBarStatus();

		while (cdStopwatch.IsRunning) {
			yield return null;
		}
		SetItemBarStatus();
	}
}
