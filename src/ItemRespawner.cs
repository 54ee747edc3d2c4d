/*
 * Keeps one pickup of itemType alive at this position, spawning a replacement respawnTime after
 * the current one is gone or deactivated.
 */
using UnityEngine;

public class ItemRespawner : MonoBehaviour
{
	public ItemSpawner.PoolType itemType;

	private PickupItem currentItem;

	public float respawnTime;

	private int respawnStopwatchID;

	public bool useLifeTime;

	private bool itemExists;

	public bool disableActivationSFX;

	public bool randomizeMovement = true;

	private void Update()
	{
		if (currentItem == null || !currentItem.gameObject.activeSelf)
		{
			// itemExists marks the first frame after the item vanished, so the respawn timer
			// starts only once per loss.
			if (itemExists)
			{
				itemExists = false;
				respawnStopwatchID = ChaosStopwatch.Begin(respawnTime);
			}
			else if (ChaosStopwatch.Check(respawnStopwatchID))
			{
				currentItem = GameController.itemSpawner.SpawnItem(itemType, base.transform.position, false, 1.5f, string.Empty, false, false, randomizeMovement, disableActivationSFX);
				currentItem.useLifeTime = useLifeTime;
				itemExists = true;
			}
		}
	}
}
