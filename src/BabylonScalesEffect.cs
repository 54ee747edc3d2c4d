using UnityEngine;

/// <summary>
/// Visual of the Babylon Scales speed change: the "Buff" look for a speed-up, "Debuff" for a slow.
/// </summary>
public class BabylonScalesEffect : BaseEffect
{
	private static GameObject prefab;
	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/BabylonScalesEffect.prefab"));

	public bool isBuff;

	public override void Start()
	{
		base.Start();
		Animator anim = GetComponentInChildren<Animator>();
		if (anim != null)
			anim.Play(isBuff ? "Buff" : "Debuff", -1, 0f);
	}
}
