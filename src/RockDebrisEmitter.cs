/*
 * Pooled rock chunk bursts built on ParticleEffect. The preset overrides are made lazily on first
 * read and then shared. Every EmitSingle or PlaySingle call first sets the texture sheet row from
 * its RockDebrisType, then hands the rest of its arguments to the base Emit or Play. The
 * type-first overloads only reorder their arguments and forward to the others, so both paths pass
 * through SetDebrisType.
 */
using UnityEngine;

/// <summary>
/// Pooled burst of rock chunks (Effects/RockDebrisEmitter.prefab). The RockDebrisType picks the row
/// of the chunk texture sheet; the static presets give the common burst shapes.
/// </summary>
public class RockDebrisEmitter : ParticleEffect
{
	private static ParticleSystemOverride _smallCircleExplosionOverride;
	/// <summary>
	/// The ??= builds the override on first read and returns that same static instance to every
	/// later caller, so writing to its fields changes every later burst that uses the preset.
	/// </summary>
	public static ParticleSystemOverride SmallCircleExplosionOverride => _smallCircleExplosionOverride ??= new ParticleSystemOverride
	{
		radius = 0.25f,
		startSpeed = 6f
	};

	private static ParticleSystemOverride _smallCircleFastExplosionOverride;
	public static ParticleSystemOverride SmallCircleFastExplosionOverride => _smallCircleFastExplosionOverride ??= new ParticleSystemOverride
	{
		radius = 0.25f,
		startSpeed = 10f
	};

	private static ParticleSystemOverride _smallCircleSlowExplosionOverride;
	public static ParticleSystemOverride SmallCircleSlowExplosionOverride => _smallCircleSlowExplosionOverride ??= new ParticleSystemOverride
	{
		radius = 0.25f,
		startSpeed = 3f
	};

	private static ParticleSystemOverride _medCircleExplosionOverride;
	public static ParticleSystemOverride MedCircleExplosionOverride => _medCircleExplosionOverride ??= new ParticleSystemOverride
	{
		radius = 0.5f,
		startSpeed = 8f
	};

	private static ParticleSystemOverride _circleExplosionOverride;
	public static ParticleSystemOverride CircleExplosionOverride => _circleExplosionOverride ??= new ParticleSystemOverride
	{
		radius = 1f,
		startSpeed = 8f
	};

	// floor explosions throw the chunks up slowly over the given radius
	private static ParticleSystemOverride _floorExplosionOverride;
	/// <summary>
	/// FloorExplosionOverride and FloorExplosionOverrideR1 hold equal values but are separate
	/// objects, so changing one leaves the other alone.
	/// </summary>
	public static ParticleSystemOverride FloorExplosionOverride => _floorExplosionOverride ??= new ParticleSystemOverride
	{
		radius = 1f,
		startSpeed = 4f,
		startLifetime = 0.75f
	};

	private static ParticleSystemOverride _floorExplosionOverrideShort;
	public static ParticleSystemOverride FloorExplosionOverrideShort => _floorExplosionOverrideShort ??= new ParticleSystemOverride
	{
		radius = 1f,
		startSpeed = 4f,
		startLifetime = 0.4f
	};

	private static ParticleSystemOverride _floorExplosionOverrideR1;
	public static ParticleSystemOverride FloorExplosionOverrideR1 => _floorExplosionOverrideR1 ??= new ParticleSystemOverride
	{
		radius = 1f,
		startSpeed = 4f,
		startLifetime = 0.75f
	};

	private static ParticleSystemOverride _floorExplosionOverrideR2;
	public static ParticleSystemOverride FloorExplosionOverrideR2 => _floorExplosionOverrideR2 ??= new ParticleSystemOverride
	{
		radius = 2f,
		startSpeed = 4f,
		startLifetime = 0.75f
	};

	private static ParticleSystemOverride _floorExplosionOverrideR3;
	public static ParticleSystemOverride FloorExplosionOverrideR3 => _floorExplosionOverrideR3 ??= new ParticleSystemOverride
	{
		radius = 3f,
		startSpeed = 4f,
		startLifetime = 0.75f
	};

	/// <summary>
	/// The row is set on every call, and type falls back to Default. A pooled emitter last used for
	/// a Dark burst therefore returns to row 0 unless Dark is passed again.
	/// </summary>
	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, RockDebrisType type = RockDebrisType.Default)
	{
		SetDebrisType(type);
		Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}

	/// <summary>
	/// Lets a caller give the type first and leave the count, position and other optional arguments
	/// at their defaults.
	/// </summary>
	public void EmitSingle(RockDebrisType type, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null)
	{
		EmitSingle(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, type);
	}

	public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, RockDebrisType type = RockDebrisType.Default)
	{
		// The row is set before Play starts, so the first particles already use the chosen row.
		SetDebrisType(type);
		Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime);
	}

	public void PlaySingle(RockDebrisType type, float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f)
	{
		PlaySingle(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, type);
	}

	private void SetDebrisType(RockDebrisType type)
	{
		// Unity's module structs are handles to the live particle system, so writing rowIndex
		// through this local copy changes the emitter itself.
		ParticleSystem.TextureSheetAnimationModule textureSheet = effectEmitter.textureSheetAnimation;
		// The enum's integer value is the row index: Default gives row 0 and Dark gives row 1.
		textureSheet.rowIndex = (int)type;
	}
}
