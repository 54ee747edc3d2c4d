/*
 * Handles each kill passed to HandleKillEvent by the ModWithKills base. Each kill has a 20% chance
 * to set off a radius-3 flame burst at the victim's hurt box, in the holder's skill category, with
 * sound, smoke and a camera shake.
 */
using UnityEngine;

public class ExplosionOnKillChance : ModWithKills {
	public static string staticID = "ExplosionOnKillChance";

	private float explosionChance	= 0.20f;
	private float explosionRadius	= 3;

	public ExplosionOnKillChance() {
		ID			= staticID;
		category	= Category.Offense;
	}

	public override void HandleKillEvent(Entity givenEntity) {
		// Random.value lies in [0, 1], so the strict comparison succeeds for about 20% of kills.
		if(givenEntity != null && Random.value < explosionChance) {
			CreateExplosion(givenEntity.hurtBoxTransform.position);
		}
	}

	private void CreateExplosion(Vector2 givenPosition) {
		FlameBurst.CreateBurst(givenPosition,parentSkillCategory,"FlameBurstBurn",1,explosionRadius);

		SoundManager.PlayAudioWithDistance("BlazingBlitzEnd",givenPosition);

		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6,givenPosition);

		CameraController.ShakeCamera(0.25f);
	}
}
