using UnityEngine;

/// <summary>
/// Holds the ice overlays put over frozen entities (Effects/Ice/FrozenOverlayPool.prefab, one in the
/// scene). GetFrozenOverlay hands out an overlay not in use, or the oldest one when all are.
/// </summary>
public class FrozenOverlayPool : MonoBehaviour
{
	private static FrozenOverlayPool instance;

	private FrozenOverlay[] overlays;
	private int nextIndex;

	void Awake()
	{
		instance = this;
		overlays = GetComponentsInChildren<FrozenOverlay>(true);
	}

	public static FrozenOverlay GetFrozenOverlay()
	{
		if (instance == null)
			instance = FindObjectOfType<FrozenOverlayPool>();
		if (instance == null || instance.overlays == null || instance.overlays.Length == 0)
			return null;

		FrozenOverlay[] pool = instance.overlays;
		for (int i = 0; i < pool.Length; i++)
		{
			int index = (instance.nextIndex + i) % pool.Length;
			if (pool[index] != null && !pool[index].enabled)
			{
				instance.nextIndex = (index + 1) % pool.Length;
				return pool[index];
			}
		}
		FrozenOverlay oldest = pool[instance.nextIndex];
		instance.nextIndex = (instance.nextIndex + 1) % pool.Length;
		return oldest;
	}
}
