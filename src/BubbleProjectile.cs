/*
 * Fires a bubble that bounces off surfaces, slows under the body's drag down to a floor speed and
 * then drifts at that speed. Start gives it velocity at moveSpeed along moveVector, and
 * FixedUpdate enforces minVelocity once. Each collision plays a bounce animation and turns the
 * bubble according to the contact. On reset a small bubble pops and returns through the base
 * reset; a large one is marked and plays PopLarge, and later resets are ignored.
 */
using UnityEngine;

public class BubbleProjectile : Projectile {
	//Generic variables
	private static GameObject prefab;

	public static GameObject Prefab => prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/Bubble.prefab");

	//Bool variables
	public bool markedForDestroy;
	public float minVelocity;
	private bool isMinVelocity;
	public bool isLarge;

	//Vector2 variables
	private Vector2 initialVelocity;
	public float initialMagnitude;

	//Attack variables
	public Attack attack;

	//Animation randomizer variables
	public AnimationRandomizer animRand;

	public override void Start() {
		base.Start();
		initialVelocity = moveVector.normalized * moveSpeed;
		initialMagnitude = initialVelocity.magnitude;
		rigidbody2D.velocity = initialVelocity;
		if(isLarge) {
			anim.Play("IdleLarge", -1, 0f);
			animRand.enabled = false;
			// A large bubble also scales its attack hitbox by 1.5.
			attack.transform.localScale *= 1.5f;
		}
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
		if(!isMinVelocity) {
			// The check runs until the speed first drops below minVelocity; the speed is then set
			// to exactly minVelocity and drag is removed so it never slows further.
			if(rigidbody2D.velocity.magnitude < minVelocity) {
				isMinVelocity = true;
				rigidbody2D.velocity = rigidbody2D.velocity.normalized * minVelocity;
				rigidbody2D.drag = 0f;
			}
		}
	}

	public void OnCollisionEnter2D(Collision2D col) {
		if(markedForDestroy) {
			return;
		}
		anim.Play("Bounce" + (isLarge ? "Large" : string.Empty), -1, 0f);
		// The rotation comes from the negated primary cardinal direction of the vector from the
		// contact point to the bubble's centre.
		transform.localEulerAngles = Globals.GetRotationVector(-Globals.GetPrimaryCardinalVec(((Vector2)transform.position - col.contacts[0].point).normalized));
	}

	public override bool OnReflect(Vector2 givenVec, float givenMod) {
		if(!base.OnReflect(givenVec, givenMod)) {
			return false;
		}
		// The reflected bubble moves at full moveSpeed along the new direction, no matter how much
		// speed drag had taken off.
		rigidbody2D.velocity = givenVec.normalized * moveSpeed;
		return true;
	}

	public override void ResetProjectile() {
		if(markedForDestroy) {
			return;
		}
		PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
			isLarge ? 3 : 6, transform.position, WaterDropEmitter.LargeWaterExplosionOverride
		);
		SoundManager.PlayAudioWithDistance("BubblePopAlt", transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
		if(isLarge) {
			// Large bubbles do not call the base reset here; markedForDestroy makes any later
			// reset or collision return early.
			markedForDestroy = true;
			anim.Play("PopLarge", -1, 0f);
		}
		else {
			PoolManager.GetPoolItem<ParticleEffect>("BubblePopEffect").Emit(1, transform.position);
			base.ResetProjectile();
		}
	}
}
