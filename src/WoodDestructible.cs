using UnityEngine;

/// <summary>
/// A wooden prop (door barricade, painting, mannequin): breaks with the wood sound and a burst of
/// wood debris.
/// </summary>
public class WoodDestructible : Destructible
{
	public override void Awake()
	{
		if (string.IsNullOrEmpty(destroyedAudioID))
			destroyedAudioID = "WoodBreak";
		base.Awake();
	}

	public override void Break()
	{
		if (destroyed)
			return;
		PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(20, transform.position + Vector3.up);
		base.Break();
	}
}
