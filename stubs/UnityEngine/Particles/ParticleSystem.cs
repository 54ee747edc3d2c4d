// Stands in for the engine's ParticleSystem: nothing is drawn; it keeps its settings and its live particles.
using System.Collections.Generic;

namespace UnityEngine
{
	// The particles age, and the system emits by rate, as Time.time advances (brought up to date whenever it is used).
	// The engine always gives a particle system its renderer.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public partial class ParticleSystem : Component
	{
		// Settings behind the modules (the module structs read and write these).
		internal float mainDuration = 5f;
		internal bool mainLoop = true;
		internal bool mainPrewarm;
		internal MinMaxCurve mainStartLifetime = 5f;
		internal MinMaxCurve mainStartSpeed = 5f;
		internal MinMaxCurve mainStartSize = 1f;
		internal MinMaxCurve mainStartRotation = 0f;
		internal Vector3 mainStartRotation3D;
		internal MinMaxGradient mainStartColor = Color.white;
		internal ParticleSystemSimulationSpace mainSimulationSpace = ParticleSystemSimulationSpace.Local;
		internal float mainSimulationSpeed = 1f;
		internal int mainMaxParticles = 1000;
		internal bool emissionEnabled = true;
		internal MinMaxCurve emissionRateOverTime = 10f;
		internal float shapeRadius = 1f;
		internal Vector3 shapeBox = Vector3.one;
		internal float shapeAngle = 25f;
		internal int textureSheetRowIndex;

		// Run state.
		private List<Particle> particles = new List<Particle>();
		private bool playing;
		private bool emitting;
		private float playTime;
		private float emitRemainder;
		private float lastTime = -1f;
		private uint seed;
		private System.Random rng = new System.Random();

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

		// The older direct settings, which share their values with the modules.
		public float duration { get { return mainDuration; } }
		public bool loop { get { return mainLoop; } set { mainLoop = value; } }
		public float startLifetime { get { return mainStartLifetime.constant; } set { mainStartLifetime = value; } }
		public float startSpeed { get { return mainStartSpeed.constant; } set { mainStartSpeed = value; } }
		public float startSize { get { return mainStartSize.constant; } set { mainStartSize = value; } }
		public float startRotation { get { return mainStartRotation.constant; } set { mainStartRotation = value; } }
		public Vector3 startRotation3D { get { return mainStartRotation3D; } set { mainStartRotation3D = value; } }
		public Color startColor { get { return mainStartColor.color; } set { mainStartColor = value; } }
		public ParticleSystemSimulationSpace simulationSpace { get { return mainSimulationSpace; } set { mainSimulationSpace = value; } }
		public int maxParticles { get { return mainMaxParticles; } set { mainMaxParticles = value; } }
		public bool enableEmission { get { return emissionEnabled; } set { emissionEnabled = value; } }
		public float emissionRate { get { return emissionRateOverTime.constant; } set { emissionRateOverTime = value; } }

		public uint randomSeed
		{
			get { return seed; }
			set
			{
				seed = value;
				rng = new System.Random((int)value);
			}
		}

		// Seconds into the current cycle.
		public float time
		{
			get { Advance(); return playTime; }
			set { Advance(); playTime = value; }
		}

		// True from Play until Stop (or the end of a non-looping cycle) and its particles have died.
		public bool isPlaying
		{
			get { Advance(); return playing; }
		}

		public bool isEmitting
		{
			get { Advance(); return emitting; }
		}

		public int particleCount
		{
			get { Advance(); return particles.Count; }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				if (!ps.emitting)
				{
					ps.playTime = 0f;
					ps.emitRemainder = 0f;
					if (ps.mainPrewarm && ps.mainLoop)
						ps.Prewarm();
				}
				ps.playing = true;
				ps.emitting = true;
			}
		}

		// Stops emitting; the live particles run out their lifetimes.
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				ps.emitting = false;
				if (ps.particles.Count == 0)
					ps.playing = false;
			}
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				ps.particles.Clear();
				if (!ps.emitting)
					ps.playing = false;
			}
		}

		public void Emit(int count)
		{
			Advance();
			for (int i = 0; i < count; i++)
				AddParticle(transform.position, null, null);
		}

		public void Emit(EmitParams emitParams, int count)
		{
			Advance();
			for (int i = 0; i < count; i++)
			{
				AddParticle(
					emitParams.positionSet ? emitParams.position : transform.position,
					emitParams.startColorSet ? (Color?)(Color)emitParams.startColor : null,
					emitParams.startLifetimeSet ? (float?)emitParams.startLifetime : null);
			}
		}

		public int GetParticles(Particle[] buffer)
		{
			Advance();
			int n = Mathf.Min(buffer.Length, particles.Count);
			for (int i = 0; i < n; i++)
				buffer[i] = particles[i];
			return n;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			Advance();
			particles.Clear();
			for (int i = 0; i < size && i < buffer.Length; i++)
			{
				if (buffer[i].remainingLifetime > 0f)
					particles.Add(buffer[i]);
			}
		}

		private IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			if (!withChildren)
				return new ParticleSystem[] { this };
			return GetComponentsInChildren<ParticleSystem>();
		}

		private bool AddParticle(Vector3 position, Color? color, float? lifetime)
		{
			if (particles.Count >= mainMaxParticles)
				return false;
			Particle p = new Particle();
			p.position = position;
			p.startLifetime = lifetime ?? mainStartLifetime.Evaluate(rng);
			p.remainingLifetime = p.startLifetime;
			p.startSize = mainStartSize.Evaluate(rng);
			p.startColor = color ?? mainStartColor.Evaluate(rng);
			if (p.remainingLifetime <= 0f)
				return false;
			particles.Add(p);
			return true;
		}

		// Starts as if one whole cycle had already run: the particles emitted by rate over it that are still alive.
		private void Prewarm()
		{
			if (!emissionEnabled)
				return;
			int n = (int)(emissionRateOverTime.Evaluate(rng) * mainDuration);
			for (int i = 0; i < n; i++)
			{
				float age = mainDuration * (n - i) / n;
				if (!AddParticle(transform.position, null, null))
					continue;
				Particle p = particles[particles.Count - 1];
				p.remainingLifetime -= age;
				if (p.remainingLifetime <= 0f)
					particles.RemoveAt(particles.Count - 1);
				else
					particles[particles.Count - 1] = p;
			}
		}

		// Brings the system up to Time.time: ages the particles, emits by rate and ends a finished cycle.
		private void Advance()
		{
			float now = Time.time;
			float dt = lastTime < 0f || now < lastTime ? 0f : (now - lastTime) * mainSimulationSpeed;
			lastTime = now;
			if (dt <= 0f)
				return;

			// Particles only age here. Unlike Unity, which moves them by their velocity, a
			// particle's position never changes, and start speed, rotation and the shape settings
			// go unused.
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0f)
					particles.RemoveAt(i);
				else
					particles[i] = p;
			}

			if (emitting)
			{
				float emitTime = dt;
				playTime += dt;
				if (!mainLoop && playTime >= mainDuration)
				{
					emitTime -= playTime - mainDuration;
					playTime = mainDuration;
					emitting = false;
				}
				else if (mainLoop && mainDuration > 0f)
				{
					playTime %= mainDuration;
				}
				if (emissionEnabled && emitTime > 0f)
				{
					emitRemainder += emissionRateOverTime.Evaluate(rng) * emitTime;
					int n = (int)emitRemainder;
					emitRemainder -= n;
					for (int i = 0; i < n; i++)
						AddParticle(transform.position, null, null);
				}
			}
			if (!emitting && particles.Count == 0)
				playing = false;
		}
	}
}
