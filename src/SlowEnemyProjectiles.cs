using System;
using UnityEngine;

/// <summary>
/// While held, every enemy projectile is shot at 70% of its speed.
/// </summary>
public class SlowEnemyProjectiles : Item{
	// Static Members //////////////////////////////////////////////////////////////////////////////
	public static string staticID = "SlowEnemyProjectiles";

	// Fields //////////////////////////////////////////////////////////////////////////////////////
	// How much enemy projectiles are slowed by
	private float speedMultiplier = 0.7f;
	
	// Methods /////////////////////////////////////////////////////////////////////////////////////
	public SlowEnemyProjectiles(){
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate(){
		// Subscribe once to the projectile shoot event
		Projectile.projectileShootEvent -= ModifyProjectileSpeed;
		Projectile.projectileShootEvent += ModifyProjectileSpeed;
	}

	public override void Deactivate(){
		// Unsubscribe from the projectile shoot event
		Projectile.projectileShootEvent -= ModifyProjectileSpeed;
	}

	public void ModifyProjectileSpeed(Projectile proj){
		// Only projectiles whose skill category contains "Enemy" are slowed.
		if(proj.attackBox.atkInfo.skillCategory.Contains("Enemy")){
			proj.moveSpeed *= speedMultiplier;
		}
	}
}
