/*
 * Large fire explosion built out of other effects. It emits its own particles and the subEffect's,
 * then a pooled dust circle, two debris bursts, and two smoke bursts delayed 0.15 s and 0.25 s and
 * raised 1 and 2 units. It ends with a FireExplosion at scale 2 and four large burn marks placed
 * around the point.
 */
using UnityEngine;

public class FireExplosionEffect : ParticleEffect
{
	public ParticleEffect subEffect;
	
	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null)
	{
		base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
		subEffect.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
		
		var dust = PoolManager.GetPoolItem<DustEmitter>();
		dust.EmitCircle(100, 2, emitPosition: position);
		
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(position: position, overrides: RockDebrisEmitter.FloorExplosionOverrideR3, particleCount : 10);
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(position: position, overrides: RockDebrisEmitter.CircleExplosionOverride, particleCount: 20);

		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit((int?)50, position + Vector3.up, SmokeEmitter.SmokeOverride, null, 0.15f);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit((int?)30, position + Vector3.up * 2, SmokeEmitter.SmokeSecondaryOverride, null, 0.25f);

		// A null position falls back to the origin for the explosion and burn marks, while the
		// pooled emitters earlier receive the null itself.
		Vector2 spawnPos = position ?? Vector2.zero;

		FireExplosion.SpawnExplosion(spawnPos, 2.0f, 0.5f, 5, 5);

		// A random unit direction sets where the ring of burn marks starts, so each explosion
		// leaves a differently rotated pattern.
		var randStartCircleVec = UnityEngine.Random.insideUnitCircle;
		var normalizedRandCircleVec = randStartCircleVec.normalized;
		
		for(int i = 0; i < 4; i++)
		{
			// The loop passes 0, 3, 6 and 9 as the second argument to GetRotatedCircleVector with
			// 12 as the first. Each offset is scaled by 0.75 from the explosion point.
			PoolManager.GetPoolItem<BurnMark>().Activate(spawnPos + Globals.GetRotatedCircleVector(12, i * 3, normalizedRandCircleVec) * .75f, BurnMark.BurnMarkType.Large, 2);
		}
	}
}
