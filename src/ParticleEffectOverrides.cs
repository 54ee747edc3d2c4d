/*
 * Holds a set of shared ParticleSystemOverride presets, each exposed through a static property
 * that builds its instance on first read with ??= and returns that same cached object on every
 * later read. Every preset sets exactly one member and leaves the others at their defaults. The
 * members set are simulation space, start colour, start lifetime, box thickness, start rotation,
 * local scale, sorting layer, start speed, radius and start size. Nothing here applies a preset;
 * callers pass the object to an emitter, as PhantomKnight does with StartLifeTime0p25. Because one
 * object is shared by all callers, changing a field on it changes it for every later user.
 */
using UnityEngine;


public class ParticleEffectOverrides
{
	/// <summary>
	/// Backing cache for LocalSpaceOverride; it stays null until the getter first runs, and this
	/// class never resets it.
	/// </summary>
	private static ParticleSystemOverride _localSpaceOverride;
	public static ParticleSystemOverride LocalSpaceOverride
	{
		// The ??= assigns only while the field is null, so the object initializer runs once and
		// later reads return the stored instance. simulationSpace is nullable, hence the explicit
		// ParticleSystemSimulationSpace? wrap around Local.
		get => ParticleEffectOverrides._localSpaceOverride ??= new ParticleSystemOverride()
		{
		    simulationSpace = new ParticleSystemSimulationSpace?(ParticleSystemSimulationSpace.Local)
		};
	}


	/// <summary>
	/// Separate cache from the local-space one, so the two presets are distinct objects and editing
	/// one never touches the other.
	/// </summary>
	private static ParticleSystemOverride _worldSpaceOverride;
	public static ParticleSystemOverride WorldSpaceOverride
	{
		// Same lazy pattern as LocalSpaceOverride, but with World as the simulation space.
		get => ParticleEffectOverrides._worldSpaceOverride ??= new ParticleSystemOverride()
		{
		    simulationSpace = new ParticleSystemSimulationSpace?(ParticleSystemSimulationSpace.World)
		};
	}


	private static ParticleSystemOverride _startColorBlackAlpha0p25;
	public static ParticleSystemOverride StartColorBlackAlpha0p25
	{
		// Start colour is RGBA (0, 0, 0, 0.25), which is black at a quarter alpha. The presets
		// that follow keep RGB at 1 and vary only alpha.
		get => ParticleEffectOverrides._startColorBlackAlpha0p25 ??= new ParticleSystemOverride()
		{
		    startColor = new Color?(new Color(0f, 0, 0f, 0.25f))
		};
	}


	private static ParticleSystemOverride _startColorAlpha0p5;
	public static ParticleSystemOverride StartColorAlpha0p5
	{
		// White with alpha 0.5; the sibling presets use alphas 0.25, 0.15, 0.1 and 0.33.
		get => ParticleEffectOverrides._startColorAlpha0p5 ??= new ParticleSystemOverride()
		{
		    startColor = new Color?(new Color(1f, 1f, 1f, 0.5f))
		};
	}


	private static ParticleSystemOverride _startColorAlpha0p25;
	public static ParticleSystemOverride StartColorAlpha0p25
	{
		get => ParticleEffectOverrides._startColorAlpha0p25 ??= new ParticleSystemOverride()
		{
		    startColor = new Color?(new Color(1f, 1f, 1f, 0.25f))
		};
	}


	private static ParticleSystemOverride _startColorAlpha0p15;
	public static ParticleSystemOverride StartColorAlpha0p15
	{
		get => ParticleEffectOverrides._startColorAlpha0p15 ??= new ParticleSystemOverride()
		{
		    startColor = new Color?(new Color(1f, 1f, 1f, 0.15f))
		};
	}


	private static ParticleSystemOverride _startColorAlpha0p1;
	public static ParticleSystemOverride StartColorAlpha0p1
	{
		get => ParticleEffectOverrides._startColorAlpha0p1 ??= new ParticleSystemOverride()
		{
		    startColor = new Color?(new Color(1f, 1f, 1f, 0.1f))
		};
	}


	private static ParticleSystemOverride _startColorAlpha0p33;
	public static ParticleSystemOverride StartColorAlpha0p33
	{
		get => ParticleEffectOverrides._startColorAlpha0p33 ??= new ParticleSystemOverride()
		{
		    startColor = new Color?(new Color(1f, 1f, 1f, 0.33f))
		};
	}



