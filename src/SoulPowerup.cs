/*
 * A pickup that is collected by a Ghost instead of a player: touching it adds one soul to the
 * ghost, plays a sound and attaches a heal effect to the ghost, then disables the pickup. Disable
 * emits particle bursts only if the pickup was activated, and plays a death sound when it went
 * away without being picked up. Both flags are cleared on every Disable.
 */
using UnityEngine;

public class SoulPowerup : PickupItem{
	private static GameObject soulEffectPrefab;

	private static GameObject SoulEffectPrefab{
		get { return soulEffectPrefab ?? (soulEffectPrefab
			= ChaosBundle.Get("Assets/Prefabs/Effects/HealEffect.prefab")); }
	}

	public Light itemLight;
	float lightIntensityValue = 8f;
	float lerpValue;
	public ParticleSystem auraEmitter;
	public ParticleSystem sparkEmitter;

	private bool activated;
	private bool pickedUp;
	/// <summary>
	/// Created once and shared by every instance, so all soul pickups use the same burst colour and
	/// radius.
	/// </summary>
	private static ParticleSystemOverride _auraOverride;
	public static ParticleSystemOverride AuraOverride{
		get{
			if(_auraOverride == null){
				_auraOverride = new ParticleSystemOverride(){
					startColor = new Color32(177, 253, 199, 52),
					radius = 0.1f
				};
			}

			return _auraOverride;
		}
	}

	public override void Awake(){
		base.Awake();

		//Assign my stats
		movement.moveSpeedStat.SetInitialBaseValue(9f);

		// Reset runs in Awake so a new pickup begins from the base class's cleared state before
		// any Activate.
		Reset();
	}

	public override void FixedUpdate(){
		base.FixedUpdate();
	}

	public override void Activate(bool disableActivationSFX = false){
		base.Activate(disableActivationSFX);

		activated = true;
		pickedUp = false;
		// The light is brought back to full intensity on every activation, since a pooled pickup
		// may be reused.
		itemLight.intensity = lightIntensityValue;

		PoolManager.GetPoolItem<ParticleEffect>("SparkleAura")
			.Emit(4, transform.position, PickupItem.SparkleOverride);
	}

	//Consumer will touch it. (The Ghost!)
	private void OnTriggerStay2D(Collider2D other){
		// The Ghost component is on the parent of the tagged collider, so a tagged collider with
		// no parent is skipped.
		if(other.gameObject.tag == "Ghost" && other.transform.parent != null){
			Ghost ghost = other.transform.parent.GetComponent<Ghost>();

			if(ghost != null){
				ghost.ModifySoulCount(1);
				SoundManager.PlayAudio("Powerup");
				Instantiate(SoulEffectPrefab, ghost.transform.position, Quaternion.identity)
					.transform.SetParent(ghost.transform);

				// pickedUp must be set before Disable so that the death sound is skipped for a
				// collected soul.
				pickedUp = true;
				Disable();
			}
		}
	}

	public override void Disable(){
		// A pickup that was never activated, or that is disabled a second time, emits no effects
		// because activated is already false.
		if(activated){
			PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect")
				.Emit(2, transform.position, AuraOverride);

			if(!pickedUp){
				SoundManager.PlayAudioWithDistance("EnemyDead", transform.position,
					overrideVol: 0.7F);
			}

			PoolManager.GetPoolItem<ParticleEffect>("GenericSparkEmitter")
				.Emit(6, transform.position, AuraOverride);
		}

		activated = false;
		pickedUp = false;

		base.Disable();
	}
}
