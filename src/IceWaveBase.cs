/*
 * A wave of ice segments built on Wave. It adds cached per-segment lights, particles and sounds,
 * an optional one-time "Form" animation for the first activation, and return waves that travel
 * back toward the origin. While playFormAnim is set, FixedUpdate skips base processing until
 * Update consumes the flag. StopWave starts a coroutine that, after one spawn interval, spawns a
 * new IceWaveBase at the last segment, aimed at the origin and carrying a decremented
 * returnWaveCount, so chains end when it reaches zero. OnNegate cancels the return.
 */
using UnityEngine;
using Chaos;
using System.Collections;

public class IceWaveBase : Wave {
	private static GameObject prefab;

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceWaveBase.prefab"));
		}
	}

	// spawn values
	[HideInInspector] public bool playFormAnim; 	// if the wave should play its form animations (before starting for FormWave)
	public bool spawnReturnWave = true;
	public int returnWaveCount = 1;
	private string formAnimName = "Form";
	private string originalAnimName;
	private IceWaveBase returnWave;
	private Vector2 returnCheck;
	
	// visual properties
	[HideInInspector] public  bool  disableLights;
	public ActivateEventHandler activateEventHandler;
	protected Light[] wavePoolLights;

	// Use this for initialization
	public override void Start () {
		base.Start();

		// One light per pool slot, found under each segment's "ProjectileLight" child.
		wavePoolLights = new Light[wavePoolSize];
		for (int i = 0; i < wavePoolSize; i++) {
			// cache the lights
			wavePoolLights[i] = wavePoolTrans[i].Find("ProjectileLight").GetComponent<Light>();
			wavePoolLights[i].gameObject.SetActive(!disableLights);
		}
		// Set after base.Start, replacing whatever the base assigned with all walls.
		stopLayerMask = ChaosCollisions.layerAllWall;
		originalAnimName = waveAnimName;
	}
	
	// Update is called once per frame
	public override void Update () {
		// NOTE: this should really only be in the base class, needed in here so we can start the initial animation
		if (playFormAnim) {
			playFormAnim = false;
			// waveAnimName is swapped only for this activation and restored right after, so later
			// segments use the normal animation.
			waveAnimName = formAnimName;

			ActivateWave();
			ChangeInterval(spawnRate, maxWaveCount, initSpawnRate);
			waveAnimName = originalAnimName;

			if (lerpSpacing) {
				// The lerp timer includes initSpawnRate to cover the delay before the first
				// regular spawn.
				lerpStopwatchID = ChaosStopwatch.Begin(lerpSpacingTime + initSpawnRate);
			}
		}
		base.Update();
	}

	public override void FixedUpdate () {
		if (playFormAnim) {
			return;
		}
		base.FixedUpdate();
	}

	public override void ActivateWave () {
		base.ActivateWave();

		// The final segment, where wavesElapsed equals maxWaveCount, has its knockback multiplier
		// reset to 1.
		if (wavePoolAttacks[waveCount] != null && wavesElapsed == maxWaveCount) {
			wavePoolAttacks[waveCount].atkInfo.knockbackMultiplier = 1;
		}

		// Sound plays on even segment indices only (0, 2, 4…), halving the number of sound calls.
		if (waveCount % 2 == 0) {
			SoundManager.PlayAudioWithDistance(waveSoundID, activationPosition, null, 24f, -1, SoundManager.StandardPitchRange);
		}

		if (!layerMaskHit) {
			PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(
				3,
				wavePoolTrans[waveCount].position + Vector3.up,
				ParticleEffectOverrides.Radius1p5
			);
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(
				8,
				wavePoolTrans[waveCount].position
			);
		}

		if (activateEventHandler != null) {
			activateEventHandler();
		}
	}

	public override void StopWave (bool stop = true) {
		base.StopWave(stop);

		// A non-stopping call or a disabled return produces no return wave.
		if (!stop || !spawnReturnWave) {
			return;
		}

		if (returnWaveCount > 0) {
			StartCoroutine(CreateReturnWave());
		}
	}

	public override void OnNegate () {
		spawnReturnWave = false;
		base.OnNegate();
	}

	IEnumerator CreateReturnWave () {
		yield return new WaitForSeconds(spawnRate);

		// ensure that the last wave is no bigger than a single gap away
		returnCheck = Vector2.zero;
		// After a wall hit the end point steps back one spacing; otherwise it moves one spacing
		// forward when the 0.125-radius check there returns true.
		if (hitStopLayerMask) {
			lastWavePosition += -moveVector * spacing;
		} else {
			returnCheck = lastWavePosition + (moveVector * spacing);
			if (Globals.CheckCircle(returnCheck, 0.125f, stopLayerMask)) {
				lastWavePosition = returnCheck;
			}
		}
		returnWave = Globals.ChaosInst<IceWaveBase>(Prefab, transform.parent, lastWavePosition);
		returnWave.moveVector = (origin - (Vector2)lastWavePosition).normalized;
		// With wavesElapsed 5, the return gets 4 after a wall hit, 6 if it moved forward, and
		// otherwise 5.
		returnWave.maxWaveCount = wavesElapsed + (hitStopLayerMask ? -1 : (lastWavePosition == returnCheck ? 1 : 0));
		returnWave.spawnReturnWave = true;
		// A count of 1 passes 0 to the return wave, so that wave spawns no further return.
		returnWaveCount--;
		returnWave.returnWaveCount = returnWaveCount;
		returnWave.SetSkillData(waveSkillCategory, waveSkillID, waveSkillLevel, waveIsUltimate);
		returnWave.spawnAtOrigin = spawnAtOrigin;
		returnWave.spacing = spacing;
		returnWave.spawnRate = spawnRate;
	}

	public delegate void ActivateEventHandler();
}
