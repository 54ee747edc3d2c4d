/*
 * Spawns a travelling line of copies of a prefab, one per spawn tick, each placed one spacing step
 * past the previous along moveVector, then removes the whole object. Start builds a fixed pool of
 * inactive copies and starts the spawn stopwatch. FixedUpdate turns each Ready tick into
 * ActivateWave and the Done state into a delayed destroy, which Update and DestroyWave carry out.
 * Homing, a spawnTransform or a blocked position can bend, redirect or halt the line. Collisions
 * between opposing waves subtract their damages, so a wave left with nothing is stopped and
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wave : MonoBehaviour {
	public GameObject prefab;
	public string prefabFilePath = string.Empty;

	public Vector2 origin;
	/// <summary>
	/// Step direction per column; Awake zeroes it, so any other value has to be assigned after
	/// Awake, and homing or spawnTransform can rewrite it later.
	/// </summary>
	public Vector2 moveVector;
	/// <summary>
	/// Position of the most recent column, or of a blocked attempt; each new column is placed
	/// relative to it.
	/// </summary>
	public Vector2 lastWavePosition;
	[HideInInspector]
	public Vector2 activationPosition;

	/// <summary>
	/// Pool slot of the current column, advanced before use: with a pool of 5 the columns use slots
	/// 1, 2, 3, 4, 0, 1 and so on.
	/// </summary>
	protected int waveCount;
	public int wavesElapsed;
	public int maxWaveCount = 5;
	/// <summary>
	/// Used as a modulus, so it must be positive; when more waves spawn than there are slots, older
	/// copies are moved forward and reused.
	/// </summary>
	public int wavePoolSize = 5;

	public bool lerpSpacing;
	public float lerpSpacingTime = 1.0F;
	protected int lerpStopwatchID = -1;
	public float initSpacing = 1.0F;
	public float spacing = 1.0F;
	/// <summary>
	/// Spacing actually used: initSpacing at first, eased toward spacing by HandleLerpSpacing when
	/// lerpSpacing is on, otherwise spacing.
	/// </summary>
	protected float calculatedSpacing = 1.0F;

	public float spawnRate = 1.0F;
	[HideInInspector]
	public bool IsSpawning {
		get { return !stopSpawning; }
	}
	public float initSpawnRate;
	public int spawnStopwatchID = -1;

	public bool spawnAtOrigin;
	public Transform spawnTransform;

	// Additional Skill Data
	public string waveSkillCategory = string.Empty;
	public string waveSkillID = string.Empty;
	public int waveSkillLevel = -1;
	public bool waveIsUltimate = false;
	public AttackInfo waveAtkInfo;

	public float destroyDelay = 1.0F;
	protected bool destroyQueued;
	public bool destroyInSequence;
	protected bool destroySequenceStarted;
	protected int destroyStopwatchID = -1;
	protected int destroySequenceStopwatchID = -1;

	// Misc.
	public string waveAnimName = string.Empty;

	public string waveSoundID = string.Empty;
	public bool playSoundOnce;
	bool soundPlayed;
	public bool ignoreSoundTimeRestriction = true;

	// Dealing w/ stopping on layer masks
	[HideInInspector]
	public int stopLayerMask;
	[HideInInspector]
	public bool hitStopLayerMask;

	protected bool layerMaskHit;

	// +++++++++++
	// Pool Vars

	protected Transform[] wavePoolTrans;
	protected Animator[] wavePoolAnims;
	protected Attack[] wavePoolAttacks;
	protected GameObject[] wavePoolColDetectors;

	protected bool setToDestroy;
	protected bool stopSpawning;
	public bool persistentWaves;

	// Homing
	public bool homing;
	public bool autoTarget;
	public float homingRange = 5.0F;
	protected TargetInfo targetInfo;
	/// <summary>
	/// Weight of the previous heading in GetHomingVector; 0 skips homing setup in Start, and 1
	/// points each step straight at the target.
	/// </summary>
	public int homingBias = 5;
	[HideInInspector]
	public Transform targetTrans;
	[HideInInspector]
	public List<GameObject> targetGroup;
	[HideInInspector]
	public List<GameObject> ignoreGroup;
	[HideInInspector]
	public GameObject parentObject;
	public float homingDelay;
	int homingStopwatchID;

	// 'Reduce Damage on Collision with Other Waves'
	private Wave otherWave;
	protected Vector2 homingVector;
	public bool loseDamageOnCollisions = true;
	public bool stopWaveOnHit;
	protected bool collisionOccurred;

	public bool spawnWaveThroughStopLayermask;
	public bool waveCollideOnlyAtHead = true;
	public bool ignoreWaveCollisions;
	public float collisionDetectRadius = 0.5F;
	GameObject waveColliderDetector;
	public int calculatedDamage;

	public StopWaveEventHandler stopWaveEventHandler;

	/// <summary>
	/// Loads from prefabFilePath only when no prefab is assigned; false means there is nothing to
	/// spawn.
	/// </summary>
	public virtual bool LoadPrefab() {
    if (prefab == null) {
      if (prefabFilePath == string.Empty) {
        return false;
      }
      prefab = ChaosBundle.Get(prefabFilePath);
		}
    return true;
  }

	public virtual void Awake() {
		// An inactive object never runs Start or the update methods, so a wave without a prefab
		// stays dormant.
		if (LoadPrefab()==false) {
			gameObject.SetActive(false);
			return;
		}
	
		moveVector = Vector2.zero;
		stopLayerMask = ChaosCollisions.layerAll;
		hitStopLayerMask = false;

		// In head-only mode one detector sits on the wave itself and ActivateWave moves it to each
		// new column; otherwise Start gives every pooled copy its own.
		if (waveCollideOnlyAtHead && !ignoreWaveCollisions) {
			waveColliderDetector = CreateWaveCollisionDetector(transform);
		}
	}

	public virtual GameObject CreateWaveCollisionDetector(Transform parentTrans) {
		var waveCollisionDetector = Globals.ChaosInst<WaveCollisionDetector>(
			WaveCollisionDetector.Prefab, parentTrans, transform.position);
		// Hits reported by the detector reach this wave's OnWaveCollision.
		waveCollisionDetector.waveCollisionEventHandler += OnWaveCollision;
		waveCollisionDetector.parentWave = this;
		waveCollisionDetector.GetComponent<CircleCollider2D>().radius = collisionDetectRadius;
		return waveCollisionDetector.gameObject;
	}

	// Use this for initialization
	public virtual void Start () {
		origin = transform.position;

		// The four pool arrays share one index per copy.
		wavePoolTrans = new Transform[wavePoolSize];
		wavePoolAnims = new Animator[wavePoolSize];
		wavePoolAttacks = new Attack[wavePoolSize];
		wavePoolColDetectors = new GameObject[wavePoolSize];

		for (int i = 0; i < wavePoolSize; i++) {
			// Copies are children of this object, so destroying it in DestroyWave also removes any
			// copies that remain.
			var waveObj = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity, transform);
			wavePoolTrans[i] = waveObj.transform;
			wavePoolAnims[i] = waveObj.GetComponent<Animator>();
			wavePoolAttacks[i] = waveObj.GetComponentInChildren<Attack>();

			if (wavePoolAttacks[i] != null) {
				// Hits from the copy's Attack go to HandleCollision, which can halt spawning when
				// stopWaveOnHit is set.
				wavePoolAttacks[i].attackCollisionEventHandlers += HandleCollision;
			}
			waveObj.gameObject.SetActive(false);

			if (waveCollideOnlyAtHead == false && ignoreWaveCollisions == false) {
				wavePoolColDetectors[i] = CreateWaveCollisionDetector(waveObj.transform);
			}
		}

		calculatedSpacing = (lerpSpacing)?initSpacing:spacing;
		if (lerpSpacing) {
			// The lerp clock includes the first spawn delay; while it runs, the remaining time
			// exceeds lerpSpacingTime, the clamped lerp factor stays at 1 and spacing holds at
			// initSpacing.
			var ltime = lerpSpacingTime+initSpawnRate;
			lerpStopwatchID = ChaosStopwatch.Begin(ltime);
		}

		// init last wave to this
		lastWavePosition = (Vector2)(transform.position) + ((spawnAtOrigin)?-moveVector*calculatedSpacing : ((initSpacing>0.0F)?-moveVector*(spacing-initSpacing):Vector2.zero));
		// Must follow pool creation, because ApplySkillData walks wavePoolAttacks.
		SetSkillData(waveSkillCategory, waveSkillID, waveSkillLevel, waveIsUltimate, true);

		// initSpawnRate, spawnRate and maxWaveCount serve as first delay, interval and tick count;
		// FixedUpdate polls this clock.
		spawnStopwatchID = ChaosStopwatch.Begin(initSpawnRate, true, spawnRate, maxWaveCount);

		if (homing && homingBias != 0) {
			InitHomingVars();
		}
	}

	// Homing
	public virtual void InitHomingVars() {
		// Homing starts from the current direction and only steers after homingDelay has passed.
		homingVector = moveVector;
		homingStopwatchID = ChaosStopwatch.Begin(homingDelay, useInterval:false);
	}

	public virtual void SetSkillData(string skillCategory, string skillID, int skillLevel = -1, bool isUltimate = false, bool apply = false) {
		waveSkillCategory = skillCategory;
		waveSkillID = skillID;
		waveSkillLevel = skillLevel;
		waveIsUltimate = isUltimate;

		// Damage is replaced only when StatManager knows the skill; otherwise calculatedDamage
		// keeps its value.
		var trial = StatManager.GetSkillData(waveSkillCategory, waveSkillID);
		if (trial != null) {
			// Level -1 reads the damage at the skill data's current level.
			calculatedDamage = trial.GetValue<int>("damage", level:-1);
		}

		if (apply) {
			ApplySkillData();
		}
	}

	/// <summary>
	/// Needs the pool built in Start. Copies without an Attack are skipped, and waveAtkInfo is
	/// taken from the first Attack only while it is still null.
	/// </summary>
	public virtual void ApplySkillData() {
		for (int i = 0; i < wavePoolAttacks.Length; i++) {
			if (wavePoolAttacks[i] == null) {
				continue;
			}
			wavePoolAttacks[i].SetAttackInfo(waveSkillCategory, waveSkillID, waveSkillLevel, waveIsUltimate);
			if (waveAtkInfo == null) {
				waveAtkInfo = new AttackInfo(wavePoolAttacks[i].atkInfo);
			}
		}
	}

	/// <summary>
	/// A result of zero or below is clamped to 0, stops spawning and starts destruction at once.
	/// The clamped value is still written to every pooled Attack.
	/// </summary>
	public virtual void ApplyDamageOverride(int damageOverride) {
		if (!loseDamageOnCollisions) { return; } // Skip

		calculatedDamage = damageOverride;
		if (calculatedDamage <= 0) {
			calculatedDamage = 0;
			StopWave();
			destroyQueued = true;
			DestroyWave();
		}

		if (wavePoolAttacks != null) {
			for (int i = 0; i < wavePoolAttacks.Length; i++) {
				if (wavePoolAttacks[i] == null) {
					continue;
				}
				wavePoolAttacks[i].damageOverride = calculatedDamage;
			}
		}
	}

	/// <summary>
	/// A non-positive newInit means no first delay. A non-positive newMax spawns only what is left,
	/// e.g. maxWaveCount 5 after 2 waves gives 3 more ticks.
	/// </summary>
	public virtual void ChangeInterval(float newInterval, int newMax = -1, float newInit = -1.0f) {
		spawnRate = newInterval;
		spawnStopwatchID = ChaosStopwatch.Begin(
			(newInit > 0.0F)?newInit:0.0F,
			true,
			spawnRate,
			(newMax > 0)?newMax:maxWaveCount-wavesElapsed
		);
	}
	
	public virtual void Update () {
		// Once the destroy delay set in FixedUpdate runs out, DestroyWave is retried every frame
		// so a sequenced teardown can advance.
		if (destroyQueued) {
			if (ChaosStopwatch.Check(destroyStopwatchID)) {
				DestroyWave();
			}
		}
	}

	// Called every physics step
	public virtual void FixedUpdate () {
		// Nothing spawns or lerps once destruction is queued.
		if (destroyQueued)
			return;

		// Handle 'lerp spacing'
		if (lerpSpacing) {
			HandleLerpSpacing();
		}

		switch (ChaosStopwatch.CheckInterval(spawnStopwatchID)) {
		case StopwatchState.Running: {
				return;
			}
		case StopwatchState.Ready: {
				// A tick that arrives while spawning is stopped places no column.
				if (stopSpawning) { return; }
				ActivateWave();
				break;
			}
		case StopwatchState.Done: {
				// After the last tick, destruction waits destroyDelay before Update hands off to
				// DestroyWave.
				destroyQueued = true;
				destroyStopwatchID = ChaosStopwatch.Begin(destroyDelay, useInterval:false);
				StopWave();
				break;
			}
		}
	}

	public virtual void DestroyWave() {
		// ApplyDamageOverride and OnNegate also reach this point without waiting for the delay
		// clock.
		ChaosStopwatch.Stop(destroyStopwatchID);

		// The first call starts a clock of wavePoolSize ticks, spawnRate apart; each Ready tick
		// then removes the next pool slot, continuing the cycle from waveCount.
		if (destroyInSequence && !destroySequenceStarted) {
			destroySequenceStopwatchID = ChaosStopwatch.Begin(0.0F, true, spawnRate, wavePoolSize);
			destroySequenceStarted = true;
		}

		switch (ChaosStopwatch.CheckInterval(destroySequenceStopwatchID)) {
		case StopwatchState.Running: {
			break;
		}
		case StopwatchState.Ready: {
			waveCount++;
			waveCount %= wavePoolSize;
			DestroyColumn(waveCount);
			break;
		}
		case StopwatchState.Done: {
			// setToDestroy stops Destroy being requested twice while Update keeps calling in.
			if (!setToDestroy && gameObject != null) {
				setToDestroy = true;
				Destroy(gameObject);
			}
			break;
		}
		}
	}

	// Destroys a wave column
	public virtual void DestroyColumn(int waveCount) {
		// A destroyed copy compares equal to null under Unity's overloaded check, so slots already
		// gone are skipped.
		if (wavePoolTrans[waveCount] != null) { Destroy(wavePoolTrans[waveCount].gameObject); }
	}

	// Called while lerping spacing
	public virtual void HandleLerpSpacing() {
		// lerpSpacing turns itself off once the clock finishes, so FixedUpdate stops calling here.
		// Example: with lerpSpacingTime 1 and 0.5 s left, t is 0.25, so spacing 1 and initSpacing
		// 0.5 give 0.875.
		lerpSpacing = !ChaosStopwatch.Check(lerpStopwatchID);
		calculatedSpacing = Mathf.Lerp(spacing, initSpacing, Mathf.Pow(ChaosStopwatch.GetRemainingTime(lerpStopwatchID) / lerpSpacingTime, 2));
	}

	public virtual void ActivateWave() {
		// The counters advance even when the position turns out blocked and nothing is placed.
		wavesElapsed++;
		waveCount++;
		waveCount %= wavePoolSize;

		// First, update the direction via homing
		if (homing && ChaosStopwatch.Check(homingStopwatchID)) {
			moveVector = GetHomingVector(lastWavePosition);
		}

		// Without a spawnTransform the column steps one calculatedSpacing from the last one. With
		// it, the column goes to that transform and moveVector becomes the unit direction from the
		// previous column.
		if (spawnTransform == null) {
			activationPosition = lastWavePosition + moveVector * calculatedSpacing;
		}
		else {
			activationPosition = spawnTransform.position;
			moveVector = (activationPosition-lastWavePosition).normalized;
		}

		lastWavePosition = activationPosition;

		// A false result from Globals.CheckCircle at radius 0.125 on stopLayerMask counts as
		// blocked.
		layerMaskHit = !Globals.CheckCircle(
			activationPosition,
			0.125F,
			stopLayerMask
		);
		hitStopLayerMask = false;

		// If there is a piece of nature in wave's new position, stop.
		if (layerMaskHit) {
			// When spawning through is allowed, StopWave(false) leaves spawning on and fires no
			// event, and lastWavePosition has already moved past the obstacle. Otherwise spawning
			// stops and hitStopLayerMask is set. Either way, no column is placed this tick.
			hitStopLayerMask = !spawnWaveThroughStopLayermask;
			StopWave(!spawnWaveThroughStopLayermask);
			return;
		}

		// Activate new wave field checker
		if (waveCollideOnlyAtHead && waveColliderDetector != null) {
			waveColliderDetector.transform.position = activationPosition;
		}

		// Create a copy at that position
		wavePoolTrans[waveCount].position = activationPosition;
		wavePoolTrans[waveCount].gameObject.SetActive(true);
		if (wavePoolAttacks[waveCount] != null) {
			wavePoolAttacks[waveCount].knockbackOverwriteVector = moveVector;
		}

		if (wavePoolAnims[waveCount] != null && waveAnimName != string.Empty) { wavePoolAnims[waveCount].Play(waveAnimName, -1, 0.0F); }

		// Play sound effect
		if (waveSoundID != string.Empty) {
			// With playSoundOnce only the first placed column plays the sound.
			if (!playSoundOnce || !soundPlayed) {
				soundPlayed = true;
				SoundManager.PlayAudioWithDistance(waveSoundID, activationPosition,
					overridePitch:SoundManager.StandardPitchRange, ignoreTimeRestriction:ignoreSoundTimeRestriction);
			}
		}
	}

	public virtual Vector2 GetHomingVector(Vector2 wavePosition) {
		if (autoTarget) {
			targetInfo = Entity.GetClosestTarget(
				targetGroup,
				wavePosition,
				homingRange,
				false,
				ignoreGroup,
				parentObject
			);

			if (targetInfo != null) {
				targetTrans = targetInfo.transform;
			}
		}

		// This is a weighted running average. With homingBias 5 it keeps 4/5 of the old heading
		// and adds 1/5 of the unit direction to the target, or of moveVector when there is no
		// target. The result is not renormalized.
		homingVector = ((homingVector * (homingBias-1)) + (((targetTrans != null)?((Vector2)targetTrans.position-wavePosition).normalized:moveVector))) / (float)(homingBias);
		return homingVector;
	}

	public virtual void HandleCollision(Collider2D other) {
		// Only the first hit stops the wave, and only when stopWaveOnHit is set.
		if (!collisionOccurred && stopWaveOnHit) {
			collisionOccurred = true;
			StopWave(true);
		}
	}

	public virtual void OnWaveCollision(Collider2D other) {
		// Skipped when this wave ignores wave collisions, keeps its damage, or has stopped without
		// persistentWaves.
		if (ignoreWaveCollisions || !loseDamageOnCollisions || (stopSpawning && !persistentWaves))
			return;

		// We only need to check if opposing waves encounter this wave
		if (other.transform == null || other.transform.parent == null || other.transform.parent.parent == null
			|| other.transform.parent.parent == transform) {
			return;
		}

		// The other collider is expected two levels below its Wave; colliders under this wave
		// itself were dropped just above.
		otherWave = other.transform.parent.parent.GetComponent<Wave>();
		// Ignores waves with the same skill category or that ignore wave collisions. Also ignores
		// two player waves while pvp is off, and stopped non-persistent waves.
		if (otherWave == null || otherWave.waveSkillCategory == waveSkillCategory
			|| otherWave.ignoreWaveCollisions || ((!GameController.pvpOn 
			&& waveSkillCategory.Contains("Player")
			&& otherWave.waveSkillCategory.Contains("Player")))
			|| (otherWave.stopSpawning && !otherWave.persistentWaves)) {
			return;
		}

		// Damages cancel: 30 against 20 leaves this wave 10 and the other -10, which
		// ApplyDamageOverride clamps to 0 and destroys; equal damage destroys both.
		var trialDamage = calculatedDamage-otherWave.calculatedDamage;
		ApplyDamageOverride(trialDamage);
		otherWave.ApplyDamageOverride(-trialDamage);

		PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, lastWavePosition, lastWavePosition);
		HandleCollision(other);
	}

	// Stops spawning new waves
	public virtual void StopWave(bool stop = true) {
		// StopWave(false) turns spawning back on; only a real stop fires stopWaveEventHandler.
		stopSpawning = stop;

		if (stop && stopWaveEventHandler != null) {
			stopWaveEventHandler.Invoke(this);
		}
	}

	public virtual void OnNegate() {
		StopWave();
		// A wave with only one column out is removed at once; longer ones finish through the
		// regular Done path in FixedUpdate.
		if (wavesElapsed == 1) {
			destroyQueued = true;
			DestroyWave();
		}
	}

	public delegate void StopWaveEventHandler(Wave wave);
}