	/// <summary>
	/// The start lifetime presets each wrap one float in float? and range from 0.1 up to 1. They
	/// are not declared in numeric order, so find them by value rather than position.
	/// </summary>
	private static ParticleSystemOverride _startLifeTime0p75;
	public static ParticleSystemOverride StartLifeTime0p75
	{
		get => ParticleEffectOverrides._startLifeTime0p75 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.75f)
		};
	}

	private static ParticleSystemOverride _startLifeTimeOne;
	public static ParticleSystemOverride StartLifeTimeOne
	{
		// A lifetime of exactly 1; every other lifetime preset is shorter.
		get => ParticleEffectOverrides._startLifeTimeOne ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(1f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p5;
	public static ParticleSystemOverride StartLifeTime0p5
	{
		get => ParticleEffectOverrides._startLifeTime0p5 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.5f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p33;
	public static ParticleSystemOverride StartLifeTime0p33
	{
		get => ParticleEffectOverrides._startLifeTime0p33 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.33f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p4;
	public static ParticleSystemOverride StartLifeTime0p4
	{
		get => ParticleEffectOverrides._startLifeTime0p4 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.4f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p25;
	public static ParticleSystemOverride StartLifeTime0p25
	{
		get => ParticleEffectOverrides._startLifeTime0p25 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.25f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p2;
	public static ParticleSystemOverride StartLifeTime0p2
	{
		get => ParticleEffectOverrides._startLifeTime0p2 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.2f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p15;
	public static ParticleSystemOverride StartLifeTime0p15
	{
		get => ParticleEffectOverrides._startLifeTime0p15 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.15f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p12;
	public static ParticleSystemOverride StartLifeTime0p12
	{
		get => ParticleEffectOverrides._startLifeTime0p12 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.12f)
		};
	}

	private static ParticleSystemOverride _startLifeTime0p1;
	public static ParticleSystemOverride StartLifeTime0p1
	{
		get => ParticleEffectOverrides._startLifeTime0p1 ??= new ParticleSystemOverride()
		{
		    startLifetime = new float?(0.1f)
		};
	}


	/// <summary>
	/// Sets boxThickness to Vector3.zero. Apart from FlipX's local scale, this is the only preset
	/// that carries a Vector3.
	/// </summary>
	private static ParticleSystemOverride _boxThicknessZero;
	public static ParticleSystemOverride BoxThicknessZero
	{
		get => ParticleEffectOverrides._boxThicknessZero ??= new ParticleSystemOverride()
		{
		    boxThickness = new Vector3?(Vector3.zero)
		};
	}

	private static ParticleSystemOverride _startRotation180;
	public static ParticleSystemOverride StartRotation180
	{
		// The rotation value 180 is stored as given; this class does no unit conversion.
		get => ParticleEffectOverrides._startRotation180 ??= new ParticleSystemOverride()
		{
		    startRotation = new float?(180f)
		};
	}

	private static ParticleSystemOverride _flipX;
	public static ParticleSystemOverride FlipX
	{
		// A local scale of (-1, 1, 1) negates only the x axis. This mirrors the effect
		// horizontally and leaves y and z unchanged.
		get => ParticleEffectOverrides._flipX ??= new ParticleSystemOverride()
		{
		    localScale = new Vector3?(new Vector3(-1f, 1f, 1f))
		};
	}


	private static ParticleSystemOverride _layerTargetLineAir;
	public static ParticleSystemOverride LayerTargetLineAir
	{
		// Sorting layer presets hold plain string names, so the compiler cannot catch a misspelt
		// name. The names are TargetLineAir, Shadow, Trail and OverlayDoodad.
		get => ParticleEffectOverrides._layerTargetLineAir ??= new ParticleSystemOverride()
		{
		    sortingLayer = "TargetLineAir"
		};
	}

	private static ParticleSystemOverride _layerShadow;
	public static ParticleSystemOverride LayerShadow
	{
		get => ParticleEffectOverrides._layerShadow ??= new ParticleSystemOverride()
		{
		    sortingLayer = "Shadow"
		};
	}

	private static ParticleSystemOverride _layerTrail;
	public static ParticleSystemOverride LayerTrail
	{
		get => ParticleEffectOverrides._layerTrail ??= new ParticleSystemOverride()
		{
		    sortingLayer = "Trail"
		};
	}

	private static ParticleSystemOverride _layerOverlayDoodad;
	public static ParticleSystemOverride LayerOverlayDoodad
	{
		get => ParticleEffectOverrides._layerOverlayDoodad ??= new ParticleSystemOverride()
		{
		    sortingLayer = "OverlayDoodad"
		};
	}


	private static ParticleSystemOverride _startSpeed0p75;
	public static ParticleSystemOverride StartSpeed0p75
	{
		// Start speed presets are 0.75, 1, 1.5 and 10, each a separate cached instance.
		get => ParticleEffectOverrides._startSpeed0p75 ??= new ParticleSystemOverride()
		{
		    startSpeed = new float?(0.75f)
		};
	}

	private static ParticleSystemOverride _startSpeed1;
	public static ParticleSystemOverride StartSpeed1
	{
		get => ParticleEffectOverrides._startSpeed1 ??= new ParticleSystemOverride()
		{
		    startSpeed = new float?(1f)
		};
	}

	private static ParticleSystemOverride _startSpeed1p5;
	public static ParticleSystemOverride StartSpeed1p5
	{
		get => ParticleEffectOverrides._startSpeed1p5 ??= new ParticleSystemOverride()
		{
		    startSpeed = new float?(1.5f)
		};
	}

	private static ParticleSystemOverride _startSpeed10;
	public static ParticleSystemOverride StartSpeed10
	{
		get => ParticleEffectOverrides._startSpeed10 ??= new ParticleSystemOverride()
		{
		    startSpeed = new float?(10f)
		};
	}


	private static ParticleSystemOverride _radiusZero;
	public static ParticleSystemOverride RadiusZero
	{
		// Despite its name, this preset stores a radius of 0.001 rather than 0.
		get => ParticleEffectOverrides._radiusZero ??= new ParticleSystemOverride()
		{
		    radius = new float?(0.001f)
		};
	}

	private static ParticleSystemOverride _radius0p25;
	public static ParticleSystemOverride Radius0p25
	{
		// The remaining radius presets step through 0.25, 0.5, 0.75, 1, 1.5, 2 and 2.5.
		get => ParticleEffectOverrides._radius0p25 ??= new ParticleSystemOverride()
		{
		    radius = new float?(0.25f)
		};
	}

	private static ParticleSystemOverride _radius0p5;
	public static ParticleSystemOverride Radius0p5
	{
		get => ParticleEffectOverrides._radius0p5 ??= new ParticleSystemOverride()
		{
		    radius = new float?(0.5f)
		};
	}

	private static ParticleSystemOverride _radius0p75;
	public static ParticleSystemOverride Radius0p75
	{
		get => ParticleEffectOverrides._radius0p75 ??= new ParticleSystemOverride()
		{
		    radius = new float?(0.75f)
		};
	}

	private static ParticleSystemOverride _radiusOne;
	public static ParticleSystemOverride RadiusOne
	{
		get => ParticleEffectOverrides._radiusOne ??= new ParticleSystemOverride()
		{
		    radius = new float?(1f)
		};
	}

	private static ParticleSystemOverride _radius1p5;
	public static ParticleSystemOverride Radius1p5
	{
		get => ParticleEffectOverrides._radius1p5 ??= new ParticleSystemOverride()
		{
		    radius = new float?(1.5f)
		};
	}

	private static ParticleSystemOverride _radiusTwo;
	public static ParticleSystemOverride RadiusTwo
	{
		get => ParticleEffectOverrides._radiusTwo ??= new ParticleSystemOverride()
		{
		    radius = new float?(2f)
		};
	}

	private static ParticleSystemOverride _radius2p5;
	public static ParticleSystemOverride Radius2p5
	{
		get => ParticleEffectOverrides._radius2p5 ??= new ParticleSystemOverride()
		{
		    radius = new float?(2.5f)
		};
	}


	private static ParticleSystemOverride _startSize6;
	public static ParticleSystemOverride StartSize6
	{
		// A start size of 6; this is the only start-size preset here.
		get => ParticleEffectOverrides._startSize6 ??= new ParticleSystemOverride()
		{
		    startSize = new float?(6f)
		};
	}
}
