/*
 * Picks the texture-sheet row from the hit spark type and emits one particle 0.2 units from the
 * victim toward the attacker. If both positions are equal, the direction is zero and the spark
 * appears at the victim.
 */
using UnityEngine;

public class HitSparkEmitter : ParticleEffect
{
	public void EmitSingle(HitSparkType hitSparkType = HitSparkType.Small, Vector3 attackerPos = default(Vector3), Vector3 victimPos = default(Vector3), ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0)
	{
		var textureSheet = effectEmitter.textureSheetAnimation;
		textureSheet.rowIndex = (int)hitSparkType;

		Emit(1, victimPos + (attackerPos - victimPos).normalized * 0.2f, overrides, localEulerAngles, delayTime);
    }
}
