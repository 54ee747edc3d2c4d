/*
 * Adds ice visuals and sounds to a Projectile: on Start it attaches a pooled snow emitter that
 * follows the dagger for its lifeTime and plays a forming sound. On reset it bursts 14 icicle
 * particles, plays a break sound and stops the emitter before the base reset runs.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class IceDaggerProjectile : Projectile
{
	private static GameObject prefab;
	private ParticleEffect snowEffect;

	new public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceDagger.prefab"));
		}
	}
	public override void Start()
	{
		base.Start();
		snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
		snowEffect.reqFollowTrans = true;
		snowEffect.followTransform = transform;
		snowEffect.Play(35, null, null, lifeTime, null, null, 0, true);
		SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	public override void ResetProjectile()
	{
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(14, transform.position, null, null, 0, null, null);
		SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		if (snowEffect != null)
			snowEffect.Stop();
		base.ResetProjectile();
	}
}
