/*
 * Runs a melee earth spike that its animator drives to the end. When the current animation first
 * finishes, EndAttack switches to the Break animation and scatters rock debris along attackVector.
 * When Break finishes, the object is destroyed. Large spikes spread the debris 1.5 times farther
 * and add two side pieces.
 */
using UnityEngine;
using Chaos;

using Chaos.AnimatorExtensions;
using UnityEngine.Assertions;

public class EarthSpike : MeleeAttackObject {

	public bool isLarge;

	static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/EarthSpikeBasic.prefab"));
		}
	}

	[HideInInspector] public FollowTransform followTransform;

	bool attackOver;
    float distScale = 1f;

	public override void Awake () {
		base.Awake ();
		followTransform = GetComponent<FollowTransform> ();
	}

    public override void Start() {
        base.Start();

        if (isLarge) {
            distScale = 1.5f;
        }
    }

	public override void Update () {
		// attackOver tells the first finished animation, the strike, apart from the second, Break.
		if (anim.AnimPlayed ()) {
			if (attackOver) {
				Destroy (gameObject);
			} else {
				EndAttack ();
			}
		}
	}

	public override void EndAttack () {
		attackOver = true;
		anim.Play ("Break", -1, 0f);

		// Debris points scale with distScale; with attackVector (1,0) on a large spike, the pieces
		// land 1.5 and 3 units ahead.
		PoolManager.GetPoolItem<RockMedDebrisEmitter> ().EmitSingle (
			2,
			transform.position + (attackVector * distScale),
			RockDebrisEmitter.SmallCircleExplosionOverride
		);
        PoolManager
            .GetPoolItem<RockMedDebrisEmitter>()
            .EmitSingle(
                2,
                transform.position + ((attackVector * 2) * distScale),
                RockDebrisEmitter.SmallCircleExplosionOverride
            );
		PoolManager.GetPoolItem<RockDebrisEmitter> ().EmitSingle (
			2,
			transform.position + (attackVector * distScale),
			RockDebrisEmitter.SmallCircleExplosionOverride
		);

		// The side pieces sit one perpendicular of attackVector to either side of the first debris
		// point.
		if (isLarge) {
			PoolManager.GetPoolItem<RockMedDebrisEmitter> ().EmitSingle (
				1,
				transform.position + (attackVector * distScale) + (Vector3)Globals.GetPerpendicular (attackVector),
				RockDebrisEmitter.SmallCircleExplosionOverride
			);
			PoolManager.GetPoolItem<RockMedDebrisEmitter> ().EmitSingle (
				1,
				transform.position + (attackVector * distScale) - (Vector3)Globals.GetPerpendicular (attackVector),
				RockDebrisEmitter.SmallCircleExplosionOverride
			);
		}
	}
}
