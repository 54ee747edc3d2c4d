/*
 * A lance stab that applies an optional palette, plays a windup sound and starts a stopwatch for
 * attackDelay. When the stopwatch fires, FixedUpdate plays the "Strike" animation and an attack
 * sound exactly once. A paletteIndex of 0 leaves both materials unchanged.
 */
using UnityEngine;
using Chaos;

public class LanceStab : MonoBehaviour {
	public int paletteIndex;
	public SpriteRenderer lanceSprite;
	public SpriteRenderer attackSprite;
	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LanceStab.prefab"));
		}
	}
	public Animator anim;
	public Attack attack;
	public float attackDelay = 1;
	private int attackStopwatchID;
	private bool attackCompleted;

	// Use this for initialization
	void Start () {
		if (paletteIndex != 0) {
			// Reading .material gives each renderer its own material instance, so the palette
			// change affects only this stab.
			lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
			attackSprite.material.SetFloat("_PaletteIndex", paletteIndex);
		}

		attackStopwatchID = ChaosStopwatch.Begin(attackDelay);

		SoundManager.PlayAudioWithDistance("LancerAttackWindup", transform.position, null, 24f, -1, SoundManager.StandardPitchRange);
	}

	void FixedUpdate () {
		if (attackCompleted) {
			return;
		}

		if (ChaosStopwatch.Check(attackStopwatchID)) {
			// Set first so the strike cannot repeat on later fixed updates.
			attackCompleted = true;
			anim.Play("Strike");
			SoundManager.PlayAudioWithDistance("KnightAttack", transform.position, null, 24f, -1, 1f, true);
		}
	}
}
