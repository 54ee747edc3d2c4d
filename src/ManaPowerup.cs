/*
 * Pickup that, on contact with a player, resets their cooldowns, adds overdriveRecoverAmount to
 * overdrive progress, plays an effect and disables itself.
 */
using UnityEngine;

public class ManaPowerup : PickupItem
{
	public static GameObject effectPrefab;

	public float overdriveRecoverAmount = 100f;

	public override void Awake()
	{
		base.Awake();
		Reset();
		// The effect prefab is static, so it is loaded once and shared by all instances.
		if (effectPrefab == null)
		{
			effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/ManaEffect.prefab");
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (other.gameObject.tag == "Player" && !(other.transform.parent == null))
		{
			Player component = other.transform.parent.GetComponent<Player>();
			if (component != null)
			{
				component.ResetPlayerCooldowns();
				component.OverdriveProgress += overdriveRecoverAmount;
				SoundManager.PlayAudio("Powerup");
				Object.Instantiate(effectPrefab, component.transform.position, Quaternion.identity).transform.SetParent(component.transform);
				Disable();
			}
		}
	}
}
