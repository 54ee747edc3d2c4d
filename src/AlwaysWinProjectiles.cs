/*
 * Makes projectiles always win collisions when their attack belongs to the item's skill category,
 * through a handler on the static projectile shoot event.
 */
using UnityEngine;

public class AlwaysWinProjectiles : Item {
	public static string staticID = "AlwaysWinProjectiles";

	public AlwaysWinProjectiles() {
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate() {
		// Removing the handler first keeps a repeated Activate from registering it twice.
		Projectile.projectileShootEvent -= SetProjectileWin;
		Projectile.projectileShootEvent += SetProjectileWin;
	}

	public override void Deactivate() {
		Projectile.projectileShootEvent -= SetProjectileWin;
	}

	public void SetProjectileWin(Projectile givenProj) {
		if (givenProj.attackBox != null && givenProj.attackBox.atkInfo != null &&
			givenProj.attackBox.atkInfo.skillCategory == parentSkillCategory) {
			givenProj.alwaysWinCollision = true;
		}
	}
}
