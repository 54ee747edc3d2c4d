/*
 * Particle effect with a prefab that is loaded on first access. It adds a single emission and a
 * doubled one that fires a second, smaller burst.
 */
using UnityEngine;

public class FireBurst : ParticleEffect
{	
	public static string prefabPath = Constants.Effects + "FireBurst.prefab";
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get(prefabPath)); }
	}
	
	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null)
	{
		base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}

    public void EmitDouble(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null)
    {
        base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
        // A null count stays null, so both bursts use the base default. A count of 30 gives 19.8,
        // which the int cast cuts to 19.
        float? newCount = particleCount.HasValue ? particleCount * .66f : null;
        // The second burst always uses a 0.05 s delay, whatever delayTime was passed in.
        base.Emit((int?)newCount, position, overrides, localEulerAngles, .05f, sortYOffset);
    }

}
