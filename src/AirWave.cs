/*
 * Drives a wave skill that travels along moveVector. If it is stopped while its duration stopwatch
 * is still running, it spawns a copy at its far end that heads back the other way. Start clips the
 * path against walls and obstacles to find that far end. ActivateWave orients each pooled segment
 * and schedules a delayed particle burst behind it. Each copy inherits durationStopwatchID, so the
 * chain of copies ends once that shared stopwatch reports done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AirWave : Wave 
{
	#region Properties
	private static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AirWave.prefab")); } }
	private static ParticleSystemOverride _secondEmitOverride;
	public static ParticleSystemOverride SecondEmitOverride
	{
		get
		{
			if (_secondEmitOverride == null)
			{
				_secondEmitOverride = new ParticleSystemOverride { startColor = (Color32)new Color(1.0f, 1.0f, 1.0f, 0.1f), startLifetime = 0.175f };
			}
			return _secondEmitOverride;
		}
	}
	#endregion

	#region HiddenFields

	public int durationStopwatchID;

	#endregion
	Vector2 startPosition;
	Vector2 endPosition;
	AirWave respawnWave;
	bool respawnQueued;

	WaitForSeconds waitForDelay = new WaitForSeconds(0.02f);
	#region Methods
	public override void Awake()
	{
		base.Awake();
		stopLayerMask = ChaosCollisions.layerUpperWallAndObst;
	}
	public override void Start()
	{
		base.Start();
		startPosition = transform.position;
		// The end point is pulled back by half of moveVector from the linecast result, so the copy
		// starts short of the wall.
		endPosition = Globals.GetLinecastVector(startPosition, startPosition + (moveVector * spacing * maxWaveCount), stopLayerMask) - (moveVector * 0.5f);
	}

	#region Waves
	public override void ActivateWave()
	{
		base.ActivateWave();

		wavePoolAnims[waveCount].speed = 1.25f;
		wavePoolTrans[waveCount].rotation = Globals.GetRotationQuaternion(moveVector);

		// waveCount and moveVector are captured now because the coroutine only uses them after a
		// 0.02 second wait.
		StartCoroutine(EmitShockwave(waveCount, moveVector));
		SoundManager.PlayAudioWithDistance("Chime", activationPosition, overrideVol: 0.125f, overridePitch: UnityEngine.Random.Range(0.75f, 1.5f));
	}
	public override void StopWave(bool stop = true)
	{
		// Only the first call does anything, base.StopWave included, so one wave spawns at most
		// one copy.
		if (respawnQueued)
		{
			return;
		}
		respawnQueued = true;

		if (!ChaosStopwatch.Check(durationStopwatchID))
		{
			Respawn();
		}

		base.StopWave(stop);
	}
	#endregion
	private void Respawn()
	{
		respawnWave = Globals.ChaosInst<AirWave>(Prefab, transform.parent, endPosition);
		respawnWave.SetSkillData(waveSkillCategory, waveSkillID, -1);


		// Start reads moveVector, so the reversed value has to be assigned before the copy's Start
		// runs.
		respawnWave.moveVector = -moveVector;
		respawnWave.spawnRate = spawnRate;
		respawnWave.maxWaveCount = maxWaveCount;
		respawnWave.wavePoolSize = wavePoolSize;

		respawnWave.durationStopwatchID = durationStopwatchID;
	}

	private IEnumerator EmitShockwave(int waveNo, Vector3 moveVec)
	{
		yield return waitForDelay;
		// The segment may have been disabled during the wait; in that case no particles are
		// emitted.
		if (gameObject.activeSelf && wavePoolTrans[waveNo] != null && wavePoolTrans[waveNo].gameObject.activeSelf)
		{
			PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, wavePoolTrans[waveNo].position - (moveVec * 0.75f), ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(moveVec));
			PoolManager.GetPoolItem<ParticleEffect>("MusicNoteBurstEmitter").Emit(1, wavePoolTrans[waveNo].position - (moveVec * 0.75f));
		}
	}



	#endregion
}
