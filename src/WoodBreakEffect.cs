using UnityEngine;

/// <summary>
/// Burst of wood splinters (Effects/WoodBreakEffect.prefab). Default keeps the prefab's plank
/// colour; Tree tints the splinters bark brown unless the override already sets a colour.
/// </summary>
public class WoodBreakEffect : ParticleEffect
{
	public enum WoodColor
	{
		Default,
		Tree
	}

	private static readonly Color treeColor = new Color32(104, 74, 56, 255);

	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, WoodColor woodColor = WoodColor.Default)
	{
		if (woodColor == WoodColor.Tree)
		{
			if (overrides == null)
				overrides = new ParticleSystemOverride { startColor = treeColor };
			else if (overrides.startColor == null)
				overrides.startColor = treeColor;
		}
		Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}
}
