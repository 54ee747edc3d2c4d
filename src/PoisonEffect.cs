using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Poison cloud particles, tinted by poisonType; follows an entity when one is set (PoisonDotEffect)
/// or stays where it was spawned (PoisonBomb). prewarm starts the cloud already full.
/// </summary>
public class PoisonEffect : BaseEffect
{
	private static GameObject prefab;
	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PoisonEffect.prefab"));

	private static readonly Dictionary<PoisonType, Color> poisonColors = new Dictionary<PoisonType, Color>
	{
		{ PoisonType.Green, new Color(0.45f, 0.8f, 0.3f) },
		{ PoisonType.Purple, new Color(0.6f, 0.3f, 0.75f) },
		{ PoisonType.DarkGreen, new Color(0.2f, 0.45f, 0.2f) },
	};

	public PoisonType poisonType;
	public bool prewarm = true;

	public override void Start()
	{
		base.Start();
		foreach (ParticleSystem pSys in particleSystems)
		{
			pSys.Stop();
			ParticleSystem.MainModule main = pSys.main;
			main.prewarm = prewarm;
			pSys.startColor = poisonColors[poisonType];
			pSys.Play();
		}
	}
}
