/*
 * Enemy health bars for the players who hold this item. On the first activation a static flag
 * makes the HealthBar pool get built once for all holders. Each bar is prepared to outlive its
 * parent and start hidden. A single shared activator object is created lazily and switched on or
 * off. On deactivation it is switched back on when another active player still holds the item.
 */
using UnityEngine;

public class EnemyHPBars : Item {
	private static bool poolCreated;
	private static EnemyHPBarActivator enemyHPBarActivator;

	public static string staticID		= "EnemyHPBars";
	private static int maxHPBarCount	= 25;

	public EnemyHPBars() {
		ID		= staticID;
		category	= Category.Misc;
	}

	private static EnemyHPBarActivator EHPBActivator {
		get {
			// The activator is created on first access and reused afterwards.
			return enemyHPBarActivator ?? (enemyHPBarActivator = Globals.ChaosInst<EnemyHPBarActivator>(EnemyHPBarActivator.Prefab, null));
    }
  }

	public override void Activate() {
		if(!SetParentAsPlayer()) {
			return;
		}

		if(!poolCreated) {
			poolCreated = true;

			PoolManager.CreatePool<HealthBar>("Assets/Prefabs/UI/HealthBar.prefab", maxHPBarCount);

			for(int i = 0; i < maxHPBarCount; i++) {
				HealthBar tempHPBar = PoolManager.GetPoolItem<HealthBar>();

				// Bars are kept rather than destroyed when their enemy disappears, so they can
				// return to the pool.
				tempHPBar.destroyOnNullParent = false;
				tempHPBar.canvas.enabled = false;
			}
		}

		EHPBActivator.Toggle();
		EHPBActivator.enabled = true;
	}

	public override void Deactivate() {
		if(poolCreated) {
			for(int i = 0; i < maxHPBarCount; i++) {
				HealthBar tempHPBar = PoolManager.GetPoolItem<HealthBar>();

				tempHPBar.canvas.enabled = false;
			}
		}

		EHPBActivator.Toggle(false);
		EHPBActivator.enabled = false;

		// Without a parent player there is no holder to exclude, so the activator stays off.
		if(parentPlayer == null) {
			return;
		}

		// If another player still holds the item, the shared activator is turned back on for them.
		foreach(Player player in GameController.activePlayers) {
			if(player != null && player != parentPlayer && player.inventory.ContainsItem(staticID)) {
				EHPBActivator.Toggle();
				EHPBActivator.enabled = true;
				return;
			}
		}
	}
}
